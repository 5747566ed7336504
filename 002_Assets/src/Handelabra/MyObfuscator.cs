using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Handelabra
{
    public class MyObfuscator : IObfuscator
    {

		// Placeholder; supply the real initialization vector.
		private static byte[] salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 } ;

		// Placeholder; supply the real key.
		private static byte[] sharedKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Copies the string's UTF-16 code units straight into bytes, two per char; "ab" gives four
        /// bytes.
        /// </summary>
        private static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }
 
        /// <summary>
        /// The reverse of GetBytes: reads each pair of bytes back as one char, so it expects an
        /// even byte count.
        /// </summary>
        private static string GetString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length / sizeof(char)];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Obfuscates the given string.
        /// </summary>
        /// <param name="original">The original text.</param>
        /// <param name="key">The key used.</param>
        /// <returns>The obfuscation of the original string.</returns>
        public string Obfuscate(string original, string key) 
		{
            // Null and empty input come back as they are, so an empty value stays empty instead of
            // becoming a ciphertext.
            if (string.IsNullOrEmpty(original)) return original;

            try {
                var aes = new AesManaged();
                // 128 bits is the only block size AES allows, so the IV must also be 16 bytes.
                aes.BlockSize = 128;
                aes.Key = sharedKey;
                aes.IV = salt;
                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                byte[] result;
                using (var stream = new MemoryStream()) {
                    using (var crypto = new CryptoStream(stream, encryptor, CryptoStreamMode.Write)) {
                        // StreamWriter writes UTF-8 by default. Disposing it also disposes the
                        // CryptoStream, which writes the final padded block.
                        using (var writer = new StreamWriter(crypto)) {
                            writer.Write(original);
                        }
                        // Read only after the writer block has closed the CryptoStream, or the
                        // last block would be missing. ToArray still works on a closed
                        // MemoryStream.
                        result = stream.ToArray();
                    }
                }

                // Base64 makes the ciphertext safe to keep as an ordinary PlayerPrefs string.
                var encoded = System.Convert.ToBase64String(result);
                return encoded;
            } catch (System.Exception e) {
                Debug.LogError("Error in Obfuscate()");
                Debug.LogException(e);
                return original;
            }
        }

        /// <summary>
        /// Unobfuscates the given string.
        /// </summary>
        /// <param name="obfuscated">The obfuscated text.</param>
        /// <param name="key">The key used.</param>
        /// <returns>The unobfuscated value of the obfuscated string</returns>
        public string Unobfuscate(string obfuscated, string key) {
            if (string.IsNullOrEmpty(obfuscated)) return obfuscated;

            try {
                var aes = new AesManaged();
                aes.BlockSize = 128;
                aes.Key = sharedKey;
                aes.IV = salt;

                string plaintext = null;
                var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                // Text that is not valid Base64, such as a value stored without encryption, throws
                // FormatException; the catch below then returns that text unchanged.
                var cipherBytes = System.Convert.FromBase64String(obfuscated);
                using (var stream = new MemoryStream(cipherBytes)) {
                    using (var crypto = new CryptoStream(stream, decryptor, CryptoStreamMode.Read)) {
                        // StreamReader decodes UTF-8 by default, which matches the writer. A wrong
                        // key or corrupt data usually fails on padding and lands in the catch.
                        using (var reader = new StreamReader(crypto)) {
                            plaintext = reader.ReadToEnd();
                        }
                    }
                }

                return plaintext;
            } catch (System.Exception e) {
                Debug.LogError("Error in Unobfuscate()");
                Debug.LogException(e);
                return obfuscated;
            }
        }
    }

}
