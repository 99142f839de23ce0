/*
 * Encrypts and decrypts strings with AES under a key and IV derived from the instance's salt and
 * password, exchanging Base64 text, and gzip-compresses text or files. Text encrypted on one
 * instance decrypts only on an instance whose salt and password match, including anything
 * SetRythamWords appended. CompressTextData writes text to a temp file, has CompressPhysicalFile
 * gzip it into a second temp file, and returns those bytes as Base64.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Prototype.Business.Model.Lib
{
    public class DataOptions
    {
        // do not change the contents of these strings
        // encrypted values will not get decrypted 
        private string strSalt = "yNt$(async";
        private string strPassword = "F$(function";

        public DataOptions()
        {
        }

        /// <summary>
        /// AesManaged defaults to CBC with PKCS7 padding, so output is whole 16-byte blocks. For
        /// example, five ASCII characters become 5 bytes, padded to one block, giving 24 Base64
        /// characters, and an empty string also yields one block.
        /// </summary>
        public string GetAESEncryptedText(string planeText)
        {
            // This is Encoding.UTF8 reached through ASCIIEncoding, so non-ASCII text is kept as
            // UTF-8. A null argument throws ArgumentNullException.
            byte[] planeBytes = ASCIIEncoding.UTF8.GetBytes(planeText);
            byte[] saltBytes = ASCIIEncoding.UTF8.GetBytes(strSalt);

            // Generate the Key and IV 
            AesManaged aes = new AesManaged();
            Rfc2898DeriveBytes keyGenerator = new Rfc2898DeriveBytes(strPassword, saltBytes);
            // For AesManaged this gives a 128-bit block and a 256-bit key, so 32 key bytes and 16
            // IV bytes are drawn.
            aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
            aes.KeySize = aes.LegalKeySizes[0].MaxSize;
            // The key is drawn before the IV from one generator, so reordering these steps or
            // changing either size alters both and earlier ciphertext no longer decrypts.
            aes.Key = keyGenerator.GetBytes(aes.KeySize / 8);
            aes.IV = keyGenerator.GetBytes(aes.BlockSize / 8);
            ICryptoTransform encryptor = aes.CreateEncryptor();

            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
            cs.Write(planeBytes, 0, planeBytes.Length);
            cs.Flush();
            // Close writes the final padded block, so ToArray must come after it.
            cs.Close();
            byte[] encrypted = ms.ToArray();
            string b64Encrypted = Convert.ToBase64String(encrypted);

            return b64Encrypted;
        }

        /// <summary>
        /// Non-Base64 input throws FormatException. Ciphertext under a different key, or truncated
        /// ciphertext, usually fails the padding check when the stream closes.
        /// </summary>
        public string GetAESDecryptedText(string encryptedText)
        {
            byte[] encryptbytes = Convert.FromBase64String(encryptedText);
            byte[] _salt = ASCIIEncoding.UTF8.GetBytes(strSalt);

            // Generate the Key and IV 
            AesManaged aes = new AesManaged();
            Rfc2898DeriveBytes keyGenerator = new Rfc2898DeriveBytes(strPassword, _salt);
            aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
            aes.KeySize = aes.LegalKeySizes[0].MaxSize;
            aes.Key = keyGenerator.GetBytes(aes.KeySize / 8);
            aes.IV = keyGenerator.GetBytes(aes.BlockSize / 8);
            ICryptoTransform decryptor = aes.CreateDecryptor();

            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);
            cs.Write(encryptbytes, 0, encryptbytes.Length);
            cs.Flush();
            cs.Close();
            byte[] decryptedbytes = ms.ToArray();
            string decrypted = ASCIIEncoding.UTF8.GetString(decryptedbytes, 0, decryptedbytes.Length);

            return decrypted;
        }

        public static string CompressTextData(String stringContents)
        {
            String strTempFile = Path.GetTempFileName();
            FileSystemOptions.SaveFileContents(strTempFile, stringContents);
            String strCompressedFile = Path.GetTempFileName();
            CompressPhysicalFile(strTempFile, strCompressedFile);
            string result = Convert.ToBase64String(File.ReadAllBytes(strCompressedFile));
            FileSystemOptions.DeleteFile(strCompressedFile);
            FileSystemOptions.DeleteFile(strTempFile);
            return result;
        }

        public static void CompressPhysicalFile(String sourceFilePath, String targetFilePath)
        {
            FileInfo sourceFile = new FileInfo(sourceFilePath);

            // Disposal runs inner to outer, so the gzip trailer is written before the file closes.
            // File.Create truncates the existing empty temp file.
            using (FileStream originalFileStream = sourceFile.OpenRead())
            using (FileStream compressedFileStream = File.Create(targetFilePath))
            using (var compressionStream = new System.IO.Compression.GZipStream(compressedFileStream, System.IO.Compression.CompressionMode.Compress))
            {
                originalFileStream.CopyTo(compressionStream);
            }
        }

        /// <summary>
        /// Appends to both salt and password, changing the key for every later call on this
        /// instance. Repeated calls append again.
        /// </summary>
        public void SetRythamWords(String wave)
        {
            strSalt = strSalt + wave;
            strPassword = strPassword + wave;
        }
    }

}
