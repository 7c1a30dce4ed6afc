using System;
using System.Collections.Generic;

namespace AlneNex.Licensing
{
	/// <summary>
	/// Provides license key parsing for purchased products.
	/// </summary>
	public class LicenseKey
	{
        /// <summary>
        /// Parameterless construction is kept private, so code outside this class only gets
        /// instances through the parsing constructor.
        /// </summary>
        private LicenseKey()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="LicenseKey"/> class.
        /// </summary>
        /// <param name="licenseKey">License information for an individual's
        /// license</param>
        /// <param name="salt">A random string used to make decoding the
        /// (encoded) ID more secure.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="licenseKey"/> or <paramref name="salt"/>
        /// is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown if <paramref name="licenseKey"/> or <paramref name="salt"/>
        /// are zero length.
        /// </exception>
        public LicenseKey(string licenseKey, string salt)
        {
            if (licenseKey == null)
                throw new ArgumentNullException("licenseKey");
            if (licenseKey.Length == 0)
                throw new ArgumentException("The license key cannot be empty.", "licenseKey");
            if (salt == null)
                throw new ArgumentNullException("salt");
            if (salt.Length == 0)
                throw new ArgumentException("The salt cannot be empty.", "salt");
            m_formattedString = licenseKey;
            m_salt = salt;
            // Parsing runs inside the constructor, so an invalid key never produces an instance.
            // Besides the documented exceptions, parsing throws ApplicationException for an
            // unknown prefix, a product mismatch or a failed integrity check.
            UpdateInformation();
        }

        #region Private helper functions
        string m_formattedString = string.Empty;
        string m_salt = string.Empty;


        /// <summary>
        /// Unpacks base-32 text. Each dictionary character adds 5 bits, least significant first,
        /// and a byte is emitted once 8 bits are buffered. Characters outside the 32-symbol
        /// dictionary, such as separators, are skipped, and any trailing bits short of a byte are
        /// dropped. For example, 16 characters give 80 bits, which is 10 bytes.
        /// </summary>
        static byte[] ConvertToBytes(string license)
        {
            license = license.ToUpper();
            // Fetch the Bits
            List<byte> inputBytes = new List<byte>();
            int bitBuffer = 0;
            int bitCount = 0;
            foreach (char c in license)
            {
                Int32 index = mg_dictionaryString.IndexOf(char.ToUpper(c));
                if (index != -1)
                {
                    bitBuffer |= index << bitCount;
                    bitCount += 5;
                    if (bitCount >= 8)
                    {
                        inputBytes.Add((byte)(bitBuffer & 0xFF));
                        bitBuffer >>= 8;
                        bitCount -= 8;
                    }
                }
            }

            return inputBytes.ToArray();
        }

        /// <summary>
        /// Needs at least 3 prefix characters and at least 16 dictionary characters after them,
        /// because bytes 0 to 9 are read. Shorter input throws from Substring or from the array
        /// index.
        /// </summary>
        void UpdateInformation()
        {
            // Header
            string header = m_formattedString.Substring(0, 3).ToUpper();

            // Product
            Product product = Product.SlimKeys;
            switch (header)
            {
                case "SK1":
                    product = Product.SlimKeys;
                    break;
                default:
                    throw new ApplicationException("Unknown product prefix.");
            }

            // Convert the Remainder to Bytes
            byte[] buffer = ConvertToBytes(m_formattedString.Substring(3));

            // Product
            this.m_product = (Product)(buffer[9] >> 4);
            // The product encoded in the high nibble of byte 9 must agree with the prefix.
            if (m_product != product)
                throw new ApplicationException("Mismatched product number and prefix.");

            // Purchase Date
            byte[] byteBuffer = new byte[2];
            byteBuffer[0] = (byte)((buffer[9] & 0xF) | (buffer[2] & 0xF0));
            byteBuffer[1] = (byte)((buffer[4] & 0xF) | (buffer[5] & 0xF0));
            // The 16-bit value counts days since mg_start, because 10,000,000 ticks per second
            // times 86,400 seconds is one day. For example, a value of 7 gives mg_start plus one
            // week.
            m_purchaseDate = new DateTime((BitConverter.ToUInt16(byteBuffer, 0) * 10000000L * 86400L) + mg_start.Ticks);

            // Purchase ID
            byteBuffer = new byte[4];
            byteBuffer[0] = (byte)((buffer[3] & 0xF) | (buffer[1] & 0xF0));
            byteBuffer[1] = (byte)((buffer[7] & 0xF) | (buffer[0] & 0xF0));
            byteBuffer[2] = (byte)((buffer[6] & 0xF) | (buffer[8] & 0xF0));
            // The top byte stays zero, so the ID has 24 bits and ranges from 0 to 16,777,215. It
            // is never negative.
            m_purchaseID = BitConverter.ToInt32(byteBuffer, 0);

            // Integrity Check
            byte integrityCheck = (byte)((buffer[1] & 0xF) + (buffer[3] & 0xF0));
            // The check byte must be read before its nibbles are cleared, so that the XOR does not
            // cover the check value itself. Its two nibbles never overlap, so the addition acts as
            // a bitwise OR.
            buffer[1] &= 0xF0;
            buffer[3] &= 0x0F;

            // Seeds the XOR over every decoded byte, including any bytes past index 9.
            byte hash = 92;
            foreach (byte b in buffer)
                hash ^= b;

            if (hash != integrityCheck)
                throw new ApplicationException("Invalid license key.");
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Contains the Formatted License Key.
        /// </summary>
        public string FormattedLicense
        {
            get { return m_formattedString; }
        }
        int m_purchaseID;
        Product m_product = Product.SlimKeys;
        DateTime m_purchaseDate = DateTime.MinValue;

        /// <summary>
        /// Contains the Product Bought.
        /// </summary>
        public Product Product
        {
            get { return m_product; }
        }

        /// <summary>
        /// Contains the Date of Purchase.
        /// </summary>
        public DateTime PurchaseDate
        {
            get { return m_purchaseDate; }
        }

        /// <summary>
        /// Contains the Purchase ID.
        /// </summary>
        public int PurchaseID
        {
            get { return m_purchaseID; }
        }

        /// <summary>
        /// Produces a debugger-friendly string with brief information about the
        /// license key.
        /// </summary>
        /// <returns>information about the license key.</returns>
        public override string ToString()
        {
            return string.Format(
                "License: {0}\nProduct: {1}\nPurchase ID: {2}\nPurchase date: {3}",
                m_formattedString, m_product, m_purchaseID, m_purchaseDate);
        }
        #endregion

        #region Cryptography parameters
        static DateTime mg_start = new DateTime(2006, 1, 1, 0, 0, 0);
        static string mg_dictionaryString = "ABCDEFHJKLMNPQRTUVWXYZ0123456789";
        #endregion
	}
}
