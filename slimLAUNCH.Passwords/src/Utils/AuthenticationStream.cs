/*
 * Wraps another stream so that data written through it is followed by an HMAC of that data, and
 * data read through it is checked against such a trailing HMAC before any of it is returned. The
 * direction is fixed at construction. For writing, each Write feeds both the HMAC and the inner
 * stream, and Dispose appends the final code. For reading, the constructor hashes the payload,
 * compares the code, then seeks back so Read can hand out the payload bytes, stopping before the
 * code. m_position counts the payload bytes passed through in either direction.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlneNex.Utils
{
    /// <summary>
    /// Stream that authenticates the bytes passing through it with an HMAC. Writing passes the
    /// data on and appends the HMAC when closed; reading checks the HMAC over the whole payload
    /// before returning any data, and then returns the payload without it. The inner stream is
    /// left open.
    /// </summary>
    internal class AuthenticationStream : Stream
    {
        public AuthenticationStream (Stream innerStream, byte[] key, AuthenticationType type, bool writing)
        {
            if (innerStream == null)
            {
                throw new ArgumentNullException ("innerStream");
            }
            else if (key == null)
            {
                throw new ArgumentNullException ("key");
            }

            m_innerStream = innerStream;
            m_hmac = CreateHmac (type, key);
            m_writing = writing;

            if (!writing)
            {
                // The reading side must be seekable: the payload is authenticated up front, so
                // that a modified or damaged stream yields no data at all.
                long start = innerStream.Position;
                // HashSize is in bits; for example, HMACSHA256 gives 32 bytes, so a 100-byte inner
                // stream read from position 0 has a payload of 68 bytes.
                int macLength = m_hmac.HashSize / 8;
                m_length = innerStream.Length - start - macLength;
                // A negative length means not even a whole code fits after start; an empty payload
                // followed by just the code is accepted.
                if (m_length < 0)
                {
                    throw new InvalidDataException ("The data is too short to be authenticated.");
                }

                byte[] buffer = new byte [4096];
                long remaining = m_length;
                while (remaining > 0)
                {
                    // Reads at most the buffer size and never past the payload, so the code bytes
                    // are not hashed; the cast stays within int range because of the Min with
                    // 4096.
                    int read = innerStream.Read (buffer, 0, (int)Math.Min (buffer.Length, remaining));
                    if (read == 0)
                    {
                        throw new IOException ("Unexpected end of stream while authenticating the data.");
                    }
                    m_hmac.TransformBlock (buffer, 0, read, null, 0);
                    remaining -= read;
                }
                // Finalizes the HMAC so that Hash holds the code of the payload.
                m_hmac.TransformFinalBlock (buffer, 0, 0);

                byte[] mac = new byte [macLength];
                int macRead = 0;
                while (macRead < macLength)
                {
                    int read = innerStream.Read (mac, macRead, macLength - macRead);
                    if (read == 0)
                    {
                        throw new IOException ("Unexpected end of stream while reading the authentication code.");
                    }
                    macRead += read;
                }

                // Every byte is compared, so the time taken does not tell where they differ.
                int difference = 0;
                for (int i = 0; i < macLength; i++)
                {
                    difference |= mac[i] ^ m_hmac.Hash[i];
                }
                if (difference != 0)
                {
                    throw new InvalidDataException ("The data was modified or damaged: its authentication code does not match.");
                }

                // Rewinds to where the payload starts, so Read returns it from the beginning.
                innerStream.Seek (start, SeekOrigin.Begin);
            }
        }

        public override bool CanRead
        {
            get { return !m_writing; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return m_writing; }
        }

        public override long Length
        {
            // For writing, this is the bytes written so far, without the code appended on Dispose.
            get { return m_writing ? m_position : m_length; }
        }

        public override long Position
        {
            get { return m_position; }
            set { throw new NotSupportedException ("This stream does not support seeking."); }
        }

        public override void Flush ()
        {
            m_innerStream.Flush ();
        }

        public override int Read (byte[] buffer, int offset, int count)
        {
            if (m_writing)
            {
                throw new IOException ("Cannot read from this stream. It is open for writing.");
            }

            // Capping count at the payload bytes left keeps the trailing code out of the data;
            // once m_position reaches m_length, Read returns 0, as at end of stream.
            int read = m_innerStream.Read (buffer, offset, (int)Math.Min (count, m_length - m_position));
            m_position += read;
            return read;
        }

        public override long Seek (long offset, SeekOrigin origin)
        {
            throw new NotSupportedException ("This stream does not support seeking.");
        }

        public override void SetLength (long value)
        {
            throw new NotSupportedException ("This stream does not support seeking.");
        }

        public override void Write (byte[] buffer, int offset, int count)
        {
            if (!m_writing)
            {
                throw new IOException ("Cannot write to this stream. It is open for reading.");
            }

            m_hmac.TransformBlock (buffer, offset, count, null, 0);
            m_innerStream.Write (buffer, offset, count);
            m_position += count;
        }

        protected override void Dispose (bool disposing)
        {
            try
            {
                // m_hmac is set to null after the first call, so disposing twice appends the code
                // only once.
                if (disposing && m_hmac != null)
                {
                    if (m_writing)
                    {
                        // The code covers exactly the bytes passed to Write, in order, and is
                        // written straight after them in the inner stream.
                        m_hmac.TransformFinalBlock (new byte [0], 0, 0);
                        m_innerStream.Write (m_hmac.Hash, 0, m_hmac.Hash.Length);
                        m_innerStream.Flush ();
                    }
                    m_hmac.Clear ();
                }
                m_hmac = null;
            }
            finally
            {
                base.Dispose (disposing);
            }
        }

        /// <summary>
        /// Maps each of the five AuthenticationType values to its HMAC class, keyed with key; any
        /// other value throws ArgumentOutOfRangeException.
        /// </summary>
        private static HMAC CreateHmac (AuthenticationType type, byte[] key)
        {
            switch (type)
            {
                case AuthenticationType.SHA1:
                    return new HMACSHA1 (key);
                case AuthenticationType.SHA256:
                    return new HMACSHA256 (key);
                case AuthenticationType.SHA384:
                    return new HMACSHA384 (key);
                case AuthenticationType.SHA512:
                    return new HMACSHA512 (key);
                case AuthenticationType.MD5:
                    return new HMACMD5 (key);
                default:
                    throw new ArgumentOutOfRangeException ("type");
            }
        }

        private Stream m_innerStream;
        private HMAC m_hmac;
        private bool m_writing;
        private long m_length;
        private long m_position;
    }
}
