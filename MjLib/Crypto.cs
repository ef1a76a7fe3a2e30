using System;
using System.Security.Cryptography;
using System.Text;

namespace MjLib
{
    public static class Crypto
    {
        /// <summary>
        /// AES-128-CBC with PKCS7 padding. Key and IV are both the first 16 bytes of the key's
        /// UTF-8 bytes, zero-padded. Base64 in, UTF-8 text out; "" for text that isn't valid
        /// cipher text.
        /// </summary>
        public static string DecryptAES128(string _cipherText, string _key)
        {
            try
            {
                byte[] arrKey = new byte[16];
                byte[] arrKeySrc = Encoding.UTF8.GetBytes(_key ?? string.Empty);
                Array.Copy(arrKeySrc, arrKey, Math.Min(arrKeySrc.Length, arrKey.Length));

                byte[] arrCipher = Convert.FromBase64String(_cipherText ?? string.Empty);

                using (Aes aes = Aes.Create())
                {
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor(arrKey, arrKey))
                    {
                        byte[] arrPlain = decryptor.TransformFinalBlock(arrCipher, 0, arrCipher.Length);
                        return Encoding.UTF8.GetString(arrPlain);
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
