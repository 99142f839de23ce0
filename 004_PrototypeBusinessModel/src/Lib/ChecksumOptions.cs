/*
 * Computes MD5 or SHA-1 digests as hexadecimal strings. The digest is taken either over a file's
 * raw bytes or over text re-encoded from a file or string. The text-based methods hash whatever
 * FileSystemOptions.GetFileContents returns, re-encoded. Their result for a file can therefore
 * differ from GetMD5OfFile whenever the re-encoded bytes are not identical to the file on disk.
 */
using System;
using System.Text;

using System.Security.Cryptography;
using System.IO;

namespace Prototype.Business.Model.Lib
{
    public class ChecksumOptions
    {

        public ChecksumOptions()
        {
        }

        /// <summary>
        /// Hashes the raw file bytes; the 16-byte digest becomes 32 lowercase hex characters,
        /// because "x2" already writes lowercase.
        /// </summary>
        public String GetMD5OfFile(string inputFilePath)
        {
            //Get MD5
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] inputBytes = System.IO.File.ReadAllBytes(inputFilePath);
            inputBytes = md5.ComputeHash(inputBytes);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (byte b in inputBytes)
            {
                sb.Append(b.ToString("x2").ToLower());
            }
            String strHash = sb.ToString();
            return strHash;
        }

        /// <summary>
        /// Hashes the file's text re-encoded as UTF-8 rather than its raw bytes.
        /// </summary>
        public String GetMD5OfFileUTF(string inputFilePath)
        {
            string inFileText = FileSystemOptions.GetFileContents(inputFilePath);

            //Get MD5
            MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(inFileText);
            inputBytes = md5.ComputeHash(inputBytes);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (byte b in inputBytes)
            {
                sb.Append(b.ToString("x2").ToLower());
            }
            String strHash = sb.ToString();
            return strHash;
        }

        // SHA-1 of the file text encoded as UTF-16
        public String GetSHA1OfFile(string inputFilePath)
        {
             String inFileText = FileSystemOptions.GetFileContents(inputFilePath);

             System.Text.Encoding enc = System.Text.Encoding.Unicode;

             byte[] inputBytes = enc.GetBytes(inFileText);

             System.Security.Cryptography.SHA1CryptoServiceProvider sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();

             // BitConverter writes uppercase pairs joined by hyphens; removing the hyphens leaves
             // 40 hex characters.
             String strHash = System.BitConverter.ToString(sha1.ComputeHash(inputBytes)).Replace("-", string.Empty);

             return strHash;  // upper case hash
        }

        /// <summary>
        /// Uses the same UTF-8 MD5 routine as GetMD5OfFileUTF but takes the text directly; an empty
        /// string gives d41d8cd98f00b204e9800998ecf8427e.
        /// </summary>
        public String GetMD5OfStringTextUTF(string inputText)
        {
            string inFileText = inputText;

            //Get MD5
            MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(inFileText);
            inputBytes = md5.ComputeHash(inputBytes);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (byte b in inputBytes)
            {
                sb.Append(b.ToString("x2").ToLower());
            }
            String strHash = sb.ToString();
            return strHash;
        }
    }
}
