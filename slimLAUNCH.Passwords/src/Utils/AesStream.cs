/*
 * Encrypts or decrypts a stream in one direction only, using a password. In write mode the
 * constructor puts a random initialisation vector and two password check bytes on the inner
 * stream; in read mode it reads them back and verifies the check bytes. The key, the
 * authentication key and the check bytes all come from one PBKDF2 derivation salted with that
 * vector. Payload bytes then pass through a RijndaelCtrMode cipher and an AuthenticationStream
 * that wraps the inner stream, and disposing closes that wrapper and disposes the cipher.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlneNex.Utils
{
    /// <summary>
    /// Explicit numbers fix each member's integer value; this file uses only SHA512.
    /// </summary>
    internal enum AuthenticationType : int
    {
        SHA1 = 0,
        SHA256 = 1,
        SHA384 = 2,
        SHA512 = 3,
        MD5 = 4
    }

    internal class AesStream : Stream
    {
        public AesStream (Stream innerStream, string password, int strength, bool writing)
        {
            if (innerStream == null)
            {
                throw new ArgumentException ("innerStream");
            }
            else if (writing && !innerStream.CanWrite)
            {
                throw new ArgumentException ("The inner stream cannot be written to.", "innerStream");
            }
            else if (!writing && !innerStream.CanRead)
            {
                throw new ArgumentException ("The inner stream cannot be read from.", "innerStream");
            }
            else if (password == null)
            {
                throw new ArgumentNullException ("password");
            }
            else if (password.Length == 0)
            {
                throw new ArgumentException ("The password cannot be empty.", "password");
            }
            else if (strength < 128)
            {
                throw new ArgumentException ("The strength cannot be less than 128.");
            }
            else if ((strength % 64) != 0)
            {
                throw new ArgumentException ("The strength must be a factor of 64, not less than 128.", "strength");
            }

            // With strength 256 the vector is 16 bytes, and the derivation below yields a 32-byte
            // key, a 32-byte authentication key and 2 check bytes; strength 128 gives 8, 16, 16
            // and 2.
            int reqInitVectorBytes = strength / 16;
            byte[] initVector = new byte [reqInitVectorBytes];

            if (writing)
            {
                RandomNumberGenerator randomNumberGenerator = RandomNumberGenerator.Create ();
                randomNumberGenerator.GetBytes (initVector);
                innerStream.Write (initVector, 0, initVector.Length);
            }
            else
            {
                int bytesRead = 0;
                // A single Read may return fewer bytes than asked, so this loops until the vector
                // is full and treats a zero return as a truncated stream.
                while (bytesRead < initVector.Length)
                {
                    int readBytes = innerStream.Read (initVector, bytesRead, initVector.Length - bytesRead);

                    if (readBytes == 0)
                    {
                        throw new IOException ("Unexpected end of stream while reading the initialization vector.");
                    }

                    bytesRead += readBytes;
                }
            }

            // The vector doubles as the salt, so a reader can only regenerate the same key with
            // the same password; successive GetBytes calls return consecutive output, which keeps
            // the key, the auth key and the check bytes distinct.
            Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes (password, initVector);
            byte[] key = rfc2898DeriveBytes.GetBytes (reqInitVectorBytes * 2);
            byte[] auth = rfc2898DeriveBytes.GetBytes (reqInitVectorBytes * 2);
            byte[] checkBytes = rfc2898DeriveBytes.GetBytes (2);

            if (writing)
            {
                // The check bytes follow the vector and come before any payload, so a reader can
                // reject a wrong password before decrypting anything.
                innerStream.Write (checkBytes, 0, checkBytes.Length);
            }
            else
            {
                byte[] checkBytes2 = new byte [2];
                int bytesRead = innerStream.Read (checkBytes2, 0, 2);
                // If the first read returns only one byte, one more read is tried for the second
                // byte.
                if (bytesRead == 1)
                {
                    bytesRead = innerStream.Read (checkBytes2, 1, 1);
                }

                if (bytesRead == 0)
                {
                    throw new IOException ("Unexpected end of stream while reading the initialization vector.");
                }

                if (checkBytes[0] != checkBytes2[0] || checkBytes[1] != checkBytes2[1])
                {
                    throw new CryptographicException ("Invalid password.");
                }
            }

            m_rijndael = new RijndaelCtrMode (key, 16);

            // The authentication key and SHA512 go to the wrapper, and from here on all payload
            // bytes pass through it rather than the raw stream.
            m_innerStream = new AuthenticationStream (innerStream, auth, AuthenticationType.SHA512, writing);

            m_writing = writing;
        }

        public override bool CanRead
        {
            get
            {
                return !m_writing;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return m_writing;
            }
        }

        /// <summary>
        /// Length and Position report the authentication wrapper's values, not a plaintext count
        /// kept here.
        /// </summary>
        public override long Length
        {
            get
            {
                return m_innerStream.Length;
            }
        }

        public override long Position
        {
            get
            {
                return m_innerStream.Position;
            }

            set
            {
                throw new NotSupportedException ("This stream does not support seeking.");
            }
        }

        public override void Flush ()
        {
            m_innerStream.Flush();
        }

        /// <summary>
        /// Fills buffer from the wrapper, then runs the same Encrypt call that Write uses, so
        /// reading back works only if that transform is its own inverse. An offset equal to
        /// buffer.Length is rejected even when count is zero, so an empty buffer always throws.
        /// </summary>
        public override int Read (byte[] buffer, int offset, int count)
        {
            if (m_writing)
            {
                throw new IOException ("Cannot read from this stream. It is open for writing.");
            }
            else if (buffer == null)
            {
                throw new ArgumentNullException ("buffer");
            }
            else if (offset < 0 || offset >= buffer.Length)
            {
                throw new ArgumentOutOfRangeException ("offset");
            }
            else if (count < 0)
            {
                throw new ArgumentOutOfRangeException ("count");
            }
            else if (offset + count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException ("count");
            }

            if (count == 0)
            {
                return 0;
            }

            int readBytesCount = m_innerStream.Read (buffer, offset, count);

            if (readBytesCount > 0)
            {
                m_rijndael.Encrypt (buffer, offset, readBytesCount);
            }

            return readBytesCount;
        }

        public override long Seek (long offset, SeekOrigin origin)
        {
            throw new NotSupportedException ("This stream does not support seeking.");
        }

        public override void SetLength (long value)
        {
            throw new NotSupportedException ("This stream does not support seeking.");
        }

        /// <summary>
        /// The cipher runs on buffer itself before the buffer is written, so the caller's bytes in
        /// that range are left transformed. A zero count skips the cipher but still reaches the
        /// wrapper's Write.
        /// </summary>
        public override void Write (byte[] buffer, int offset, int count)
        {
            if (!m_writing)
            {
                throw new IOException ("Cannot write to this stream. It is open for reading.");
            }
            else if (buffer == null)
            {
                throw new ArgumentNullException ("buffer");
            }
            else if (offset < 0 || offset >= buffer.Length)
            {
                throw new ArgumentOutOfRangeException ("offset");
            }
            else if (count < 0)
            {
                throw new ArgumentOutOfRangeException ("count");
            }
            else if (offset + count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException ("count");
            }

            if (count > 0)
            {
                m_rijndael.Encrypt (buffer, offset, count);
            }

            m_innerStream.Write (buffer, offset, count);
        }

        /// <summary>
        /// Closes the wrapper before disposing the cipher, then nulls both so a second Dispose
        /// skips them. base.Dispose runs even if either call throws.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (m_innerStream != null)
                    {
                        m_innerStream.Close ();
                    }
                    
                    if (m_rijndael != null)
                    {
                        m_rijndael.Dispose ();
                    }
                }

                m_innerStream = null;
                m_rijndael = null;
            }
            finally
            {
                base.Dispose (disposing);
            }
        }

        private Stream m_innerStream;
        private RijndaelCtrMode m_rijndael;
        /// <summary>
        /// Set once in the constructor; it decides whether Read or Write is allowed.
        /// </summary>
        private bool m_writing;
    }
}
