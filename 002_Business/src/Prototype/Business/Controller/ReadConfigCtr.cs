/*
 * Serves configuration requests for the client: ProcessRequest matches the request's event name
 * against fixed keys and routes to helpers that read the common database, the datastore database
 * or the local configuration folders. Each helper writes its outcome into request.Response. The
 * repository path refreshes client-side files through ConfigUtil while archiveConfig is registered
 * as its remove handler, then runs BasicConfig validation and reports the results as one property
 * XML. archiveConfig and archiveDoc extract downloaded archives only when their MD5 differs from
 * the hash saved after the previous extraction. Unknown event names end in an exception.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data;
using Prototype.Data.SysAdmin;
using Prototype.Data.SysUser;
using Prototype.Business.Config;
using Prototype.Business.Model;
using Prototype.Business.Model.Config;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Holds no fields of its own; the only shared state it touches is the static
    /// ConfigUtil.removeMethod, and only during a repository retrieval.
    /// </summary>
    public class ReadConfigCtr : IRequestProcessor
    {
        public ReadConfigCtr()
        {

        }
        public void ProcessRequest(RequestReader request)
        {
            string resultdata = null;
            string eventid = request.eventName;

            // Each branch sets a success status itself or through its helper; exceptions from
            // helpers propagate to the caller, except update failures in the repository path,
            // which are folded into its XML reply.
            if (TextOption.TextEquals(eventid, Keys.KW_RETRIEVE_REPO.EVENT))
            {
                resultdata = processRetrieveRepository();
                request.Response.SetStatusAsSuccess(resultdata);
            }
            else if (TextOption.TextEquals(eventid, Keys.KW_GET_CHECK_VALID_FILES.EVENT))
            {
                // Answers success without doing any further work.
                request.Response.SetStatusAsSuccess(Keys.REQ_STATUS.SUCCESS);
            }
            else if (TextOption.TextEquals(eventid, Keys.KW_LOAD_CONFIG.EVENT))
            {
                loadConfig(request);
            }
            else if (TextOption.TextEquals(eventid, Keys.KW_READ_DSTORE.EVENT))
            {
                readDatastore(request);
            }
            else if (TextOption.TextEquals(eventid, "Get user Default Config"))
            {
                loadUserPreference(request);
            }
            else if (TextOption.TextEquals(eventid, "Verification.do"))
            {
                // ConfigServiceWindow.TestConnect, before any sign-in, expects this reply.
                request.Response.SetStatusAsSuccess(Keys.REQ_STATUS.SUCCESS);
            }
            else
                throw new Exception(QMsgConstants.GetMsg(QMsgConstants.MSG_00106));
        }

        private string processRetrieveRepository()
        {
            XMLPropertyWriter writer = new XMLPropertyWriter();
            // DATASTORE_FILE_LIST is written as success before the update runs, so it reads
            // success even when the update below fails.
            writer.AddProperty(Keys.FIELDS.DATASTORE_FILE_LIST, Constants.SUCCESS_VALUE);

            string errmsg = processUpdateFilesFromServer();
            // An empty message means the update succeeded, and only then are the dependency list
            // and validation results added; otherwise the reply carries UPDATE_FILES as the fail
            // value together with the error text.
            if (TextOption.IsEmpty(errmsg))
            {
                writer.AddProperty(Keys.FIELDS.REQUIRED_FILE_LIST, ConfigUtil.GetDependencyFileListFromServer());
                writer.AddProperty(Keys.FIELDS.UPDATE_FILES, Constants.SUCCESS_VALUE);

                BasicConfig cfg = new BasicConfig();
                // The return value of Validate is reported as file access, while datastore access
                // and the error message are read from cfg after the call.
                bool ret = cfg.Validate();
                writer.AddProperty(Keys.FIELDS.CHECK_FILE_ACCESS, ret.ToString());
                writer.AddProperty(Keys.FIELDS.CHECK_DATASTORE_ACCESS, cfg.IsDataStoreValid.ToString());
                writer.AddProperty(Keys.FIELDS.ERROR_MESSAGE, cfg.ErrorMessage);
            }
            else
            {
                writer.AddProperty(Keys.FIELDS.UPDATE_FILES, Constants.FAIL_VALUE);
                writer.AddProperty(Keys.FIELDS.ERROR_MESSAGE, errmsg);
            }
            string result = writer.GetXMLString();
            return result;
        }

        private string processUpdateFilesFromServer()
        {
            string errmsg = string.Empty;
            try
            {
                // Clearing the delegate before adding leaves archiveConfig as its only handler, so
                // no handler from an earlier call runs alongside it.
                if (ConfigUtil.removeMethod != null)
                    ConfigUtil.removeMethod = null;
                ConfigUtil.removeMethod += new ConfigUtil.removeOldTempFilesEvent(archiveConfig);

                ConfigUtil.ValidateClientSideFilesAndPermissions(true);
            }
            catch (Exception ex)
            {
                // The failure text is the MSG_00103 message, then a newline, then the exception's
                // own message; the caller treats any non-empty result as failure.
                errmsg = QMsgConstants.GetMsg(QMsgConstants.MSG_00103);
                errmsg += Constants.NEW_LINE + ex.Message;
            }
            finally
            {
                // Runs on success and on failure alike, so the static delegate keeps no reference
                // to this instance once the call returns.
                ConfigUtil.removeMethod = null;
            }
            return errmsg;
        }

        private void readDatastore(RequestReader request)
        {
            SysDatastore dstore = new SysDatastore(request.CommonDB);
            List<SysDatastore> result = dstore.LoadAllDatastoreList();
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            // Each datastore becomes one INS_ID element under the root of a fresh document, with
            // its fields stored as attributes.
            foreach (SysDatastore dstInfo in result)
            {
                XmlNode xNode = xmlDoc.CreateElement(Keys.KW_DATASTORE.INS_ID);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.DSTORE_ID, dstInfo.DatasoreID);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.DSTORE_NAME, dstInfo.DatasoreName);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.DSTORE_PATH, dstInfo.DatasorePath);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.AUTH_MODE, dstInfo.AuthMode);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.COMMENTS, dstInfo.Comments);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.LDAP_SERVER, dstInfo.LdapServer);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.LDAP_PORT, dstInfo.LdapPort);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.LDAP_CONTEXT, dstInfo.LdapContext);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.LDAP_ADMIN_USR, dstInfo.LdapAdminUser);
                xmlDoc.DocumentElement.AppendChild(xNode);
            }
            SysSettings sysSettingInst = new SysSettings(request.CommonDB);
            List<SysSettings> sysSettingList = sysSettingInst.LoadAllSettings();
            XmlDocument sysSettingsDoc = XMLQuery.GetInitXmlDoc();

            for (int iSet = 0; iSet < sysSettingList.Count; iSet++)
            {
                SysSettings propInfo = sysSettingList[iSet];
                // Settings reuse the datastore element and attribute keys: the property ID goes in
                // DSTORE_ID, the name in DSTORE_NAME and the value in DSTORE_CODE.
                XmlNode xNode = sysSettingsDoc.CreateElement(Keys.KW_DATASTORE.INS_ID);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.DSTORE_ID, propInfo.PropID);
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.DSTORE_NAME, propInfo.PropName);
                // Only the setting whose name matches the StringTable entry is decrypted before it
                // is sent; every other value goes out as stored.
                XMLQuery.SetAttribute(xNode, Keys.KW_DATASTORE.DSTORE_CODE, TextOption.TextEquals(propInfo.PropName, StringTable.Get(1595415702)) ? new TextCryptoHelper().DecryptText(propInfo.PropValue) : propInfo.PropValue);
                sysSettingsDoc.DocumentElement.AppendChild(xNode);
            }
            // Both documents travel in one success reply, datastores first and settings second.
            request.Response.SetStatusAsSuccess(xmlDoc.OuterXml, sysSettingsDoc.OuterXml);
            return;
        }

        /// <summary>
        /// The session user's settings as ManageUserPreference reads them: one property XML, each
        /// setting under its name, in the attribute the window reads.
        /// </summary>
        internal static void loadUserPreference(RequestReader request)
        {
            XMLPropertyWriter writer = new XMLPropertyWriter();
            // Settings are read from the datastore database by the session's user ID, not from the
            // common database used by the other handlers.
            List<DSUserSettings> settings = new DSUserSettings(request.DatastoreDB).LoadAllSettingsByUser(request.session.UserID);
            foreach (DSUserSettings setting in settings)
            {
                writer.AddProperty(setting.PropName, setting.PropValue);
            }
            // The property XML is sent as a named response property, and the status is then set
            // with an empty payload.
            request.Response.SetProperty(StringTable.GetString(-20651219), writer.GetXMLString());
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        private void loadConfig(RequestReader request)
        {
            SysDatastore dstore = new SysDatastore(request.CommonDB);
            // Reads only the datastore bound to the session and copies its fields into separate
            // response properties, under the same keys that readDatastore uses as attributes.
            SysDatastore dstInfo = dstore.Load(request.session.DatastoreID);

            request.Response.SetProperty(Keys.KW_DATASTORE.DSTORE_ID, dstInfo.DatasoreID);
            request.Response.SetProperty(Keys.KW_DATASTORE.DSTORE_NAME, dstInfo.DatasoreName);
            request.Response.SetProperty(Keys.KW_DATASTORE.DSTORE_PATH, dstInfo.DatasorePath);
            request.Response.SetProperty(Keys.KW_DATASTORE.AUTH_MODE, dstInfo.AuthMode);
            request.Response.SetProperty(Keys.KW_DATASTORE.COMMENTS, dstInfo.Comments);
            request.Response.SetProperty(Keys.KW_DATASTORE.LDAP_SERVER, dstInfo.LdapServer);
            request.Response.SetProperty(Keys.KW_DATASTORE.LDAP_PORT, dstInfo.LdapPort);
            request.Response.SetProperty(Keys.KW_DATASTORE.LDAP_CONTEXT, dstInfo.LdapContext);
            request.Response.SetProperty(Keys.KW_DATASTORE.LDAP_ADMIN_USR, dstInfo.LdapAdminUser);

            request.Response.SetStatusAsSuccess(string.Empty);
            return;
        }

        /// <summary>
        /// Treats zipFile as the configuration archive and passes toFolder on to archiveDoc, which
        /// treats it as the document archive; the hash file is kept inside BaseConfigFolder under
        /// ZIP_NAME.
        /// </summary>
        private void archiveConfig(string zipFile, string toFolder)
        {
            string zipFolder = PathOptions.Combine(ConfigUtil.BaseConfigFolder, Keys.ZIP_NAME);
            FileArchiver ins = new FileArchiver();
            ChecksumOptions checksum = new ChecksumOptions();
            string fileMD5 = checksum.GetMD5OfFile(zipFile);
            bool isUpdate = false;

            if (FileSystemOptions.VerifyFileExists(zipFolder))
            {
                string savedmd5 = FileSystemOptions.GetFileContents(zipFolder);
                // Example: on a first run no hash file exists, so isUpdate stays false and the
                // folder is rebuilt; on a later run with the same archive the stored MD5 equals
                // the new one, isUpdate becomes true and extraction is skipped.
                if (TextOption.TextEquals(fileMD5, savedmd5))
                {
                    isUpdate = true;
                }
            }

            if (!isUpdate)
            {
                // Deleting the folder also removes the old hash file; the new hash is written only
                // after extraction, so if extraction throws, no matching hash is left and the next
                // run extracts again.
                FileSystemOptions.DeleteFolder(ConfigUtil.BaseConfigFolder);
                FileSystemOptions.CreateFolder(ConfigUtil.BaseConfigFolder);
                ins.DecryptAndUnzipDirectory(zipFile, ConfigUtil.BaseConfigFolder);
                FileSystemOptions.SaveFileContents(zipFolder, fileMD5);
            }
            // The document archive is checked whether or not the configuration archive was
            // extracted.
            archiveDoc(toFolder);
        }

        private void archiveDoc(string zipFile)
        {
            // Uses the same MD5 check as archiveConfig, but keeps its hash under
            // BaseDocConfigFolder with DOC_ZIP_NAME, so each archive is re-extracted only when its
            // own content changes.
            string zipFolder = PathOptions.Combine(ConfigUtil.BaseDocConfigFolder, Keys.DOC_ZIP_NAME);
            FileArchiver ins = new FileArchiver();
            ChecksumOptions checksum = new ChecksumOptions();
            string fileMD5 = checksum.GetMD5OfFile(zipFile);
            bool isUpdate = false;

            if (FileSystemOptions.VerifyFileExists(zipFolder))
            {
                string savedmd5 = FileSystemOptions.GetFileContents(zipFolder);
                if (TextOption.TextEquals(fileMD5, savedmd5))
                {
                    isUpdate = true;
                }
            }

            if (!isUpdate)
            {
                FileSystemOptions.DeleteFolder(ConfigUtil.BaseDocConfigFolder);
                FileSystemOptions.CreateFolder(ConfigUtil.BaseDocConfigFolder);
                ins.DecryptAndUnzipDirectory(zipFile, ConfigUtil.BaseDocConfigFolder);
                FileSystemOptions.SaveFileContents(zipFolder, fileMD5);
            }
        }
    }
}
