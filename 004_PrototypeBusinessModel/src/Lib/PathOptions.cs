using System;
using System.Collections.Generic;
using System.IO;

namespace Prototype.Business.Model.Lib
{
    /// <summary>
    /// Path text helpers. Both '\' and '/' count as separators, since paths come from the file
    /// system as well as from eCTD hrefs.
    /// </summary>
    public static class PathOptions
    {
        public static readonly char DirectorySeparatorChar = Path.DirectorySeparatorChar;

        private static readonly char[] Separators = new char[] { '\\', '/' };

        public static string Combine(params string[] parts)
        {
            string path = string.Empty;
            for (int i = 0; i < parts.Length; i++)
            {
                string part = (parts[i] ?? string.Empty).Trim();
                if (part.Length == 0)
                {
                    continue;
                }
                path = path.Length == 0 ? part : path.TrimEnd(Separators) + DirectorySeparatorChar + part.TrimStart(Separators);
            }
            return path;
        }

        /// <summary>
        /// Returns true when folderPath resolves to basePath itself or to something beneath it.
        /// Both paths are made absolute and given a trailing separator, so "C:\repo" does not match
        /// "C:\repo2\x". The comparison ignores case. An empty base resolves against the current
        /// directory, and GetFullPath throws on invalid path characters.
        /// </summary>
        public static bool IsInsideFolder(string basePath, string folderPath)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            baseFull = baseFull.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            string targetFull = Path.GetFullPath(folderPath).TrimEnd(
                Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            return targetFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The folder that holds the file or folder.</summary>
        public static string GetFolderPath(string path)
        {
            string trimmed = PathTrim(path);
            int index = trimmed.LastIndexOfAny(Separators);
            return index < 0 ? string.Empty : trimmed.Substring(0, index);
        }

        /// <summary>A key under which equal paths compare equal: one separator, lower case, no trailing separator.</summary>
        public static string GetPathKey(string path)
        {
            return PathTrim(path).Replace('/', '\\').ToLowerInvariant();
        }

        /// <summary>The path without surrounding spaces and trailing separators.</summary>
        public static string PathTrim(string path)
        {
            string trimmed = (path ?? string.Empty).Trim();
            return trimmed.Length > 1 ? trimmed.TrimEnd(Separators) : trimmed;
        }

        /// <summary>The last entry of the path: the file or folder name.</summary>
        public static string GetLowestPathEntry(string path)
        {
            string trimmed = PathTrim(path);
            return trimmed.Substring(trimmed.LastIndexOfAny(Separators) + 1);
        }

        /// <summary>The name of the folder that holds the file.</summary>
        public static string GetLowestFolderEntryFromFilePath(string filePath)
        {
            return GetLowestPathEntry(GetFolderPath(filePath));
        }

        public static bool PathEquals(string path1, string path2)
        {
            return GetPathKey(path1) == GetPathKey(path2);
        }

        public static bool PathStartsWith(string path, string start)
        {
            string key = GetPathKey(path);
            string startKey = GetPathKey(start);
            return key == startKey || key.StartsWith(startKey.TrimEnd('\\') + "\\");
        }

        /// <summary>The extension with its dot, or an empty string.</summary>
        public static string GetExtension(string path)
        {
            string name = GetLowestPathEntry(path);
            int index = name.LastIndexOf('.');
            return index < 0 ? string.Empty : name.Substring(index);
        }

        public static string GetCanonicalPath(string path)
        {
            return Path.GetFullPath(PathTrim(path));
        }

        /// <summary>The relative path with its "." and ".." entries resolved.</summary>
        public static string GetCanonicalPathForRelativePath(string path)
        {
            List<string> entries = new List<string>();
            foreach (string entry in (path ?? string.Empty).Trim().Split(Separators))
            {
                if (entry == ".." && entries.Count > 0 && entries[entries.Count - 1] != "..")
                {
                    entries.RemoveAt(entries.Count - 1);
                }
                else if (entry != "." && entry.Length > 0)
                {
                    entries.Add(entry);
                }
            }
            return string.Join("/", entries);
        }

        /// <summary>The part of the path from the named sub folder on, or the whole path if it has no such entry.</summary>
        public static string GetFilePathStartingFromSubFolder(string filePath, string subFolder)
        {
            string path = PathTrim(filePath);
            string[] entries = path.Split(Separators);
            for (int i = 0; i < entries.Length; i++)
            {
                if (string.Equals(entries[i], PathTrim(subFolder), StringComparison.OrdinalIgnoreCase))
                {
                    return string.Join(DirectorySeparatorChar.ToString(), entries, i, entries.Length - i);
                }
            }
            return path;
        }
    }
}
