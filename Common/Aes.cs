/*
 * Encrypts a string to Base64 text with AES and decrypts it back. Both directions derive the same
 * key and IV from the fixed password and salt fields through Rfc2898DeriveBytes. Encrypt_AES and
 * Decrypt_AES repeat identical setup steps, so a change to sizes or derivation order must be made
 * in both, or existing ciphertexts stop decrypting.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Common
{
    public static class Aes
    {
        #region Encrypt
        private static readonly string m_SaltValue = "unknown_19961021!3";
        private static readonly string m_PwdValue = "unknown_20110119!45";

        public static string Encrypt_AES(string input)
        {
            byte[] srcBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes(m_SaltValue);
            //初始化AES,[C#数据加密]-->AesManaged-->AES
            AesManaged aes = new AesManaged();
            // The derived byte stream is read in sequence: the Key takes the first bytes and the
            // IV the next ones, so swapping those two calls gives a different key and IV.
            Rfc2898DeriveBytes secretKey = new Rfc2898DeriveBytes(m_PwdValue, saltBytes);
            //AES的密钥大小，biockSize-->Gets or sets the block size, in bits, of the cryptographic operation.
            aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
            // For AesManaged the largest legal block size is 128 bits and the largest key size is
            // 256 bits, so the Key takes 32 derived bytes and the IV takes 16.
            aes.KeySize = aes.LegalKeySizes[0].MaxSize;
            aes.Key = secretKey.GetBytes(aes.KeySize / 8);
            aes.IV = secretKey.GetBytes(aes.BlockSize / 8);

            ICryptoTransform transform = aes.CreateEncryptor();
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write);
                //Open a CryptoStream,Encrypt the Byte[]
                cs.Write(srcBytes, 0, srcBytes.Length);
                // Closing flushes the final padded block, so reading ms before this would miss it;
                // for example, a 5-byte input pads to 16 bytes, which gives 24 Base64 characters.
                cs.Close();
                string encrStr = Convert.ToBase64String(ms.ToArray());
                return encrStr;
            }
        }
        #endregion

        #region Decrypt
        public static string Decrypt_AES(string input)
        {
            try
            {
                // Inputs of ten characters or fewer are rejected at once; every output of
                // Encrypt_AES has at least 24 characters, since even an empty string encrypts to
                // one 16-byte block.
                if (input.Length <= 10) return "";
                byte[] encrBytes = Convert.FromBase64String(input);
                byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes(m_SaltValue);
                //初始化AES,Used Namespace：Security.Cryptography
                AesManaged aes = new AesManaged();
                Rfc2898DeriveBytes secretKey = new Rfc2898DeriveBytes(m_PwdValue, saltBytes);
                aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
                aes.KeySize = aes.LegalKeySizes[0].MaxSize;
                aes.Key = secretKey.GetBytes(aes.KeySize / 8);
                aes.IV = secretKey.GetBytes(aes.BlockSize / 8);

                ICryptoTransform transform = aes.CreateDecryptor();
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                {
                    cs.Write(encrBytes, 0, encrBytes.Length);
                    cs.Close();
                    byte[] srcBytes = ms.ToArray();
                    string srcStr = System.Text.Encoding.UTF8.GetString(srcBytes, 0, srcBytes.Length);
                    return srcStr;
                }
            }
            catch
            {
                // Bad Base64, a wrong key and broken padding all end here as an empty string, the
                // same result as a too-short input.
                return "";
            }
        }
        #endregion
    }
}
