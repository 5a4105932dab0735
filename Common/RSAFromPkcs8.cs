using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Common
{
    /// <summary>
    /// RSA encryption with a PEM public key, as the sign-in server sends it.
    /// </summary>
    public static class RSAFromPkcs8
    {
        /// <summary>
        /// Encrypts data (PKCS#1 v1.5) with the PEM public key and gives the result as base64.
        /// </summary>
        public static string EncryptData(string data, string publicKey, string input_charset)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(ReadPublicKey(publicKey));
                byte[] cipher = rsa.Encrypt(Encoding.GetEncoding(input_charset).GetBytes(data), false);
                return Convert.ToBase64String(cipher);
            }
        }

        /// <summary>
        /// Reads modulus and exponent from an X.509 SubjectPublicKeyInfo in PEM; any text around
        /// the base64 body is left out.
        /// </summary>
        private static RSAParameters ReadPublicKey(string pem)
        {
            string body = pem.Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "");
            byte[] der = Convert.FromBase64String(Regex.Replace(body, "[^A-Za-z0-9+/=]", ""));
            int pos = 0;
            ReadTag(der, ref pos, 0x30);
            int algorithm = ReadTag(der, ref pos, 0x30);
            pos += algorithm;
            ReadTag(der, ref pos, 0x03);
            pos++; // the bit string's count of unused bits
            ReadTag(der, ref pos, 0x30);
            return new RSAParameters { Modulus = ReadInteger(der, ref pos), Exponent = ReadInteger(der, ref pos) };
        }

        /// <summary>Checks the DER tag at pos, leaves pos on its content and gives its length.</summary>
        private static int ReadTag(byte[] der, ref int pos, byte tag)
        {
            if (der[pos++] != tag)
                throw new CryptographicException("The public key is not an RSA SubjectPublicKeyInfo.");
            int length = der[pos++];
            if (length > 0x80)
            {
                int bytes = length & 0x7f;
                for (length = 0; bytes > 0; bytes--)
                    length = (length << 8) | der[pos++];
            }
            return length;
        }

        private static byte[] ReadInteger(byte[] der, ref int pos)
        {
            int length = ReadTag(der, ref pos, 0x02);
            int start = pos;
            pos += length;
            // A leading zero only keeps the number positive.
            for (; length > 1 && der[start] == 0; length--)
                start++;
            byte[] value = new byte[length];
            Array.Copy(der, start, value, 0, length);
            return value;
        }
    }
}
