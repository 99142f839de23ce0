/*
 * Keeps small XML files under the local application data folder: an app-state file that maps paths
 * to generated ids, per-folder files created on demand, and entry files whose child elements are
 * found by an id attribute. Path helpers create missing folders and seed a missing file with
 * XMLQuery.GetInitXmlDoc, so callers can load the returned path at once. Loads and saves run
 * inside the static FileLock, while searches of an already loaded document run outside it.
 * FindEntry returns a node whose owner document MarkEntryCompleted and RemoveEntry later write
 * back to disk.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;

internal sealed class XmlFileStore
{
    #region Member Variables
    /// <summary>
    /// One lock shared by all instances in the process. It is taken around each file load and save
    /// below, so these read-modify-write updates do not interleave between threads.
    /// </summary>
    public static readonly object FileLock = new object();

    #endregion

    #region Directories

    /// <summary>
    /// Returns the app-state file path. It creates the app folder under LocalApplicationData and,
    /// when the file is missing, writes an initial XML document there. GetOrAddEntryId and
    /// TouchEntryId call this first.
    /// </summary>
    private string GenerateAppStateRootDirectory()
    {
        string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        string applicationDefaultsFilePath = PathOptions.Combine(folder, GlobalConstants.appShortFolder);
        FileSystemOptions.CreateFolder(applicationDefaultsFilePath);

        string appStatePath = PathOptions.Combine(applicationDefaultsFilePath, StringTable.zd(1595498516));

        bool createAppStateFile = !FileSystemOptions.VerifyFileExists(appStatePath);
        if (createAppStateFile)
        {
            lock (FileLock)
            {
                // Seeding the file gives later XmlDocument.Load calls a root element, which
                // TouchEntryId reads directly through DocumentElement.
                XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
                xmlDoc.Save(appStatePath);
            }
        }
        return appStatePath;
    }

    /// <summary>
    /// Resolves the per-folder file through GetOrAddEntryId, creating it if needed, and returns its
    /// whole text. A file that was just created yields the initial document's text.
    /// </summary>
    public string ReadStoredFile(string folderName, string subFolderName)
    {
        string strValue = string.Empty;
        string storedFilePath = this.GetOrAddEntryId(folderName, subFolderName);
        lock (FileLock)
        {
            strValue = FileSystemOptions.GetFileContents(storedFilePath);
        }
        return strValue;
    }

    /// <summary>
    /// Returns the path of a per-folder XML file and writes no entry or id. The layout is app-state
    /// folder, then a fixed users folder, then folderName, then subFolderName, then a fixed file
    /// name, with each level created if missing. For "a" and "b" the path ends in .../a/b/ followed
    /// by that name.
    /// </summary>
    public string GetOrAddEntryId(string folderName, string subFolderName)
    {
        string appStatePath = this.GenerateAppStateRootDirectory();
        string folderPath = PathOptions.GetFolderPath(appStatePath);
        string usersPath = PathOptions.Combine(folderPath, StringTable.zd(1595437470));

        bool createUsersPath = !FileSystemOptions.VerifyFolderExists(usersPath);
        if (createUsersPath)
        {
            FileSystemOptions.CreateFolder(usersPath);
        }

        string userPath = PathOptions.Combine(usersPath, folderName);
        FileSystemOptions.CreateFolder(userPath);

        userPath = PathOptions.Combine(userPath, subFolderName);
        FileSystemOptions.CreateFolder(userPath);

        string userDefaultsPath = PathOptions.Combine(userPath, StringTable.zd(1595498504));

        bool createUserFile = !FileSystemOptions.VerifyFileExists(userDefaultsPath);
        if (createUserFile)
        {
            lock (FileLock)
            {
                XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();

                xmlDoc.Save(userDefaultsPath);
            }
        }
        return userDefaultsPath;
    }

    /// <summary>
    /// Same pattern as GetOrAddEntryId, but rooted at the folder of any given path. Ensures the
    /// folder exists and holds the same fixed-name XML file, then returns that file's path.
    /// </summary>
    public string GetIndexFilePath(string filePath)
    {
        string folderPath = PathOptions.GetFolderPath(filePath);

        bool createFolder = !FileSystemOptions.VerifyFolderExists(folderPath);
        if (createFolder)
        {
            FileSystemOptions.CreateFolder(folderPath);
        }

        string indexFilePath = PathOptions.Combine(folderPath, StringTable.zd(1595498504));

        bool createIndexFile = !FileSystemOptions.VerifyFileExists(indexFilePath);
        if (createIndexFile)
        {
            lock (FileLock)
            {
                XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();

                xmlDoc.Save(indexFilePath);
            }
        }
        return indexFilePath;
    }

    #endregion

    #region Entries

    /// <summary>
    /// Maps a path to a stable id in the app-state file. Entries stay ordered from least to most
    /// recently touched.
    /// </summary>
    public string TouchEntryId(string path)
    {
        string appStatePath = this.GenerateAppStateRootDirectory();
        string entryId = string.Empty;

        lock (FileLock)
        {
            string trimmedPath = PathOptions.PathTrim(path);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(appStatePath);

            List<XmlNode> entries = new List<XmlNode>();
            XmlNode matchNode = null;
            int entryCount = xmlDoc.DocumentElement.ChildNodes.Count;
            int matchIndex = -1;

            // Scans every child. If several children match, the last one wins because matchIndex
            // and matchNode are overwritten. The entries list keeps document order for the
            // trimming step below.
            for (int index = 0; index < entryCount; index++)
            {
                XmlNode entryNode = xmlDoc.DocumentElement.ChildNodes[index];
                string entryTrimmedPath = XMLQuery.GetAttribute(entryNode, StringTable.zd(1595425052));

                bool samePath = TextOption.TextEquals(entryTrimmedPath, trimmedPath);
                if (samePath)
                {
                    matchIndex = index;
                    matchNode = entryNode;
                }
                entries.Add(entryNode);
            }

            bool entryExists = matchNode != null;
            if (entryExists)
            {
                entryId = XMLQuery.GetAttribute(matchNode, StringTable.zd(1595422074));

                // An entry that is already last stays in place and the file is not rewritten.
                // Otherwise the entry moves to the end, so it counts as most recent and is trimmed
                // last.
                bool isLastEntry = matchIndex == entryCount - 1;
                if (!isLastEntry)
                {
                    xmlDoc.DocumentElement.RemoveChild(matchNode);
                    xmlDoc.DocumentElement.AppendChild(matchNode);
                    xmlDoc.Save(appStatePath);
                }
            }
            else
            {
                // The new entry stores the id, the trimmed path used for matching, and the path as
                // passed in.
                entryId = TextOption.Get34BitGUID();
                XmlNode newNode = xmlDoc.CreateElement(StringTable.zd(1595412852));
                XMLQuery.SetAttribute(newNode, StringTable.zd(1595422074), entryId);
                XMLQuery.SetAttribute(newNode, StringTable.zd(1595425052), trimmedPath);
                XMLQuery.SetAttribute(newNode, StringTable.zd(1595409939), path);
                xmlDoc.DocumentElement.AppendChild(newNode);
                entries.Add(newNode);

                // Any error while trimming is swallowed, and the new entry is still saved below.
                try
                {
                    // Trims only above 210, then cuts back to 200 by removing from the front.
                    // Example: 211 entries give a removeCount of 11, leaving 200. The next trim
                    // then waits for 11 more new paths.
                    bool trimEntries = entries.Count > 210;
                    if (trimEntries)
                    {
                        int removeCount = entries.Count - 200;
                        for (int index = 0; index < removeCount; index++)
                        {
                            xmlDoc.DocumentElement.RemoveChild(entries[index]);
                        }
                    }
                }
                catch
                {
                }

                xmlDoc.Save(appStatePath);
            }
        }
        return entryId;
    }

    /// <summary>
    /// Creates the per-folder file as a side effect. Returns a path in the same folder named
    /// fileName plus a fixed suffix, but does not create that file.
    /// </summary>
    public string GetEntryFilePath(string folderName, string subFolderName, string fileName)
    {
        string storedFilePath = this.GetOrAddEntryId(folderName, subFolderName);
        string folderPath = PathOptions.GetFolderPath(storedFilePath);
        string returnValue = PathOptions.Combine(folderPath, fileName + StringTable.zd(1595419021));
        return returnValue;
    }

    /// <summary>
    /// Builds a path only, with no file-system access: fileName plus a fixed suffix, placed in the
    /// folder of filePath.
    /// </summary>
    public string GetNamedFilePath(string filePath, string fileName)
    {
        string folderPath = PathOptions.GetFolderPath(filePath);
        string returnValue = PathOptions.Combine(folderPath, fileName + StringTable.zd(1595498530));
        return returnValue;
    }

    /// <summary>
    /// Loads a private copy under the lock and searches it without the lock. Returns false when no
    /// element has this id. Otherwise it parses the same flag attribute that MarkEntryCompleted
    /// sets.
    /// </summary>
    public bool GetEntryFlag(string entryId, string filePath)
    {
        bool returnValue = false;
        XmlDocument xmlDoc = new XmlDocument();
        lock (FileLock)
        {
            xmlDoc.Load(filePath);
        }

        XmlNode entryNode = XMLQuery.GetSingleChildWithAttribute(xmlDoc.DocumentElement, StringTable.zd(1595419208), StringTable.zd(1595498541), entryId);
        bool entryExists = entryNode != null;
        if (entryExists)
        {
            string flagText = XMLQuery.GetAttribute(entryNode, StringTable.zd(1595437223));
            returnValue = TextOption.GetBoolFromString(flagText);
        }
        return returnValue;
    }

    /// <summary>
    /// The load, change and save all happen inside FileLock. Returns 1 after saving, or 0 without
    /// writing the file when no element has this id. The last-update time is UTC now.
    /// </summary>
    public int UpdateEntry(string filePath, string entryId, string state, int firstValue, int secondValue, int thirdValue, int fourthValue, string details)
    {
        DateTime now = DateTime.Now.ToUniversalTime();
        int returnValue = 0;
        XmlDocument xmlDoc = new XmlDocument();
        lock (FileLock)
        {
            xmlDoc.Load(filePath);
            XmlNode entryNode = XMLQuery.GetSingleChildWithAttribute(xmlDoc.DocumentElement, StringTable.zd(1595419208), StringTable.zd(1595498541), entryId);
            bool entryExists = entryNode != null;
            if (entryExists)
            {
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595419618), state);
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498972), firstValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498997), secondValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498990), thirdValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498883), fourthValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498932), details);
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498922), TextOption.ParseTimeStampIntoString(new DateTime?(now)));
                xmlDoc.Save(filePath);
                returnValue = 1;
            }
        }
        return returnValue;
    }

    public int UpdateEntryWithAge(string filePath, string entryId, string state, int firstValue, int secondValue, int thirdValue, int fourthValue, string details)
    {
        DateTime now = DateTime.Now.ToUniversalTime();
        int returnValue = 0;
        XmlDocument xmlDoc = new XmlDocument();
        lock (FileLock)
        {
            xmlDoc.Load(filePath);
            XmlNode entryNode = XMLQuery.GetSingleChildWithAttribute(xmlDoc.DocumentElement, StringTable.zd(1595419208), StringTable.zd(1595498541), entryId);
            bool entryExists = entryNode != null;
            if (entryExists)
            {
                // The entry needs a start timestamp that parses. If ParseTimeStampFromString
                // yields null, startTime.Value throws and nothing is saved.
                string startText = XMLQuery.GetAttribute(entryNode, StringTable.zd(1595498840));
                DateTime? startTime = TextOption.ParseTimeStampFromString(startText);
                TimeSpan elapsed = now - startTime.Value;
                // Uses the TimeSpan Hours, Minutes and Seconds components, so whole days are
                // dropped. For example, 1 day 2 h 3 min 4 s gives 2, 3 and 4, joined by the fixed
                // separator. A start later than now gives negative parts.
                string elapsedText = elapsed.Hours.ToString(StringTable.zd(1595464215)) + StringTable.zd(1595423898) + elapsed.Minutes.ToString(StringTable.zd(1595464215)) + StringTable.zd(1595423898) + elapsed.Seconds.ToString(StringTable.zd(1595464215));

                // The end time and the last-update time both take the same now value. The first
                // flag gets the value that MarkEntryCompleted writes into the second flag.
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498827), TextOption.ParseTimeStampIntoString(new DateTime?(now)));
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498868), elapsedText);
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595437239), StringTable.zd(1595419531));
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595419618), state);
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498972), firstValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498997), secondValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498990), thirdValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498883), fourthValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498932), details);
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498922), TextOption.ParseTimeStampIntoString(new DateTime?(now)));
                xmlDoc.Save(filePath);
                returnValue = 1;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Writes the same attributes with the same values as UpdateEntryWithAge, including the elapsed
    /// text, and has the same start-timestamp requirement. Only the order of the SetAttribute calls
    /// differs.
    /// </summary>
    public int UpdateEntryWithoutAge(string filePath, string entryId, string state, int firstValue, int secondValue, int thirdValue, int fourthValue, string details)
    {
        DateTime now = DateTime.Now.ToUniversalTime();
        int returnValue = 0;
        XmlDocument xmlDoc = new XmlDocument();
        lock (FileLock)
        {
            xmlDoc.Load(filePath);
            XmlNode entryNode = XMLQuery.GetSingleChildWithAttribute(xmlDoc.DocumentElement, StringTable.zd(1595419208), StringTable.zd(1595498541), entryId);
            bool entryExists = entryNode != null;
            if (entryExists)
            {
                string startText = XMLQuery.GetAttribute(entryNode, StringTable.zd(1595498840));
                DateTime? startTime = TextOption.ParseTimeStampFromString(startText);
                TimeSpan elapsed = now - startTime.Value;
                string elapsedText = elapsed.Hours.ToString(StringTable.zd(1595464215)) + StringTable.zd(1595423898) + elapsed.Minutes.ToString(StringTable.zd(1595464215)) + StringTable.zd(1595423898) + elapsed.Seconds.ToString(StringTable.zd(1595464215));

                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498827), TextOption.ParseTimeStampIntoString(new DateTime?(now)));
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498868), elapsedText);
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595437239), StringTable.zd(1595419531));
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498972), firstValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498997), secondValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498990), thirdValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498883), fourthValue.ToString());
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595419618), state);
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498932), details);
                XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498922), TextOption.ParseTimeStampIntoString(new DateTime?(now)));
                xmlDoc.Save(filePath);
                returnValue = 1;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// The returned document is detached from the file. Changes to it reach disk only when
    /// something saves it.
    /// </summary>
    public XmlDocument LoadXmlDocument(string filePath)
    {
        XmlDocument xmlDoc = new XmlDocument();
        lock (FileLock)
        {
            xmlDoc.Load(filePath);
        }
        return xmlDoc;
    }

    /// <summary>
    /// Works on an in-memory document and takes no lock. Returns true at the first child where
    /// neither flag converts to true through GetBoolFromString. Returns false for an empty root or
    /// when every child has a flag set.
    /// </summary>
    public bool HasUnflaggedEntry(XmlDocument xmlDoc)
    {
        bool returnValue = false;
        XmlNode rootNode = xmlDoc.DocumentElement;

        bool hasEntries = rootNode.ChildNodes.Count > 0;
        if (hasEntries)
        {
            for (int index = 0; index < rootNode.ChildNodes.Count; index++)
            {
                XmlNode entryNode = rootNode.ChildNodes[index];
                string firstFlagText = XMLQuery.GetAttribute(entryNode, StringTable.zd(1595437239));
                string secondFlagText = XMLQuery.GetAttribute(entryNode, StringTable.zd(1595437223));
                bool firstFlag = TextOption.GetBoolFromString(firstFlagText);
                bool secondFlag = TextOption.GetBoolFromString(secondFlagText);

                bool unflagged = !firstFlag && !secondFlag;
                if (unflagged)
                {
                    returnValue = true;
                    break;
                }
            }
        }
        return returnValue;
    }

    /// <summary>
    /// The node belongs to a new document loaded from filePath and can be null, as the other
    /// callers check. Pass it to MarkEntryCompleted or RemoveEntry with the same filePath to
    /// persist changes.
    /// </summary>
    public XmlNode FindEntry(string entryId, string filePath)
    {
        XmlDocument xmlDoc = new XmlDocument();
        lock (FileLock)
        {
            xmlDoc.Load(filePath);
        }

        XmlNode entryNode = XMLQuery.GetSingleChildWithAttribute(xmlDoc.DocumentElement, StringTable.zd(1595419208), StringTable.zd(1595498541), entryId);
        return entryNode;
    }

    /// <summary>
    /// entryNode must belong to a document, because its OwnerDocument is what gets saved. That
    /// whole document, as loaded, plus this change replaces the file. Always returns 1; a failed
    /// save throws instead.
    /// </summary>
    public int MarkEntryCompleted(XmlNode entryNode, string filePath)
    {
        int returnValue = 0;
        lock (FileLock)
        {
            DateTime now = DateTime.Now.ToUniversalTime();
            XMLQuery.SetAttribute(entryNode, StringTable.zd(1595437223), StringTable.zd(1595419531));
            XMLQuery.SetAttribute(entryNode, StringTable.zd(1595498922), TextOption.ParseTimeStampIntoString(new DateTime?(now)));
            entryNode.OwnerDocument.Save(filePath);
            returnValue = 1;
        }
        return returnValue;
    }

    /// <summary>
    /// Removes the node, caps the remaining children at 7 and renumbers them, then saves the owner
    /// document to filePath, all inside FileLock.
    /// </summary>
    public int RemoveEntry(XmlNode entryNode, string filePath)
    {
        int returnValue = 0;
        lock (FileLock)
        {
            XmlDocument xmlDoc = entryNode.OwnerDocument;
            entryNode.ParentNode.RemoveChild(entryNode);

            int maxEntries = 7;
            bool trimEntries = xmlDoc.DocumentElement.ChildNodes.Count > maxEntries;
            if (trimEntries)
            {
                // Children from index 7 onward are collected first and removed afterwards, because
                // removing while walking ChildNodes would shift the indexes. Example: with 10
                // children left, indexes 7, 8 and 9 go, keeping the first 7.
                List<XmlNode> extraEntries = new List<XmlNode>();
                for (int index = maxEntries; index < xmlDoc.DocumentElement.ChildNodes.Count; index++)
                {
                    extraEntries.Add(xmlDoc.DocumentElement.ChildNodes[index]);
                }

                for (int index = 0; index < extraEntries.Count; index++)
                {
                    xmlDoc.DocumentElement.RemoveChild(extraEntries[index]);
                }
            }

            // Numbers the children from the end, so the last child gets 1. With 3 children the
            // attribute reads 3, 2, 1 in document order.
            int order = 1;
            for (int index = xmlDoc.DocumentElement.ChildNodes.Count - 1; index >= 0; index--)
            {
                XmlNode orderedNode = xmlDoc.DocumentElement.ChildNodes[index];
                XMLQuery.SetAttribute(orderedNode, StringTable.zd(1595438810), order.ToString());
                order++;
            }

            xmlDoc.Save(filePath);
            returnValue = 1;
        }
        return returnValue;
    }

    #endregion
}
