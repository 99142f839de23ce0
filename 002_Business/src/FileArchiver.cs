/// <summary>
/// Packs a directory tree into one AES-encrypted archive file and unpacks it again, and separately
/// mirrors a tree while encrypting or decrypting each file on its own. Zipping gathers paths with
/// loadFiles, writes a maximum-compression zip beside the target, encrypts it into the target path
/// and deletes the plain zip; unzipping decrypts to an intermediate zip, extracts it and deletes
/// it. All cipher work goes through encrypt and decrypt, which derive key and IV from the shared
/// pass field, so each public method resets pass first: one string for the archive pair, another
/// for the per-file copy pair. Calling encrypt or decrypt directly uses whatever pass the last
/// public call left.
/// </summary>
internal sealed class FileArchiver
{
    /// <summary>
    /// Shared by encrypt and decrypt; the public methods overwrite it before any cipher work, so
    /// its initial value only matters for direct calls to encrypt or decrypt.
    /// </summary>
    private string pass = StringTable.zd(1595456935);
    public FileArchiver()
    {
    }
    public void ZipAndEncryptDirectory(string directory, string to_directory)
    {
        // The plain zip is an intermediate file named to_directory plus a suffix; the encrypted
        // result is written to the to_directory path itself, so to_directory names a file, not a
        // folder.
        string file_path = to_directory + StringTable.zd(1595456845);
        pass = StringTable.zd(1595456935);
        System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> relativeFilePaths = new System.Collections.Generic.List<string>();

        // An empty basePath makes every entry name relative to the root of directory.
        this.loadFiles(directory, files,  relativeFilePaths ,  string.Empty );

        ICSharpCode.SharpZipLib.Zip.ZipOutputStream  s = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream((System.IO.Stream)System.IO.File.Create(file_path));
        try
        {

            // Level 9 is the strongest deflate compression.
            s.SetLevel(9);
            byte[] buffer = new byte[4096];
            for (int i = 0; i < files.Count; i++)
            {
                string file = files[i];
                // loadFiles fills both lists in lockstep, so index i pairs a full source path with
                // its archive entry name.
                string entryName = relativeFilePaths[i];
                ICSharpCode.SharpZipLib.Zip.ZipEntry entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(entryName);

                // Try setting the date
                entry.DateTime = System.DateTime.Now;
                // Everything written to s until the next PutNextEntry becomes this entry's
                // content.
                s.PutNextEntry(entry);
                using (System.IO.FileStream fs = System.IO.File.OpenRead(file))
                {
                    int sourceBytes;
                    // The final pass reads 0 bytes and writes 0, which adds nothing; an empty
                    // source file yields an empty entry.
                    do
                    {
                        sourceBytes = fs.Read(buffer, 0, buffer.Length);
                        s.Write(buffer, 0, sourceBytes);
                    } while (sourceBytes > 0);
                }
            }

            // Finish writes the zip's central directory; without it the file encrypted below would
            // not be a readable archive.
            s.Finish();
            s.Close();
        }
        finally
        {
            ((System.IDisposable)s).Dispose();
        }
        // Runs only after the zip stream is disposed, so the complete archive is on disk when it
        // is encrypted.
        this.encrypt(file_path, to_directory);
        Prototype.Business.Model.Lib.FileSystemOptions.DeleteFile(file_path);
    }
    public void DecryptAndUnzipDirectory(string directory, string to_directory)
    {
        pass = StringTable.zd(1595456935);
        // Same suffix as the zip step, so the intermediate file sits next to the encrypted input.
        string zip_path = directory + StringTable.zd(1595456845);
        // Reads the encrypted file at the directory path, as produced by ZipAndEncryptDirectory,
        // and writes the plain zip to zip_path.
        this.decrypt(directory, zip_path);
        ICSharpCode.SharpZipLib.Zip.FastZip zip = new ICSharpCode.SharpZipLib.Zip.FastZip();
        var filter = (string)null;
        zip.ExtractZip(zip_path, to_directory, filter);
        Prototype.Business.Model.Lib.FileSystemOptions.DeleteFile(zip_path);
    }
    /// <summary>
    /// Depth-first: each level recurses into subdirectories before adding its own files, so nested
    /// files come before the parent's files, and basePath grows by one folder name per level.
    /// </summary>
    private void loadFiles(string directory, System.Collections.Generic.List<string> files, System.Collections.Generic.List<string> relativeFilePaths, string basePath)
    {
        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(directory);
        System.IO.DirectoryInfo[] directories = di.GetDirectories();

        if ((directories != null) && (directories.Length > 0))
        {
            for (int directoryIndex = 0; directoryIndex < directories.Length; directoryIndex++)
            {
                System.IO.DirectoryInfo directoryItem = directories[directoryIndex];
                var filepath = Prototype.Business.Model.Lib.PathOptions.Combine(basePath, directoryItem.Name);
                this.loadFiles(directoryItem.FullName, files, relativeFilePaths, filepath);
            }
        }

        System.IO.FileInfo[] fileNames = di.GetFiles();
        if ((fileNames != null) && (fileNames.Length > 0))
        {
            for (int fileIndex = 0; fileIndex < fileNames.Length; fileIndex++)
            {
                System.IO.FileInfo fileInformation = fileNames[fileIndex];
                var relativeFilePath = Prototype.Business.Model.Lib.PathOptions.Combine(basePath, fileInformation.Name);

                files.Add(fileInformation.FullName);
                relativeFilePaths.Add(relativeFilePath);
            }
        }
    }
    internal void encrypt(string input_path, string out_path)
    {
        int saltingNum = 20454545;
        // The salt is the UTF-16 bytes of the decimal text; eight digits give 16 bytes, and
        // decrypt builds the same salt.
        byte[] _saltValueBytes = System.Text.Encoding.Unicode.GetBytes(saltingNum.ToString());
        // PBKDF2 over pass and the fixed salt is deterministic, so the same pass always yields the
        // same key and IV in encrypt and decrypt.
        System.Security.Cryptography.DeriveBytes _password = new System.Security.Cryptography.Rfc2898DeriveBytes(pass, _saltValueBytes);
        System.Security.Cryptography.SymmetricAlgorithm _algorithm = new System.Security.Cryptography.RijndaelManaged();
        try
        {
            _algorithm.BlockSize = 128;
            _algorithm.KeySize = 256;
            // Key and IV come from one derivation stream in order: 256 >> 3 = 32 key bytes, then
            // 128 >> 3 = 16 IV bytes; swapping these lines changes both values and existing files
            // no longer decrypt.
            _algorithm.Key = _password.GetBytes(_algorithm.KeySize >> 3);
            _algorithm.IV = _password.GetBytes(_algorithm.BlockSize >> 3);
            _algorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
            using (System.IO.FileStream outFile = new System.IO.FileStream(out_path, System.IO.FileMode.Create))
            {
                using (System.Security.Cryptography.ICryptoTransform encryptor = _algorithm.CreateEncryptor())
                {
                    // Disposing the CryptoStream writes the padded final block; it sits inside the
                    // outFile using, so that block reaches the file before the file closes.
                    using (System.Security.Cryptography.CryptoStream outStream =
                        new System.Security.Cryptography.CryptoStream(outFile, encryptor,
                            System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        using (System.IO.FileStream inFile = new System.IO.FileStream(input_path, System.IO.FileMode.Open))
                        {
                            int data;
                            // Copies one byte at a time; the cipher stream buffers them into
                            // 16-byte blocks.
                            while ((data = inFile.ReadByte()) != -1)
                            {
                                outStream.WriteByte((byte)data);
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            ((System.IDisposable)_algorithm).Dispose();
        }
    }
    /// <summary>
    /// Mirrors encrypt with the same salt, derivation order, block size, key size and mode; the
    /// output matches the original only if pass equals the value used when encrypting.
    /// </summary>
    internal void decrypt(string input_path, string out_path)
    {
        int saltingNum = 20454545;
        byte[] _saltValueBytes = System.Text.Encoding.Unicode.GetBytes(saltingNum.ToString());        
        System.Security.Cryptography.DeriveBytes _password = new System.Security.Cryptography.Rfc2898DeriveBytes(pass, _saltValueBytes);
        System.Security.Cryptography.SymmetricAlgorithm _algorithm = new System.Security.Cryptography.RijndaelManaged();
        try
        {
            _algorithm.BlockSize = 128;
            _algorithm.KeySize = 256;
            _algorithm.Key = _password.GetBytes(_algorithm.KeySize >> 3);
            _algorithm.IV = _password.GetBytes(_algorithm.BlockSize >> 3);
            _algorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
            // The input is opened first, so a missing source throws before the output file is
            // created.
            using (System.IO.FileStream inFile = new System.IO.FileStream(input_path, System.IO.FileMode.Open))
            {
                using (System.IO.FileStream outFile = new System.IO.FileStream(out_path, System.IO.FileMode.Create))
                {
                    using (System.Security.Cryptography.ICryptoTransform decryptor = _algorithm.CreateDecryptor())
                    {
                        using (System.Security.Cryptography.CryptoStream inStream = new System.Security.Cryptography.CryptoStream(inFile, decryptor,
                            System.Security.Cryptography.CryptoStreamMode.Read))
                        {
                            int data;
                            // ReadByte returns -1 once the ciphertext is exhausted and the final
                            // block's padding has been stripped.
                            while ((data = inStream.ReadByte()) != -1)
                            {                               
                                outFile.WriteByte((byte)data);
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            ((System.IDisposable)_algorithm).Dispose();
        }
    }
    public void CopyAndEncryptDirectory(string sourceDirectory, string destinationDirectory)
    {
        // Reassigned on every recursive call with the same value, so nested levels use the same
        // key.
        pass = StringTable.zd(1595456890);
        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(sourceDirectory);
        System.IO.DirectoryInfo[] directories = di.GetDirectories();
        System.IO.FileInfo[] fileNames = di.GetFiles();

        System.IO.DirectoryInfo tempDir = new System.IO.DirectoryInfo(destinationDirectory);

        // Create does nothing if the folder exists; it runs before the recursion and file loop so
        // their outputs have a parent folder.
        tempDir.Create();

        if ((directories != null) && (directories.Length > 0))
        {
            for (int directoryIndex = 0; directoryIndex < directories.Length; directoryIndex++)
            {
                System.IO.DirectoryInfo directoryItem = directories[directoryIndex];
                var destinationSourceFilePath = System.IO.Path.Combine(destinationDirectory, directoryItem.Name);
                // Recursion handles subfolders first, rebuilding the same relative structure under
                // destinationDirectory.
                CopyAndEncryptDirectory(directoryItem.FullName, destinationSourceFilePath);
            }
        }

        if ((fileNames != null) && (fileNames.Length > 0))
        {
            for (int fileIndex = 0; fileIndex < fileNames.Length; fileIndex++)
            {
                System.IO.FileInfo fileInformation = fileNames[fileIndex];
                var destinationSourceFilePath = System.IO.Path.Combine(destinationDirectory, fileInformation.Name);

                // Each file keeps its name but holds ciphertext; FileMode.Create in encrypt
                // overwrites any existing file at that path.
                encrypt(fileInformation.FullName, destinationSourceFilePath);


            }
        }
    }
    public void CopyAndDecryptDirectory(string sourceDirectory, string destinationDirectory)
    {
        // Must match the pass CopyAndEncryptDirectory used, otherwise decrypt cannot restore the
        // files.
        pass = StringTable.zd(1595456890);
        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(sourceDirectory);
        System.IO.DirectoryInfo[] directories = di.GetDirectories();
        System.IO.FileInfo[] fileNames = di.GetFiles();

        System.IO.DirectoryInfo tempDir = new System.IO.DirectoryInfo(destinationDirectory);

        tempDir.Create();

        if ((directories != null) && (directories.Length > 0))
        {
            for (int directoryIndex = 0; directoryIndex < directories.Length; directoryIndex++)
            {
                System.IO.DirectoryInfo directoryItem = directories[directoryIndex];
                var destinationSourceFilePath = System.IO.Path.Combine(destinationDirectory, directoryItem.Name);
                CopyAndDecryptDirectory(directoryItem.FullName, destinationSourceFilePath);
            }
        }

        if ((fileNames != null) && (fileNames.Length > 0))
        {
            for (int fileIndex = 0; fileIndex < fileNames.Length; fileIndex++)
            {
                System.IO.FileInfo fileInformation = fileNames[fileIndex];
                var destinationSourceFilePath = System.IO.Path.Combine(destinationDirectory, fileInformation.Name);

                // Writes the plaintext under the same name, overwriting any existing file in the
                // destination.
                decrypt(fileInformation.FullName, destinationSourceFilePath);

            }
        }
    }
}
