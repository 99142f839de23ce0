/*
 * Walks a sequence folder tree recursively and reports counts and sizes as an XML string.
 * GetStatisticalData resets the instance's counters and maps, then calls TraverseFolder on the
 * root at level 0. It writes the folder, file and byte totals as root attributes, plus one fileEx
 * element per extension and one module element per first-level folder. TraverseFolder fills the
 * shared fields as it goes, so the reset at the start of each GetStatisticalData call keeps a
 * report from carrying counts from the previous one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Prototype.Business.Model.Lib;
using System.Xml;
using System.Security.Cryptography;

namespace Prototype.Business.Util
{
    public class eCTDSeqStatisticalData
    {
        /// <summary>
        /// Keys are lowercased, trimmed extensions or module names; module maps use the name of the
        /// first-level folder that a file or folder sits under.
        /// </summary>
        private Dictionary<string, int> fileTypeTypeMap;
        private Dictionary<string, int> moduleMap;

        private Dictionary<string, int> moduleFileCntMap;
        private Dictionary<string, double> moduleFileSizeMap;

        private int fileCnt = 0;
        private int folderCnt = 0;
        /// <summary>
        /// Sums FileInfo.Length values, that is bytes; it is kept as a double and written with
        /// ToString in the current culture.
        /// </summary>
        private double totalFileSize = 0;

        public eCTDSeqStatisticalData()
        {

            this.fileTypeTypeMap = new Dictionary<string, int>();
            this.moduleMap = new Dictionary<string, int>();

            this.moduleFileCntMap = new Dictionary<string, int>();
            this.moduleFileSizeMap = new Dictionary<string, double>();
        }


        public string GetStatisticalData(string sequenceFolderPath)
        {
            // Clear the holders
            fileTypeTypeMap.Clear();
            moduleMap.Clear();

            moduleFileCntMap.Clear();
            moduleFileSizeMap.Clear();

            totalFileSize = 0;
            fileCnt = 0;
            folderCnt = 0;

            // A path that does not exist fails on the first GetFiles call inside TraverseFolder
            // with DirectoryNotFoundException.
            DirectoryInfo sequenceFolder = new DirectoryInfo(sequenceFolderPath);

            // Just call the method to traverse the folders
            this.TraverseFolder(sequenceFolder, 0, string.Empty);


            // Now, build statistical Data
            XmlDocument docRes = XMLQuery.GetInitXmlDoc();
            docRes.DocumentElement.SetAttribute("folderCnt", folderCnt.ToString());
            docRes.DocumentElement.SetAttribute("fileCnt", fileCnt.ToString());
            docRes.DocumentElement.SetAttribute("fileSize", totalFileSize.ToString());

            foreach (string nextFileExt in fileTypeTypeMap.Keys)
            {
                int occurance = fileTypeTypeMap[nextFileExt];
                XmlElement eFileExt = docRes.CreateElement("fileEx");
                eFileExt.SetAttribute("value", nextFileExt);
                eFileExt.SetAttribute("fileOccurances", occurance.ToString());
                docRes.DocumentElement.AppendChild(eFileExt);
            }

            // Modules come from moduleMap, which counts folders; a module whose folders hold no
            // files at any depth is still listed, with file count and size of 0.
            foreach (string nextMod in moduleMap.Keys)
            {
                int occurance = moduleMap[nextMod];
                int fileCntMod = 0;
                double fileSizeMod = 0;

                if (moduleFileCntMap.ContainsKey(nextMod))
                    fileCntMod = moduleFileCntMap[nextMod];

                if (moduleFileSizeMap.ContainsKey(nextMod))
                    fileSizeMod = moduleFileSizeMap[nextMod];

                XmlElement eMod = docRes.CreateElement("module");
                eMod.SetAttribute("value", nextMod);
                eMod.SetAttribute("fileOccurances", fileCntMod.ToString());
                eMod.SetAttribute("folderOccurances", occurance.ToString());
                eMod.SetAttribute("fileSize", fileSizeMod.ToString());
                

                docRes.DocumentElement.AppendChild(eMod);
            }

            // Return as a string
            string strRes = docRes.OuterXml;

            return strRes;
        }


        /// <summary>
        /// Level 0 is the root, whose module name stays empty; level 1 folders name the module and
        /// deeper folders inherit that name. For root/m1/a/b.pdf, three folders are counted, two of
        /// them under module m1, plus one file whose size is added to m1. Called directly, nothing
        /// resets the counters first.
        /// </summary>
        public void TraverseFolder(DirectoryInfo info, int level, string moduleName)
        {
            folderCnt++;

            // Seed the module name if it is the top level folder
            if (level == 1)
                moduleName = info.Name;

            // track the module
            this.IncrementDictCount(moduleMap, moduleName);

            // get files
            FileInfo[] files = info.GetFiles();

            if (files != null)
            {
                // Traverse the files
                for (int nextFileIndex = 0; nextFileIndex < files.Length; nextFileIndex++)
                {
                    FileInfo nextFile = files[nextFileIndex];

                    // Count occurance
                    fileCnt++;

                    // get the file
                    string ext = nextFile.Extension;

                    // Get the file ext and track take the count
                    IncrementDictCount(fileTypeTypeMap, ext);

                    // track the file count per module
                    IncrementDictCount(moduleFileCntMap, moduleName);

                    // track the file size per module
                    IncrementDictCount(moduleFileSizeMap, moduleName, nextFile.Length);

                    // Files directly in the root count toward the totals and extensions but toward
                    // no module, because the empty module key is skipped.
                    totalFileSize += nextFile.Length;
                }
            }

            // traverse folders
            DirectoryInfo[] folders = info.GetDirectories();

            if (folders != null)
            {
                for (int nextFolderIndex = 0; nextFolderIndex < folders.Length; nextFolderIndex++)
                {
                    TraverseFolder(folders[nextFolderIndex], level + 1, moduleName);
                }
            }
        }

        /// <summary>
        /// Keys differing only in case or surrounding spaces share one count, so ".PDF" and ".pdf"
        /// both count under ".pdf". A key that is empty after trimming is ignored, which leaves out
        /// files without an extension and the root folder's module entry.
        /// </summary>
        private void IncrementDictCount(Dictionary<string, int> occuranceMap, string key)
        {

            key = key.ToLower().Trim();

            if (key.Length <= 0)
                return;


            // Now Look for the key in the Dict
            if (occuranceMap.ContainsKey(key))
            {
                // Get the current count, increment, override and return
                int count = occuranceMap[key] + 1;

                occuranceMap.Remove(key);

                occuranceMap.Add(key, count);

            }
            else
            {
                occuranceMap.Add(key, 1);
            }
        }

        /// <summary>
        /// Uses the same keying as the int overload but adds a byte count instead of 1; a new key
        /// starts at that count.
        /// </summary>
        private void IncrementDictCount(Dictionary<string, double> occuranceMap, string key, long count)
        {

            key = key.ToLower().Trim();

            if (key.Length <= 0)
                return;


            // Now Look for the key in the Dict
            if (occuranceMap.ContainsKey(key))
            {
                // Get the current count, increment, override and return
                double newCount = occuranceMap[key] + count;

                occuranceMap.Remove(key);

                occuranceMap.Add(key, newCount);

            }
            else
            {
                occuranceMap.Add(key, (double)count);
            }
        }
    }
}
