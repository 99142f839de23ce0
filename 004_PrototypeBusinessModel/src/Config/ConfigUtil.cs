/*
 * Resolves the install, per-user config, data and temp folders, and builds every configuration,
 * template and stylesheet path from them. All state is static and process-wide, so
 * SetInstallationExecutablePath must run first. Until then the folder properties and the private
 * EU config root are null, and every getter depends on them. During setup it also turns an
 * embedded XML resource into an AuditLogger configuration and caches the instance ID. Later calls
 * check that the installation is complete and writable, build and parse service URLs, and load
 * config files, decrypting any path that IsFileEncrypted accepts.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Reflection;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Logger;
using System.Configuration;

namespace Prototype.Business.Model.Config
{
    public class ConfigUtil
    {
        /// <summary>
        /// Its signature matches the one call in ValidateClientSideFilesAndPermissions, which
        /// passes two file paths, not folders.
        /// </summary>
        public delegate void removeOldTempFilesEvent(string path, string pathDoc);

        /// <summary>
        /// Must be assigned before ValidateClientSideFilesAndPermissions runs, because that method
        /// invokes it with no null check, and invoking a null delegate throws
        /// NullReferenceException.
        /// </summary>
        public static removeOldTempFilesEvent removeMethod;

        /// <summary>
        /// Stays empty until ReadInstanceID succeeds; GetServerInstanceID treats an empty value as
        /// "not read yet" and tries again.
        /// </summary>
        private static string instanceID = string.Empty;
        /// <summary>
        /// Holds the edition passed to SetInstallationExecutablePath so that GetServerInstanceID
        /// can re-read the ID the same way later.
        /// </summary>
        public static bool bIsServer = true;

        /// <summary>
        /// These folder properties are plain static fields with public setters, so callers may
        /// override them after setup; the paths the getters build follow the current values.
        /// </summary>
        private static string _InstallationFolder;
        public static string InstallationFolder
        {
            get { return _InstallationFolder; }
            set { _InstallationFolder = value; }
        }
        private static string _BaseConfigFolder;
        public static string BaseConfigFolder
        {
            get { return _BaseConfigFolder; }
            set { _BaseConfigFolder = value; }
        }
        private static string _BaseDocConfigFolder;
        public static string BaseDocConfigFolder
        {
            get { return _BaseDocConfigFolder; }
            set { _BaseDocConfigFolder = value; }
        }
        private static string _DataFolder;
        public static string DataFolder
        {
            get { return _DataFolder; }
            set { _DataFolder = value; }
        }
        private static string _TempFolder;
        public static string TempFolder
        {
            get { return _TempFolder; }
            set { _TempFolder = value; }
        }
        private static string _InvokerExeLocation;
        public static string InvokerExeLocation
        {
            get { return _InvokerExeLocation; }
            set { _InvokerExeLocation = value; }
        }

        /// <summary>
        /// The order matters: the folder fields must be set before the resource step and
        /// ReadInstanceID, which read DataFolder.
        /// </summary>
        public static void SetInstallationExecutablePath(string path, bool bServer)
        {
            bIsServer = bServer;

            InstallationFolder = PathOptions.GetFolderPath(path);
            // Per-user root is LocalApplicationData plus GlobalConstants.appShortFolder; Config
            // and Temp both live under it, so appShortFolder must be final before this call.
            string BaseEUConfigFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            BaseEUConfigFolder = PathOptions.Combine(BaseEUConfigFolder, GlobalConstants.appShortFolder);
            BaseConfigFolder = PathOptions.Combine(BaseEUConfigFolder, "Config");
            // Unlike the others, this folder sits directly under LocalApplicationData, not under
            // the appShortFolder subfolder.
            BaseDocConfigFolder = PathOptions.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Doc");
            // Root for every config getter and for the WORK folder check; it is assigned only
            // here.
            _strConfigFolderEU = PathOptions.Combine(BaseConfigFolder, "EU");
            DataFolder = PathOptions.Combine(InstallationFolder, "Data");

            // Runs before TempFolder is assigned; the method writes its scratch file through
            // FileSystemOptions.GetTempFileFullPath instead.
            removeOldTempFilesMethod(BaseEUConfigFolder);
            InvokerExeLocation = InstallationFolder;
            TempFolder = PathOptions.Combine(BaseEUConfigFolder, "Temp");
            // A failed read is swallowed and leaves instanceID empty; GetServerInstanceID then
            // retries, and there the exception is not caught.
            try { ReadInstanceID(bServer); }
            catch { }
        }

        /// <summary>
        /// Builds the audit logger configuration from the embedded RemoveFiles.xml resource: each
        /// listed file path is made absolute under path, and the edition entries are dropped unless
        /// the edition setting names them.
        /// </summary>
        private static void removeOldTempFilesMethod(string path)
        {
            // A missing setting becomes an empty string, so all three flags are false and all
            // three edition nodes are removed.
            string strEdProduct = ConfigurationManager.AppSettings.Get("EUStandardEdition");
            strEdProduct = strEdProduct ?? string.Empty;
            strEdProduct = strEdProduct.ToLower();
            bool bIsDesktop = strEdProduct.Contains("suite");
            // These locals shadow the static bIsServer; the static field keeps the value set by
            // SetInstallationExecutablePath.
            bool bIsServer = strEdProduct.Contains("server");
            bool bIsAction = strEdProduct.Contains("action");

            
            // The resource is written to disk because AuditLogger.Configure below takes a file
            // path, not a document.
            System.IO.Stream p = Assembly.GetExecutingAssembly().GetManifestResourceStream("Prototype.Business.Model.Data.RemoveFiles.xml");            
            String st = FileSystemOptions.GetTempFileFullPath("Remove.xml");
            // Create overwrites a Remove.xml that already exists, for example after an earlier run
            // that failed before the delete below.
            System.IO.FileStream fileStream = new System.IO.FileStream(st, System.IO.FileMode.Create);
            // Copies exactly p.Length bytes, one byte at a time.
            for (int i = 0; i < p.Length; i++)
            {
                fileStream.WriteByte((byte)p.ReadByte());
            }

            fileStream.Close();
            
            XmlDocument removeDoc = new XmlDocument();
            removeDoc.Load(st);
            //path Doc
           XmlNode rmvPathSuitEdition = XMLQuery.GetSingleChildWithAttribute(removeDoc.DocumentElement.LastChild, "ProcessChildNode", "Path", "$SUITEPATH$");
            XmlNode rmvPathServerEdition = XMLQuery.GetSingleChildWithAttribute(removeDoc.DocumentElement.LastChild, "ProcessChildNode", "Path", "$SERVERPATH$");
            XmlNode rmvPathActionEdition = XMLQuery.GetSingleChildWithAttribute(removeDoc.DocumentElement.LastChild, "ProcessChildNode", "Path", "$ACTIONPATH$");
            // Each value attribute is joined to path and all backslashes become forward slashes;
            // for example a value Logs\app.log becomes path/Logs/app.log, with the separators
            // inside path changed too.
            XmlNodeList relPaths = removeDoc.SelectNodes("/ProgramFiles/FilesReplace/File/Path");
             for(int i=0;i<relPaths.Count;i++)
             {
                 XmlNode node = relPaths[i];
                 string abpath = XMLQuery.GetAttribute(node, "value");
                 string newPath = PathOptions.Combine(path,abpath);
                 newPath = newPath.Replace('\\', '/');
                 XMLQuery.SetAttribute(node, "value", newPath);
             }
            // Only nodes for editions not named in the setting are removed; for example "Suite
            // Server" keeps the suite and server nodes and removes the action node.
            if (!bIsDesktop || !bIsServer || !bIsAction)
            {
                
                //Remove Doc files based on client type
                 if (!bIsDesktop)
                 {
                        rmvPathSuitEdition.ParentNode.RemoveChild(rmvPathSuitEdition);
                 }
                 if(!bIsServer)
                 {
                         rmvPathServerEdition.ParentNode.RemoveChild(rmvPathServerEdition);
                 }
                 if(!bIsAction)
                 {
                         rmvPathActionEdition.ParentNode.RemoveChild(rmvPathActionEdition);
                 }
            
            }
             // Save must come before Configure so that the logger reads the edited paths; the file
             // is deleted only after Configure returns.
             removeDoc.Save(st);
             AuditLogger.Configure(st);
             FileSystemOptions.DeleteFile(st);
        }

        /// <summary>
        /// Runs three checks in order: the installation files, then the EU config files, then a
        /// write-and-delete test in TempFolder. The first failure throws an Exception whose message
        /// names the missing path. Server callers also get reinstall advice.
        /// </summary>
        public static void ValidateClientSideFilesAndPermissions(bool bServer)
        {
            List<string> files = new List<string>();
            files.Clear();
            if (bServer)
            {
                files.Add("ValidatorConfig.enc");
                files.Add("ValidateNowDone.gif");
                files.Add("wtLogo.gif");
                files.Add("SplashScreen.bmp");
                files.Add("ichlogo.gif");                
                files.Add("ShutdownTool.exe");
                files.Add("ServerHelp.chm");
            }
            else
            {
                files.Add("Validator.exe");
                files.Add("VConfig.xml");
                files.Add("Guide.png");
                files.Add("LoadingInformation.png");
                files.Add("Logo.png");
                files.Add("wtLogo.gif");
            }
            // Stops at the first missing file; later names are not checked.
            for (int i = 0; i < files.Count; i++)
            {
                string file = files[i];
                string checkFilePath = PathOptions.Combine(InstallationFolder, file);
                if (!FileSystemOptions.VerifyFileExists(checkFilePath))
                {
                    string strMsg = "Validator cannot continue.  A file is missing from the Validator Installation Folder: \r\n\r\n";
                    if (bServer)
                    {
                        strMsg += "If this is your first time running the VSS Server, possibly the VSS Server wasn’t installed correctly. uninstall VSS Server application via “Add or Remove programs” in control panel and re-run VSS Server Installer.\r\n\r\n";
                    }
                    strMsg += "Please re-install the Validator.  The file looking for was: \r\n\r\n" + checkFilePath;
                    throw new Exception(strMsg);
                }
            }
           
            // removeMethod receives ichlogo.gif on a server or Logo.png otherwise, plus
            // ServerHelp.chm in both cases, even though ServerHelp.chm was checked above only for
            // a server.
            string validatorAndRunnerFolder = PathOptions.Combine(InstallationFolder, "Logo.png");
            string serverDocFolder = PathOptions.Combine(InstallationFolder, "ServerHelp.chm");
            if (bServer)
            {   
                validatorAndRunnerFolder = PathOptions.Combine(InstallationFolder, "ichlogo.gif");
                serverDocFolder = PathOptions.Combine(InstallationFolder, "ServerHelp.chm");
                
            }
            removeMethod(validatorAndRunnerFolder, serverDocFolder);
            files.Clear();
            files.Add("Checksums.xml");
            files.Add("FileTag.xml");
            files.Add("CN-Labels_ich-ctd.xml");
            files.Add("CN-Labels_regional.xml");
            files.Add("SectionName.xml");
            files.Add("EU-countryLanguageLookUpList.xml");
            files.Add("StructureRules-generic.xml");
            files.Add("StructureRules-regional-DTD.xml");
            // These names resolve under _strConfigFolderEU, so they depend on
            // SetInstallationExecutablePath having run.
            for (int i = 0; i < files.Count; i++)
            {
                string file = files[i];
                string checkFilePath = PathOptions.Combine(_strConfigFolderEU, file);
                if (!FileSystemOptions.VerifyFileExists(checkFilePath))
                {
                    string strMsg = "Validator cannot continue.  A file is missing from the Validator WORK Folder: \r\n\r\n";
                    if (bServer)
                    {
                        strMsg += "If this is your first time running the VSS Server, possibly the VSS Server wasn’t installed correctly. uninstall VSS Server application via “Add or Remove programs” in control panel and re-run VSS Server Installer.\r\n\r\n";
                    }
                    strMsg += "Please re-install the Validator.  The file looking for was: \r\n\r\n" + checkFilePath;
                    throw new Exception(strMsg);
                }
            }
           
            //DataFolder checks
            files.Clear();
            for (int i = 0; i < files.Count; i++)
            {
                string file = files[i];
                string checkFilePath = PathOptions.Combine(DataFolder, file);
                if (!FileSystemOptions.VerifyFileExists(checkFilePath))
                {
                    string strMsg = "Validator cannot continue.  A file is missing from the Validator WORK Folder: \r\n\r\n";
                    if (bServer)
                    {
                        strMsg += "If this is your first time running the VSS Server, possibly the VSS Server wasn’t installed correctly. uninstall VSS Server application via “Add or Remove programs” in control panel and re-run VSS Server Installer.\r\n\r\n";
                    }
                    strMsg += "Please re-install the Validator.  The file looking for was: \r\n\r\n" + checkFilePath;
                    throw new Exception(strMsg);
                }
            }

            // Reached only when every listed file exists.
            bool bFullTrustOK = VerifyFullTrust();
            if (!bFullTrustOK)
            {
                string strMsg = "Validator cannot continue.  Fully Trusted Local Intranet components cannot be loaded.  The files may have been installed on a network share that cannot be used.  The files need to be installed on a directory that has fully trusted permissions for the user.  For instance %USERPROFILE%\\Program Files\\Northwind Research\\Validator or the like.";
                throw new Exception(strMsg);
            }
        }

        /// <summary>
        /// Reports whether a file can be created, found, deleted and confirmed gone in TempFolder.
        /// </summary>
        private static bool VerifyFullTrust()
        {
            bool bReturnValue = false;

            // Any exception from creating the folder, writing or deleting lands in the empty
            // catch, and the method returns false.
            try
            {
                FileSystemOptions.CreateFolder(TempFolder);
                // A generated name keeps the test from touching an existing file.
                string validationTestFilePath = PathOptions.Combine(TempFolder, TextOption.Get34BitGUID() + ".txt");
                FileSystemOptions.SaveFileContents(validationTestFilePath, "TEST");

                bool bExists = FileSystemOptions.VerifyFileExists(validationTestFilePath);
                if (bExists)
                {
                    FileSystemOptions.DeleteFile(validationTestFilePath);
                    bool bStillExists = FileSystemOptions.VerifyFileExists(validationTestFilePath);
                    if (!bStillExists)
                    {
                        bReturnValue = true;
                    }
                }
            }
            catch
            { }

            return bReturnValue;
        }

        /// <summary>
        /// These getters only combine paths under DataFolder and never check that the target
        /// exists.
        /// </summary>
        public static string GetDBCommonDatabase()
        {
            string strFilePath = PathOptions.Combine(DataFolder, "db.mdb");
            return strFilePath;
        }

        public static string GetCommonData()
        {
            string strFilePath = PathOptions.Combine(DataFolder, "CommonData");
            return strFilePath;
        }

        public static string GetCommonDOC()
        {
            string strFilePath = PathOptions.Combine(DataFolder, "CommonDoc");
            return strFilePath;
        }

        /// <summary>
        /// Applies the same Data\CommonData layout to any datastore root; for example a root of
        /// D:\Store yields the CommonData folder under D:\Store\Data.
        /// </summary>
        public static string GetDatastoreData(string datastorePath)
        {
            string strFilePath = PathOptions.Combine(datastorePath, "Data", "CommonData");
            return strFilePath;
        }

        public static string GetDatastoreDOC(string datastorePath)
        {
            string strFilePath = PathOptions.Combine(datastorePath, "Data", "CommonDoc");
            return strFilePath;
        }
        
        private static string _strConfigFolderEU;
        /// <summary>
        /// Builds LookUpList\Regional\fileName under the EU config root without checking the file.
        /// </summary>
        public static string GetRegionalUS33LookUpConfigXML(string fileName)
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "LookUpList");            
            strFilePath = PathOptions.Combine(strFilePath, "Regional");
            strFilePath = PathOptions.Combine(strFilePath, fileName);
            return strFilePath;
        }

        /// <summary>
        /// Returns the first .xsl file in MainConfig\regionCode\versionNum whose name contains
        /// "primary" or starts a match on the region prefix. Returns null when the folder is
        /// missing or no file qualifies.
        /// </summary>
        public static string GetRegionalStyleSheetXSL(string regionCode, string versionNum)
        {
            string strFilePath = null;
            // The folder uses regionCode as passed, before the us-to-ICH substitution below.
            string strFolderPath = PathOptions.Combine(_strConfigFolderEU, "MainConfig", regionCode);
            strFolderPath = PathOptions.Combine(strFolderPath, versionNum);
            string checkVersionName;
            // For example "US" or " us " makes the prefix "ich-", so a file named ICH-3.2.xsl
            // matches while the folder is still MainConfig\US\versionNum.
            if(regionCode.ToLower().Trim()=="us")
            {
                regionCode = "ICH";
            }
            checkVersionName = regionCode + "-";
            checkVersionName = checkVersionName.ToLower();
            DirectoryInfo folder = new DirectoryInfo(strFolderPath);
            if (folder.Exists)
            {
                // Files are tried in GetFiles order, and the first one matching either test wins,
                // so a region match listed before a primary file is returned instead of it.
                FileInfo[] files = folder.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    string strFileName = files[i].Name.ToLower();
                    string strFilePathTemp = files[i].FullName;

                    //continue if supported file found
                    if (!strFileName.EndsWith(".xsl"))
                    {
                        continue;
                    }
                    //use if there is a primary
                    if (strFileName.Contains("primary"))
                    {
                        strFilePath = strFilePathTemp;
                        break;
                    }
                    //check for a match
                    if (strFileName.Contains(checkVersionName))
                    {
                        strFilePath = strFilePathTemp;
                        break;
                    }
                }
            }

            return strFilePath;
        }

        public static string GetCNLabelsForRegional()
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "CN-Labels_regional.xml");
            return strFilePath;
        }

        public static string GetCNLabelsForICH()
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "CN-Labels_ich-ctd.xml");
            return strFilePath;
        }

        public static string GetValidationResultsXSL()
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "ErrorsResults", "ICHValidationResultEU.xsl");
            return strFilePath;
        }

        /// <summary>
        /// For example DTDVersion "3.2" gives MasterResources\ich-ctd-3.2-template.xml.
        /// </summary>
        public static string GetICHTemplateFilePath(string DTDVersion)
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "MasterResources", "ich-ctd-" + DTDVersion + "-template.xml");
            return strFilePath;
        }

        public static string GetICHDefaultXMLFilePath(string DTDVersion)
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "tr-xml-ich-" + DTDVersion, "tr-xml-ich.xml");
            return strFilePath;
        }

        /// <summary>
        /// Case is kept after trimming; for example " EU " and "3.0" give
        /// MasterResources\regional-EU\EU-3.0-template.xml.
        /// </summary>
        public static string GetRegionalTemplateFilePath(string RegionCode, string DTDVersion)
        {
            RegionCode = RegionCode.Trim();
            DTDVersion = DTDVersion.Trim();
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "MasterResources", "regional-" + RegionCode, RegionCode + "-" + DTDVersion + "-template.xml");
            return strFilePath;
        }

        public static string GetHelpFilePath()
        {
            string strFilePath = PathOptions.Combine(InstallationFolder, "ValidatorHelp.chm");
            return strFilePath;
        }

        public static string GetSTFTemplateBaseFolder(string DTDVersion)
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "STFTemplates");
            strFilePath = PathOptions.Combine(strFilePath, "DTD", DTDVersion);
            return strFilePath;
        }

        /// <summary>
        /// Lowercases the region in the result; for example "EU" and "3.0" give
        /// MasterResources\regional-eu-3.0\US-eu-m2-updateNumber-dtd-3.0.xml.
        /// </summary>
        public static string GetRegionalDefaultFilePath(string RegionCode, string DTDVersion)
        {
            RegionCode = RegionCode.Trim();
            DTDVersion = DTDVersion.Trim();
            string strfileName = "m2-" + RegionCode.ToLower().Trim() + "-updateNumber-dtd-" + DTDVersion + ".xml";
            string strUsregionCode = "US-" + RegionCode.ToLower() + "-m2-updateNumber-dtd-" + DTDVersion + ".xml";
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "MasterResources", "regional-" + RegionCode.ToLower()+"-"+ DTDVersion, strUsregionCode);
            return strFilePath;
        }

        /// <summary>
        /// Validity check only; the parsed parts are discarded.
        /// </summary>
        public static bool ValidateUrlComponents(string url)
        {
            bool bisValid = false;
            string machineName = string.Empty;
            string serviceName = string.Empty;
            bool isHttps = false;
            bisValid = ValidateUrlComponents(url, out machineName, out serviceName, out isHttps);
            return bisValid;
        }

        /// <summary>
        /// Accepts only an http or https URL that ends with the service suffix and has exactly
        /// machine/service between them. On any failure the out values stay empty and false.
        /// </summary>
        public static bool ValidateUrlComponents(string url, out string machineName, out string serviceName, out bool isHttps)
        {
            bool bisValid = false;
            machineName = string.Empty;
            serviceName = string.Empty;
            isHttps = false;
            bool bWasHttps = false;
            // Any exception leaves the out values at their defaults and returns false.
            try
            {
                // The suffix includes literal double-quote characters; comparisons use the
                // lowercased URL, so letter case does not matter.
                string strServiceSuffix = "\"/Service_1.svc\"".ToLower();
                const string strPrefixHttp = "http://";
                const string strPrefixHttps = "https://";

                url = url ?? string.Empty;
                url = url.Trim();
                url = url.Replace('\\', '/');
                // Slashes and spaces are trimmed from both ends, so a trailing "/" after the
                // suffix is tolerated.
                url = url.Trim("/".ToCharArray()).Trim();
                if (url.Length > 0)
                {
                    if (url.ToLower().StartsWith(strPrefixHttp) || url.ToLower().StartsWith(strPrefixHttps))
                    {
                        if (url.ToLower().EndsWith(strServiceSuffix))
                        {
                            // Provide the Fully Qualified URL, Including 'http://', ':port', or '/service'

                            if (url.ToLower().StartsWith(strPrefixHttp))
                            {
                                url = url.Substring(strPrefixHttp.Length);//strip off "http://"
                            }
                            else
                            {
                                bWasHttps = true;
                                url = url.Substring(strPrefixHttps.Length);//strip off "https://"
                            }
                            url = url.Substring(0, url.Length - strServiceSuffix.Length);//strip off service suffix    

                            if (url.Length > 0)
                            {
                                List<string> list = TextOption.ParseStringComponentsFromDelimeter(url, "/", false);
                                // More segments, such as host/a/b, fail this count and the URL is
                                // rejected.
                                if (list.Count == 2)
                                {
                                    machineName = list[0];
                                    serviceName = list[1];
                                    isHttps = bWasHttps;
                                    bisValid = true;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return bisValid;
        }

        public static string GetServerServiceURL(string machineName, string serviceName, bool isHttps)
        {
            string url = string.Empty;
            if (isHttps)
            {
                url = @"https://";
            }
            else
            {
                url = @"http://";
            }
            url = url + machineName.Trim() + @"/" + serviceName.Trim() + "\"/Service_1.svc\"";
            return url;
        }

        /// <summary>
        /// Returns false only for a structurerules path without a catalog folder, or for a regional
        /// masterresources file ending in -template.xml; every other path counts as encrypted.
        /// </summary>
        public static bool IsFileEncrypted(string filePath)
        {
            bool res = false;
            // Lowercasing and using backslashes makes the checks ignore case and the separator
            // style.
            filePath = filePath.ToLower().Replace('/', '\\');
            if (filePath.EndsWith(".enc"))
            {
                res = true;
            }
            else if (filePath.EndsWith(".xsl"))
            {
                res = true;
            }
            else if (filePath.Contains(@"\structurerules\"))
            {
                if (filePath.Contains(@"\catalog\"))
                {
                    res = true;
                }
            }
            else if (filePath.Contains(@"\masterresources\regional-"))
            {
                if (!filePath.EndsWith(@"-template.xml"))
                {
                    res = true;
                }
            }
            else
            {
                // Any other path lands here, including plain names such as FileTag.xml, so those
                // are decrypted before parsing.
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Every XML getter below goes through GetXmlDocument, so IsFileEncrypted decides for each
        /// path whether it is decrypted first.
        /// </summary>
        public static XmlDocument GetFileTagXML()
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "FileTag.xml");
            XmlDocument doc = GetXmlDocument(strFilePath);
            return doc;
        }

        public static XmlDocument GetEUCountryLangXML()
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "EU-countryLanguageLookUpList.xml");
            XmlDocument doc = GetXmlDocument(strFilePath);
            return doc;
        }

        public static XmlDocument GetRegionalMixedDTDXML()
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "StructureRules-regional-DTD.xml");
            XmlDocument doc = GetXmlDocument(strFilePath);
            return doc;
        }

        public static XmlDocument GetSectionNameXML()
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "SectionName.xml");
            XmlDocument doc = GetXmlDocument(strFilePath);
            return doc;
        }

        public static XmlDocument GetChecksumListXML()
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "ErrorsResults", "Checksums.xml");
            XmlDocument doc = GetXmlDocument(strFilePath);
            return doc;
        }

        public static XmlDocument GetAppSubTypeLookupXML()
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "LookUpList", "AppSubmissionType.xml");
            XmlDocument doc = GetXmlDocument(strFilePath);
            return doc;
        }

        /// <summary>
        /// Returns null instead of throwing when the region's template file is absent.
        /// </summary>
        public static XmlDocument GetValidationCriteriaTemplateXML(string RegionCode)
        {
            string strFilePath = PathOptions.Combine(_strConfigFolderEU, "ErrorsResults", RegionCode.Trim() + "-template.xml");
            if (FileSystemOptions.VerifyFileExists(strFilePath))
            {
                XmlDocument doc = GetXmlDocument(strFilePath);
                return doc;
            }
            return null;
        }

        /// <summary>
        /// An encrypted file is decrypted to a uniquely named file in the system temp folder. Its
        /// text is read, the file is deleted, and the string is parsed; any other file is loaded
        /// directly.
        /// </summary>
        public static XmlDocument GetXmlDocument(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            bool bIsEncryptedFile = IsFileEncrypted(filePath);
            if (bIsEncryptedFile)
            {
                FileArchiver FileEnt = new FileArchiver();
                string strTempPath = PathOptions.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
                FileEnt.decrypt(filePath, strTempPath);
                string contents = FileSystemOptions.GetFileContents(strTempPath);
                FileSystemOptions.DeleteFile(strTempPath);
                doc.LoadXml(contents);
            }
            else
            {
                doc.Load(filePath);
            }
            return doc;
        }

        /// <summary>
        /// Uses the same decrypt, read and delete sequence as GetXmlDocument but returns the raw
        /// text.
        /// </summary>
        public static string GetConfigContents(string filePath)
        {
            bool bIsEncryptedFile = IsFileEncrypted(filePath);
            string contents;
            if (bIsEncryptedFile)
            {
                FileArchiver FileEnt = new FileArchiver();
                string strTempPath = PathOptions.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
                FileEnt.decrypt(filePath, strTempPath);
                contents = FileSystemOptions.GetFileContents(strTempPath);
                FileSystemOptions.DeleteFile(strTempPath);
            }
            else
            {
                contents = FileSystemOptions.GetFileContents(filePath);
            }
            return contents;
        }

        /// <summary>
        /// Both this method and the server version read DataFolder\DependencyFiles.xml and return
        /// its serialized XML.
        /// </summary>
        public static string GetDependencyFileListFromClient()
        {
            string strFilePath = PathOptions.Combine(DataFolder, "DependencyFiles.xml");
            XmlDocument doc = GetXmlDocument(strFilePath);
            string strDependencyFiles = doc.OuterXml;
            return strDependencyFiles;
        }

        public static string GetDependencyFileListFromServer()
        {
            string strFilePath = PathOptions.Combine(DataFolder, "DependencyFiles.xml");
            XmlDocument doc = GetXmlDocument(strFilePath);
            string strDependencyFiles = doc.OuterXml;
            return strDependencyFiles;
        }

        /// <summary>
        /// A server reads the InstanceID attribute of the root element in DependencyFiles.xml; any
        /// other caller gets a fixed desktop ID.
        /// </summary>
        public static void ReadInstanceID(bool bServer)
        {
            if (bServer)
            {
                string strFilePath = PathOptions.Combine(DataFolder, "DependencyFiles.xml");
                XmlDocument doc = GetXmlDocument(strFilePath);
                instanceID = XMLQuery.GetAttribute(doc.DocumentElement, "InstanceID");
            }
            else
            {
                instanceID = "DESKTOPEDITION";
            }
        }

        /// <summary>
        /// Reads lazily: an empty cache triggers ReadInstanceID with the stored edition flag, and
        /// its exceptions reach the caller.
        /// </summary>
        public static string GetServerInstanceID()
        {
            string val = instanceID;
            if (TextOption.IsEmpty(val))
            {
                ReadInstanceID(bIsServer);
                val = instanceID;
            }
            return val;
        }
        
    }
}
