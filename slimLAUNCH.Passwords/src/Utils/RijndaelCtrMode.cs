namespace AlneNex.Utils
{
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// Implements CTR (CounTeR) Mode for "Advanced Encryption Standard"
    /// (aka Rijndael).
    /// </summary>
    /// <remarks>
    /// The framework's symmetric algorithms don't offer a "CTR mode", so we
    /// do it by ourselves on top of a single-block (ECB) encryptor.
    /// See http://en.wikipedia.org/wiki/Disk_encryption_theory#Cipher-block_chaining_.28CBC.29 
    /// and http://en.wikipedia.org/wiki/Block_cipher_modes_of_operation#Counter_.28CTR.29
    /// </remarks>
    class RijndaelCtrMode : IDisposable
    {
        byte[] m_nonce;
        byte[] m_encryptionBlock;
        int m_position;
        ICryptoTransform m_rijndaelTransform;
        readonly int m_blockSize = 16;

        public RijndaelCtrMode(byte[] key, int blockSize)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            RijndaelManaged rijndael = new RijndaelManaged();
            // The block size is given in bytes and the cipher takes bits, so 16 becomes 128.
            rijndael.BlockSize = blockSize * 8; // Convert to bits
            rijndael.Mode = CipherMode.ECB;     // Single-block algorithm
            // Only an encryptor is needed, because CTR decrypts with the same XOR. The IV is null
            // because ECB ignores it.
            m_rijndaelTransform = rijndael.CreateEncryptor(key, null);

            m_blockSize = blockSize;

            // This byte array keeps the temporary block to XOR with the plain-/
            // ciphertext.
            m_encryptionBlock = new byte[m_blockSize];

            // The NONCE itself (number used once) - a counter.
            m_nonce = new byte[m_blockSize];

            // This indicates that we've encrypted the entire block.
            m_position = blockSize;
        }

        /// <summary>
        /// Operates both as plain- and ciphertext encryptor/decryptor because
        /// the operation is the same.
        /// </summary>
        /// <param name="data">Buffer with data.</param>
        public void Encrypt(byte[] data, int offset, int count)
        {
            // m_position persists between calls, so chunked calls produce the same output as one
            // call over the whole buffer. Decrypting needs a new instance with the same key, since
            // this one continues its keystream.
            for (int i = 0; i < count; i++)
            {
                // If we encrypted an entire block, then generate a new
                // "encryption block" (a kind of a key).
                if (m_position == m_blockSize)
                {
                    // The nonce starts at zero and is incremented before use, so the first
                    // keystream block encrypts counter 1.
                    UpdateNonce();

                    m_position = 0;
                }

                // The actual "Counter mode" encryption/decryption is that simple.
                // XOR with the encrypted block (cyclic key).
                data[offset + i] ^= m_encryptionBlock[m_position++];
            }
        }

        /// <summary>
        /// Increments the NONCE and encrypts it into the encryption block.
        /// </summary>
        void UpdateNonce()
        {
            // Only bytes 0 to 7 form the counter, with byte 0 least significant, so blockSize must
            // be at least 8. For example, {255,255,0,...} becomes {0,0,1,...}.
            for (int i = 0; i < 8; i++)
            {
                // Increment a byte. If it's overflown (i.e. 255 + 1 = 0),
                // carry will be bothered in the next chunk of NONCE.
                if (m_nonce[i] < 255)
                {
                    m_nonce[i]++;
                    break;
                }
                else
                {
                    m_nonce[i] = 0;
                }
            }

            // Encrypt (scramble).
            m_rijndaelTransform.TransformBlock(m_nonce, 0, m_nonce.Length, m_encryptionBlock, 0);
        }

        public void Dispose()
        {
            if (m_rijndaelTransform != null)
            {
                m_rijndaelTransform.Dispose();
            }
        }
    }
}
