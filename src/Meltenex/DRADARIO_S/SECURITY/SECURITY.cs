using System;
using System.Security.Cryptography;
using System.Text;

namespace Meltenex.DRADARIO_S.SECURITY
{
    public static class SECURITY
    {
        /// <summary>
        /// Derives the licence key of a product for the given text (the licensee's email address):
        /// the SHA-256 digest of product and text, as upper-case hexadecimal. False, with a null
        /// key, when there is no text to derive from.
        /// </summary>
        public static bool createHexadecimalStringKeyFromString(string input, PRODUCTS product, out string key)
        {
            key = null;
            if (String.IsNullOrEmpty(input))
                return false;

            using (SHA256 sha = SHA256.Create())
            {
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(product.ToString() + "|" + input));
                key = BitConverter.ToString(digest).Replace("-", "");
            }
            return true;
        }
    }
}
