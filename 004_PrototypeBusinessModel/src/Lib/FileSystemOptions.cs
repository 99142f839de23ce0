using System;
using System.Collections.Generic;
using System.IO;

namespace Prototype.Business.Model.Lib
{
    /// <summary>File and folder helpers.</summary>
    public static class FileSystemOptions
    {
        public static bool VerifyFileExists(string filePath)
        {
            return !string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath);
        }

        public static bool VerifyFolderExists(string folderPath)
        {
            return !string.IsNullOrWhiteSpace(folderPath) && Directory.Exists(folderPath);
        }

        public static string GetFileContents(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        public static void SaveFileContents(string filePath, string contents)
        {
            File.WriteAllText(filePath, contents);
        }

        public static void CreateFolder(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
        }

        public static void DeleteFile(string filePath)
        {
            if (VerifyFileExists(filePath))
            {
                ResetReadonlyFlag(filePath);
                File.Delete(filePath);
            }
        }

        public static void DeleteFolder(string folderPath)
        {
            if (VerifyFolderExists(folderPath))
            {
                Directory.Delete(folderPath, true);
            }
        }

        public static bool IsFolderEmpty(string folderPath)
        {
            return Directory.GetFileSystemEntries(folderPath).Length == 0;
        }

        public static void DeleteFolderIfEmpty(string folderPath)
        {
            if (VerifyFolderExists(folderPath) && IsFolderEmpty(folderPath))
            {
                Directory.Delete(folderPath);
            }
        }

        /// <summary>Copies the file over any file of that name, making the target folder if needed.</summary>
        public static void CopyFile(string sourcePath, string targetPath)
        {
            CreateFolder(Path.GetDirectoryName(targetPath));
            File.Copy(sourcePath, targetPath, true);
        }

        /// <summary>Copies the folder's files and sub folders into the target folder.</summary>
        public static void CopyFolder(string sourceFolder, string targetFolder)
        {
            CreateFolder(targetFolder);
            foreach (string file in Directory.GetFiles(sourceFolder))
            {
                CopyFile(file, Path.Combine(targetFolder, Path.GetFileName(file)));
            }
            foreach (string folder in Directory.GetDirectories(sourceFolder))
            {
                CopyFolder(folder, Path.Combine(targetFolder, Path.GetFileName(folder)));
            }
        }

        public static long GetFileSizeInBytes(string filePath)
        {
            return new FileInfo(filePath).Length;
        }

        public static double GetFileSizeInMB(string filePath)
        {
            return GetFileSizeInBytes(filePath) / (1024.0 * 1024.0);
        }

        /// <summary>A size in bytes as text in the largest unit that keeps it at one or more.</summary>
        public static string GetFileSizeDisplayText(double sizeInBytes)
        {
            string[] units = new string[] { "Bytes", "KB", "MB", "GB", "TB" };
            int unit = 0;
            while (sizeInBytes >= 1024 && unit < units.Length - 1)
            {
                sizeInBytes = sizeInBytes / 1024;
                unit++;
            }
            return (unit == 0 ? sizeInBytes.ToString("0") : sizeInBytes.ToString("0.##")) + " " + units[unit];
        }

        /// <summary>Every file under the folder and its sub folders that matches the pattern (all files when it is empty), in the order the file system gives.</summary>
        public static List<string> GetAllFilesFromFolderNoSort(string folderPath, string searchPattern)
        {
            string pattern = string.IsNullOrWhiteSpace(searchPattern) ? "*" : searchPattern;
            return new List<string>(Directory.GetFiles(folderPath, pattern, SearchOption.AllDirectories));
        }

        /// <summary>The file's name as it is written in its folder, which may differ in case from the path given.</summary>
        public static string GetActualFileNameFromFolder(string filePath)
        {
            string name = Path.GetFileName(filePath);
            string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            foreach (string entry in Directory.GetFiles(folder))
            {
                string entryName = Path.GetFileName(entry);
                if (string.Equals(entryName, name, StringComparison.OrdinalIgnoreCase))
                {
                    return entryName;
                }
            }
            return name;
        }

        public static string GetTempFileFullPath(string fileName)
        {
            return Path.Combine(Path.GetTempPath(), fileName);
        }

        public static bool VerifyReadOnlyFile(string filePath)
        {
            return (File.GetAttributes(filePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }

        public static void ApplyReadonlyFlag(string filePath, bool isReadOnly)
        {
            FileAttributes attributes = File.GetAttributes(filePath);
            attributes = isReadOnly ? (attributes | FileAttributes.ReadOnly) : (attributes & ~FileAttributes.ReadOnly);
            File.SetAttributes(filePath, attributes);
        }

        public static void ResetReadonlyFlag(string filePath)
        {
            ApplyReadonlyFlag(filePath, false);
        }

        /// <summary>True when both files hold the same bytes.</summary>
        public static bool IsBothFilesSame(string filePath1, string filePath2)
        {
            if (GetFileSizeInBytes(filePath1) != GetFileSizeInBytes(filePath2))
            {
                return false;
            }
            byte[] bytes1 = File.ReadAllBytes(filePath1);
            byte[] bytes2 = File.ReadAllBytes(filePath2);
            return ((ReadOnlySpan<byte>)bytes1).SequenceEqual(bytes2);
        }

        /// <summary>True when a file can be created, written and deleted in the folder.</summary>
        public static bool HasReadWriteDeletePermission(string folderPath)
        {
            try
            {
                string probe = Path.Combine(folderPath, Guid.NewGuid().ToString());
                File.WriteAllText(probe, string.Empty);
                File.ReadAllText(probe);
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
