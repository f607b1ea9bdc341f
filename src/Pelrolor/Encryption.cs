/*
 * Encrypts and decrypts strings with AES using a key and IV derived from two static strings, and
 * wraps the cipher bytes in Base64 for the Shuffle/Unshuffle text pair. Every call re-derives the
 * byte arrays. The strings are first checked to encode to at least the required UTF-8 byte counts,
 * then their leading bytes are copied into a 16-byte IV and a 32-byte key. The AES helpers recheck
 * those exact lengths before use. Plain text passes through a StreamWriter into a CryptoStream,
 * and decryption reads it back through a StreamReader.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Pelrolor
{
    public static class Encryption
    {
        private static string Salt = "SALT_PLACEHOLDER";
        /// <summary>
        /// 16 bytes is the AES block size, which is the IV length AES requires.
        /// </summary>
        private static int SaltByteSize = 16;
        private static string Key = "KEY_PLACEHOLDER_32_BYTES_MINIMUM";
        /// <summary>
        /// A 32-byte key makes Aes use AES-256.
        /// </summary>
        private static int KeyByteSize = 32;

        public static string Shuffle(string input)
        {
            // Base64 turns the cipher bytes into text that can be stored as a string; Unshuffle
            // reverses it, and Convert.FromBase64String throws FormatException on malformed input.
            return Convert.ToBase64String(Encrypt(input));
        }

        public static string Unshuffle(string input)
        {
            return Decrypt(Convert.FromBase64String(input));
        }

        public static byte[] Encrypt(string original)
        {
            // An empty string is rejected as well as null, so Shuffle("") throws.
            if (original == null || original.Length <= 0)
                throw new ArgumentNullException("original", "No text for encryption");

            CheckKeyAndSaltExceptions();

            byte[] iv;
            byte[] key;
            GetEncryptionInfo(out iv, out key);

            return AesEncryptStringToBytes(original, key, iv);
        }

        public static string Decrypt(byte[] encrypted)
        {
            if (encrypted == null || encrypted.Length == 0)
                throw new ArgumentNullException("encrypted", "No encrypted content for decryption");

            CheckKeyAndSaltExceptions();

            byte[] iv;
            byte[] key;
            GetEncryptionInfo(out iv, out key);

            return AesDecryptStringFromBytes(encrypted, key, iv);
        }

        private static void GetEncryptionInfo(out byte[] iv, out byte[] key)
        {
            System.Text.Encoder encoder = System.Text.Encoding.UTF8.GetEncoder();

            iv = new byte[SaltByteSize];
            // With flush true, Convert fills the fixed-size array with as many whole characters as
            // fit and ignores the rest of the string, so longer strings are allowed.
            encoder.Convert(Salt.ToCharArray(), 0, Salt.Length, iv, 0, SaltByteSize, true, out int charUsed, out int bytesUsed, out var completed);

            key = new byte[KeyByteSize];
            encoder.Convert(Key.ToCharArray(), 0, Key.Length, key, 0, KeyByteSize, true, out charUsed, out bytesUsed, out completed);
        }

        private static byte[] AesEncryptStringToBytes(string plainText, byte[] key, byte[] iv)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException(nameof(plainText));

            CheckEncryptionInfoExceptions(iv, key);

            byte[] encrypted;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer flushes it and closes the CryptoStream, which
                        // writes the final padded block; only after that does ToArray hold all the
                        // cipher text. Under the default CBC mode with PKCS7 padding, 5 ASCII
                        // characters give 16 bytes and 16 characters give 32.
                        using (StreamWriter writer = new StreamWriter(cryptoStream))
                        {
                            writer.Write(plainText);
                        }
                        encrypted = memoryStream.ToArray();
                    }
                }
            }
            return encrypted;
        }

        private static string AesDecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException(nameof(cipherText));

            CheckEncryptionInfoExceptions(iv, key);

            string plaintext = null;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream memoryStream = new MemoryStream(cipherText))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader reader = new StreamReader(cryptoStream))
                        {
                            // StreamWriter wrote UTF-8, which StreamReader reads by default. A
                            // key, IV or data mismatch usually surfaces as a
                            // CryptographicException on bad padding.
                            plaintext = reader.ReadToEnd();
                        }
                    }
                }
            }
            return plaintext;
        }

        private static void CheckKeyAndSaltExceptions()
        {
            // Only minimum lengths are checked here, because GetEncryptionInfo uses just the
            // leading bytes of each string.
            if (Salt == null || Salt.Length <= 0)
                throw new ArgumentNullException("Salt");
            else if (System.Text.Encoding.UTF8.GetByteCount(Salt) < SaltByteSize)
                throw new ArgumentOutOfRangeException("Salt", "Salt need to be atleast " + SaltByteSize + " bytes");

            if (Key == null || Key.Length <= 0)
                throw new ArgumentNullException("Key");
            else if (System.Text.Encoding.UTF8.GetByteCount(Key) < KeyByteSize)
                throw new ArgumentOutOfRangeException("Key", "Key need to be atleast " + KeyByteSize + " bytes");
        }

        private static void CheckEncryptionInfoExceptions(byte[] iv, byte[] key)
        {
            // Exact lengths are required because only these sizes are accepted for the IV and key.
            if (iv == null)
                throw new ArgumentNullException(nameof(iv));
            else if (iv.Length != SaltByteSize)
                throw new ArgumentOutOfRangeException(nameof(iv), "iv need to be " + SaltByteSize + "bytes");

            if (key == null)
                throw new ArgumentNullException(nameof(key));
            else if (key.Length != KeyByteSize)
                throw new ArgumentOutOfRangeException(nameof(key), "key need to be " + KeyByteSize + "bytes");
        }
    }
}
