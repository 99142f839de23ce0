using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;

internal sealed class TemplateXmlBuilder
{
    internal static XmlDocument CreateDocumentFromTemplate(string path, string title, string content)
    {
        string template = ConstNamingConv.cons_XML_TEMPHEADER;

        // The template's namespace placeholder is replaced with a run of relative "/" prefixes
        // derived from the path depth.
        string buffer = TemplateXmlBuilder.ReplaceNameSpace(path);

        template = template.Replace(ConstNamingConv.CONS_TAG_NAMESPACE, buffer);

        XmlDocument retVal = new XmlDocument();
        retVal.XmlResolver = null;
        retVal.LoadXml(template);

        //1. Title
        retVal.DocumentElement.FirstChild.ChildNodes[1].InnerText = title;
        //2. Content
        retVal.DocumentElement.FirstChild.ChildNodes[0].InnerText = content;

        return retVal;
    }


    /// <summary>
    /// A leaf whose info has no mime type is a new file. When a mime type is present, the leaf is
    /// an append, and LEAFREF must then also be present in the info or the lookup throws.
    /// </summary>
    internal static XmlNode CreateLeafElement(XmlDocument doc, string filePath, string displayName, Dictionary<string, string> docInfo)
    {
        XmlElement leaf = doc.CreateElement(XMLElementName.LEAF);

        leaf.SetAttribute(XMLAttribute.ID, TextOption.Get34BitGUID());
        leaf.SetAttribute(XMLAttribute.VERSIONID, string.Empty);
        leaf.SetAttribute(XMLAttribute.CHECKSUMTYPE, "md5");
        leaf.SetAttribute(XMLAttribute.FILEMODIFIED, string.Empty);
        leaf.SetAttribute(XMLAttribute.CHECKSUM, string.Empty);
        leaf.SetAttribute(XMLAttribute.APPLICATIONVERSION, "3.2");


        if (!docInfo.ContainsKey(XMLAttribute.MIMETYPE))
        {
            leaf.SetAttribute(XMLAttribute.OPERATION, "new");
            leaf.SetAttribute(XMLAttribute.APPENDEDFILE, string.Empty);
        }
        else
        {
            leaf.SetAttribute(XMLAttribute.OPERATION, "append");
            string mimetype = docInfo[XMLAttribute.MIMETYPE];
            string id = docInfo[XMLAttribute.LEAFREF];
            string append = "<mime-type>" + mimetype + "</mime-type>";
            // The href element is not closed here.
            append = append + "<href>" + id;
            leaf.SetAttribute(XMLAttribute.APPENDEDFILE, append);
        }

        XMLQuery.SetEctdLeafGenericXlinkAtrribute(leaf, XMLAttribute.HREF, filePath);
        XMLQuery.SetEctdLeafGenericXlinkAtrribute(leaf, XMLAttribute.TYPE, ConstNamingConv.BL_SIMPLE);
        XMLQuery.SetEctdLeafGenericXlinkAtrribute(leaf, XMLAttribute.ACTUATE, ConstNamingConv.BL_ON_LOAD);
        XMLQuery.SetEctdLeafGenericXlinkAtrribute(leaf, XMLAttribute.SHOW, ConstNamingConv.BL_ON_LOAD);
        XMLQuery.SetEctdLeafTitle(leaf, displayName);

        XmlNode retVal = leaf;

        return retVal;
    }
    /// <summary>
    /// Copies the template index and stylesheet files into the output's heading folder. Files that
    /// already exist at the destination are kept, so repeated runs never overwrite edits.
    /// </summary>
    internal static void CopyTemplateFolders(string filepath, string applicationPath)
    {
        string configPath = ConfigUtil.GetSTFTemplateBaseFolder(applicationPath);
        string indexFilePath = PathOptions.Combine(configPath, ConstNamingConv.BL_INDEXES);
        string stylesheetFilePath = PathOptions.Combine(configPath, ConstNamingConv.BL_STYLESHEET);

        string newIndexFilePath = PathOptions.Combine(filepath, ConstNamingConv.ICH_OPT_STANDARD_HEADING, ConstNamingConv.BL_INDEXES);
        string newStylesheetFilePath = PathOptions.Combine(filepath, ConstNamingConv.ICH_OPT_STANDARD_HEADING, ConstNamingConv.BL_STYLESHEET);

        string xmlIdxFolder = indexFilePath;
        string xmlIdxFolder1 = newIndexFilePath;
        if (FileSystemOptions.VerifyFolderExists(xmlIdxFolder))
        {
            System.IO.DirectoryInfo indexStyles = new System.IO.DirectoryInfo(xmlIdxFolder);
            System.IO.FileInfo[] eachStyle = indexStyles.GetFiles();
            if (eachStyle != null)
            {
                if (!FileSystemOptions.VerifyFolderExists(xmlIdxFolder1))
                {
                    FileSystemOptions.CreateFolder(xmlIdxFolder1);
                }
                for (int idx = 0; idx < eachStyle.Length; idx++)
                {
                    System.IO.FileInfo fsysInfo = eachStyle[idx];
                    string fileName = fsysInfo.Name;
                    string fullPath = fsysInfo.FullName;
                    string newFilePath = PathOptions.Combine(xmlIdxFolder1, fileName);

                    if (!FileSystemOptions.VerifyFileExists(newFilePath))
                    {
                        FileSystemOptions.CopyFile(fullPath, newFilePath);
                    }
                }

            }
        }

        string xmlStyleFolder = stylesheetFilePath;
        string xmlStyleFolder2 = newStylesheetFilePath;
        if (FileSystemOptions.VerifyFolderExists(xmlStyleFolder))
        {
            System.IO.DirectoryInfo styleSheets = new System.IO.DirectoryInfo(xmlStyleFolder);
            System.IO.FileInfo[] allStyleSheets = styleSheets.GetFiles();
            if (allStyleSheets != null)
            {
                if (!FileSystemOptions.VerifyFolderExists(xmlStyleFolder2))
                {
                    FileSystemOptions.CreateFolder(xmlStyleFolder2);
                }

                for (int idx = 0; idx < allStyleSheets.Length; idx++)
                {
                    System.IO.FileInfo fsysInfo = allStyleSheets[idx];
                    string fileName = fsysInfo.Name;
                    string fullPath = fsysInfo.FullName;
                    string newFilePath = PathOptions.Combine(xmlStyleFolder2, fileName);
                    if (!FileSystemOptions.VerifyFileExists(newFilePath))
                    {
                        FileSystemOptions.CopyFile(fullPath, newFilePath);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Returns one "/" for each path separator after normalising backslashes and colons and
    /// trimming edge slashes. For example, "C:\a\b" becomes "C/a/b", which gives "//".
    /// </summary>
    private static string ReplaceNameSpace(string nameSpace)
    {
        string newMaker = nameSpace.Replace('\\', '/');//replace all backslashes to forwardslashes
        newMaker = newMaker.Replace(":", ConstNamingConv.BL_FORWARD_SLASH);
        newMaker = newMaker.Replace(":", ConstNamingConv.BL_FORWARD_SLASH);
        newMaker = newMaker.Trim(new char[] { '/' });

        string baseAccum = ConstNamingConv.BL_FORWARD_SLASH;

        string ectdheading = string.Empty;

        List<string> lineTokens = TextOption.ParseStringComponentsFromDelimeter(newMaker, ConstNamingConv.BL_FORWARD_SLASH, false);
        for (int idx = 0; idx < (lineTokens.Count - 1); idx++)
        {
            ectdheading += baseAccum;
        }

        string retVal = ectdheading;

        return retVal;
    }
}
