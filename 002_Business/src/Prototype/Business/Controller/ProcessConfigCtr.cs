/*
 * Handles configuration requests by sending each one, based on its event name, to one of five
 * private handlers. These handlers validate or save a datastore definition (each in a new mode and
 * an existing mode), save mail settings, list directory groups and containers, or search directory
 * entries. Every handler reads its inputs as attributes from the RequestReader, does database work
 * through request.CommonDB, and reports results through request.Response instead of return values.
 * Saving a datastore repeats none of the duplicate, folder or directory checks that validation
 * performs. The directory handlers decrypt the submitted password and authenticate before running
 * any query.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Config;
using Prototype.Data.SysAdmin;
using Prototype.Business.Model.Common;
using Prototype.Business.Module.Mgmt.Security;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Has no fields, so each call works only from the request it is given, and one instance can
    /// serve any number of requests.
    /// </summary>
    public class ProcessConfigCtr : IRequestProcessor
    {
        public ProcessConfigCtr()
        {
        }


        /// <summary>
        /// Tests the event name against seven known names in order. For the datastore handlers, the
        /// boolean picks the existing-datastore path (true) or the new-datastore path (false). Any
        /// other event name throws, so an unrecognised event never produces a response status here.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            string eventname = request.eventName;
            if (TextOption.TextEquals(eventname, EventName.eName007))
            {
                ProcessValidateDatastore(request, false);
            }
            else if (TextOption.TextEquals(eventname, EventName.eName008))
            {
                ProcessValidateDatastore(request, true);
            }
            else if (TextOption.TextEquals(eventname, EventName.eName005))
            {
                ProcessSaveDatastore(request, false);
            }
            else if (TextOption.TextEquals(eventname, EventName.eName006))
            {
                ProcessSaveDatastore(request, true);
            }
            else if (TextOption.TextEquals(eventname, EventName.eName003))
            {
                ProcessSaveSettings(request);
            }
            else if (TextOption.TextEquals(eventname, EventName.eName001))
            {
                ProcessFetchDirectoryLists(request);
            }
            else if (TextOption.TextEquals(eventname, EventName.eName002))
            {
                ProcessSearchDirectory(request);
            }
            else
                throw new Exception(ExceptionMsg.eMsg001);
        }

        /// <summary>
        /// When isnecessary is true, the id comes from the request and the stored record is edited.
        /// Otherwise a new id is generated and a record is inserted. Callers must send the id
        /// attribute only in the edit case, because it is ignored for inserts.
        /// </summary>
        private void ProcessSaveDatastore(RequestReader request, Boolean isnecessary)
        {
            string dataid, dataname, datapath, datadesc, datatype, username, publisher_id, pwd_hash, pwd_salt;
            SysDatastore ds;

            if (isnecessary)
                dataid = request.GetAttributeValue ( AttName.fDid );
            else
                dataid = TextOption.Get34BitGUID();
            dataname = request.GetAttributeValue ( AttName.fDname );
            datapath = request.GetAttributeValue ( AttName.fDpath );
            datadesc = request.GetAttributeValue ( StringTable.Get(1595422885) );
            datatype = request.GetAttributeValue ( AttName.fDtype );
            publisher_id = null;
            pwd_hash = null;
            pwd_salt = null;
            username = null;
            // Publisher, password hash, salt and user name are read only for the workspace type.
            // For any other type they stay null and are written as null.
            if (TextOption.TextEquals(datatype, SysConstants.eWorkspace))
            {
                publisher_id = request.GetAttributeValue ( AttName.fDpubid );
                pwd_hash = request.GetAttributeValue ( AttName.fDpwdhash );
                pwd_salt = request.GetAttributeValue ( AttName.fDpwdsalt );
                username = request.GetAttributeValue ( AttName.fDuname );
            }

            ds = new SysDatastore(request.CommonDB);

            // A new datastore always gets the necessary files copied into its folder. An existing
            // one gets them only when its folder is empty, so a populated folder is left as it is.
            // The copy runs before the transaction starts, so a rollback below does not undo it.
            if ( !isnecessary )
                BasicConfig.CopyNecessaryFilesToDatatstore ( datapath );
            else
            {
                if ( FileSystemOptions.IsFolderEmpty ( datapath ) )
                    BasicConfig.CopyNecessaryFilesToDatatstore ( datapath );
            }

            if (isnecessary)
            {
                try
                {
                    // The edit runs inside a transaction on the shared CommonDB. On any exception
                    // it rolls back and rethrows, so no success status is set and the caller
                    // receives the error.
                    request.CommonDB.StartTransaction();
                    // The current session's user name is passed along with the values read from
                    // the request.
                    ds.EditRecord(dataid, dataname, datapath, datadesc, datatype, request.session.UserName, publisher_id, pwd_hash, pwd_salt, username );

                    request.CommonDB.CommitTransaction();
                }
                catch (Exception zz)
                {
                    request.CommonDB.RollbackTransaction();
                    throw zz;
                }
            }
            else
            {
                try
                {
                    // Same transaction pattern as the edit branch, used here for the insert.
                    request.CommonDB.StartTransaction();

                    ds.InsertRecord(dataid, dataname, datapath, datadesc, datatype, request.session.UserName, publisher_id, pwd_hash, pwd_salt, username);

                    request.CommonDB.CommitTransaction();
                }
                catch (Exception zz)
                {
                    request.CommonDB.RollbackTransaction();
                    throw zz;
                }
            }
            // Reached only after the edit or insert has committed.
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first one that fails, setting a
        /// failure status and returning: duplicate name or path among existing datastores, folder
        /// existence, read/write/delete permission, folder contents, and then, for workspaces only,
        /// directory login and entry lookup. Success is set only if every applicable check passes.
        /// </summary>
        private void ProcessValidateDatastore(RequestReader request, Boolean isnecessary)
        {
            string dataid, dataname, datapath, datatype;
            string publisher_id, pwd_hash, pwd_salt, username, login_name, password;
            dataid = request.GetAttributeValue ( AttName.fDid );
            dataname = request.GetAttributeValue ( AttName.fDname );
            datapath = request.GetAttributeValue ( AttName.fDpath );
            datatype = request.GetAttributeValue ( AttName.fDtype );
            publisher_id = null;
            pwd_hash = null;
            pwd_salt = null;
            username = null;
            login_name = null;
            password = null;
            if (TextOption.TextEquals(datatype, SysConstants.eWorkspace))
            {
                publisher_id = request.GetAttributeValue(AttName.fDpubid);
                pwd_hash = request.GetAttributeValue(AttName.fDpwdhash);
                pwd_salt = request.GetAttributeValue(AttName.fDpwdsalt);
                username = request.GetAttributeValue(AttName.fDuname);
                login_name = request.GetAttributeValue(StringTable.Get(1595410430));
                password = request.GetAttributeValue(StringTable.Get(1595410323));
                // The password arrives encrypted and is decrypted here so it can be handed to the
                // directory authenticator below.
                TextCryptoHelper cryptoObj = new TextCryptoHelper();
                password = cryptoObj.DecryptText(password);
            }

            SysDatastore ds = new SysDatastore(request.CommonDB);
            // In edit mode, the record with the same id is skipped so a datastore does not clash
            // with its own name and path. For example, editing datastore A named Main without
            // renaming it passes, while a different record also named Main fails. The name is
            // compared before the path, so a record matching both reports the name failure.
            List<SysDatastore > datastores = ds.LoadAllDatastoreList();
            for (int i = 0; i < datastores.Count; i++)
            {
                SysDatastore temp = datastores[i];
                if (isnecessary && TextOption.TextEquals(temp.DatasoreID, dataid))
                    continue;
                if (TextOption.TextEquals(temp.DatasoreName, dataname))
                {
                    request.Response.SetStatusAsFailure(SysConstants.eSave, ExceptionMsg.eName013, string.Empty );
                    return;
                }
                else if (PathOptions.PathEquals(temp.DatasorePath, datapath))
                {
                    request.Response.SetStatusAsFailure(SysConstants.eSave, ExceptionMsg.eName005, string.Empty);
                    return;
                }
            }

            // Existence is checked before permissions, so a missing folder reports its own failure
            // rather than a permission failure.
            if (!FileSystemOptions.VerifyFolderExists(datapath))
            {
                request.Response.SetStatusAsFailure(ExceptionMsg.eMsg033, ExceptionMsg.eName012, string.Empty);
                return;
            }

            if (!FileSystemOptions.HasReadWriteDeletePermission(datapath))
            {
                request.Response.SetStatusAsFailure(ExceptionMsg.eMsg021, ExceptionMsg.eName010, string.Empty);
                return;
            }

             // An existing datastore must already hold the necessary files. A new one must point
             // at an empty folder, which matches the save handler copying the files in for new
             // datastores.
             if ( isnecessary )
             {
                 BasicConfig cf = new BasicConfig ();
                 if (!cf.VerifyNecessaryFilesInDatastore(datapath))
                 {
                     request.Response.SetStatusAsFailure(ExceptionMsg.eMsg037, ExceptionMsg.eMsg045, string.Empty);
                     return;
                 }
             }
            else
             {
                 if (!FileSystemOptions.IsFolderEmpty(datapath))
                 {
                     request.Response.SetStatusAsFailure(ExceptionMsg.eName006, ExceptionMsg.eName011, string.Empty);
                     return;
                 }
             }

            // Authentication is checked first. Only then is VerifyEntry asked whether the given
            // user name exists, so a login failure and a missing-user failure report different
            // messages.
            if ( TextOption.TextEquals ( datatype, SysConstants.eWorkspace ) )
            {
                LdapAuthenticator hs = new LdapAuthenticator();
                Boolean b = hs.Authenticate(publisher_id, pwd_hash, pwd_salt, login_name, password);
                if ( !b )
                {
                    request.Response.SetStatusAsFailure(ExceptionMsg.eName009, ExceptionMsg.eName014, string.Empty);
                    return;

                }

                Boolean bc = hs.VerifyEntry ( publisher_id, pwd_hash, pwd_salt, null, login_name, password, username );
                if ( !bc )
                {
                    // The failure text places the requested user name between two fixed messages.
                    request.Response.SetStatusAsFailure ( StringTable.Get(1595409053), ExceptionMsg.eMsg111 + username + ExceptionMsg.eMsg112, string.Empty );
                    return;
                }
            }

            request.Response.SetStatusAsSuccess(string.Empty);

            return;
        }

         /// <summary>
         /// When mail is enabled, a test message is sent with the decrypted password before
         /// anything is stored. Any exception from building the mailer or sending (for example, a
         /// port that Int32.Parse rejects) leaves testSent false and produces a failure status
         /// instead of an exception. Settings are then replaced as a whole: DeleteAll and the
         /// inserts share one transaction, so disabling mail leaves only the enabled flag stored.
         /// </summary>
         private void ProcessSaveSettings(RequestReader request)
         {
             string mail_enabled, smtp_host, smtp_port, smtp_user, smtp_password, smtp_ssl;
             mail_enabled = request.GetAttributeValue(AttName.fSmailenabled);
             // The raw string is what gets stored; the parsed boolean only controls branching.
             Boolean isenabled = TextOption.GetBoolFromString(mail_enabled);
             smtp_host = string.Empty;
             smtp_port = string.Empty;
             smtp_user = string.Empty;
             smtp_password = string.Empty;
             smtp_ssl = string.Empty;

             if (isenabled)
             {
                 smtp_host = request.GetAttributeValue(AttName.fSsmtphost);
                 smtp_port = request.GetAttributeValue(AttName.fSsmtpport);
                 smtp_user = request.GetAttributeValue(AttName.fSsmtpuser);
                 smtp_password = request.GetAttributeValue(AttName.fSsmtppassword);
                 smtp_ssl = request.GetAttributeValue(AttName.fSsmtpssl);
                 TextCryptoHelper cryptoObj = new TextCryptoHelper();
                 // Only the decrypted value is used for the test send. The setting stored below is
                 // the password exactly as received.
                 string smtp_plain_password = cryptoObj.DecryptText(smtp_password);

                 bool testSent = false;
                 SmtpMailer d;
                 try
                 {
                     d = new SmtpMailer(smtp_host, Int32.Parse(smtp_port), TextOption.GetBoolFromString(smtp_ssl), smtp_user, smtp_plain_password);
                     testSent = d.SendTestMessage();
                 }
                 catch
                 {
                 }

                 if (!testSent)
                 {
                     request.Response.SetStatusAsFailure(ExceptionMsg.eMsg249, ExceptionMsg.eMsg110, string.Empty);
                     return;
                 }
             }

             SysSettings ss = new SysSettings(request.CommonDB);
             try
             {
                 request.CommonDB.StartTransaction();
                 // Deleting before inserting means stale SMTP rows from an earlier save do not
                 // survive. Because this happens inside the transaction, a failure restores the
                 // previous settings.
                 ss.DeleteAll ();
                 ss.InsertRecord ( AttName.fSmailenabledsetting, mail_enabled, request.session.UserName );

                 if (isenabled)
                 {
                     ss.InsertRecord(AttName.fSsmtphostsetting, smtp_host, request.session.UserName);
                     ss.InsertRecord(AttName.fSsmtpportsetting, smtp_port, request.session.UserName);
                     ss.InsertRecord(AttName.fSsmtpusersetting, smtp_user, request.session.UserName);
                     ss.InsertRecord(StringTable.Get(1595415702), smtp_password, request.session.UserName);
                     ss.InsertRecord(AttName.fSsmtpsslsetting, smtp_ssl, request.session.UserName);
                 }
                 request.CommonDB.CommitTransaction();
             }
             catch (Exception )
             {
                 request.CommonDB.RollbackTransaction();
                 // A bare throw rethrows the original exception after the rollback.
                 throw;
             }

             request.Response.SetStatusAsSuccess(string.Empty);
         }

         /// <summary>
         /// Authenticates with the submitted credentials, then writes each group name and each
         /// container name as an indexed property (prefix plus position), followed by a count
         /// property. For example, two groups give properties with indexes 0 and 1 and a count of
         /// "2", so readers should use the count to know how many indexed properties exist.
         /// </summary>
         private void ProcessFetchDirectoryLists(RequestReader request )
         {
             string publisher_id, pwd_hash, pwd_salt, login_name, password;
             publisher_id = request.GetAttributeValue (AttName.fDpubid );
             pwd_hash = request.GetAttributeValue ( AttName.fDpwdhash );
             pwd_salt = request.GetAttributeValue ( AttName.fDpwdsalt );
             login_name = request.GetAttributeValue ( StringTable.Get(1595410430) );
             password = request.GetAttributeValue ( StringTable.Get(1595410323) );

             TextCryptoHelper cryptoObj = new TextCryptoHelper();
             password = cryptoObj.DecryptText(password);

             LdapAuthenticator hs = new LdapAuthenticator();
             // On a failed login, no group or container properties are written.
             Boolean b = hs.Authenticate(publisher_id, pwd_hash, pwd_salt, login_name, password);
             if ( !b )
             {
                 request.Response.SetStatusAsFailure(ExceptionMsg.eName009, ExceptionMsg.eName014, string.Empty);
                 return;
             }

             // Both lists are fetched with the same credentials that just authenticated.
             List<string> groups = hs.GetGroupNames(publisher_id, pwd_hash, pwd_salt, login_name, password);
             List<string> containers = hs.GetContainerNames(publisher_id, pwd_hash, pwd_salt, login_name, password);

             for ( int i=0; i<groups.Count; ++i)
             {
                 request.Response.SetProperty(StringTable.Get(1595415635) + i.ToString(), groups[i]);
             }
             request.Response.SetProperty(StringTable.Get(1595415641), groups.Count.ToString());

             for ( int i=0; i<containers.Count; ++i)
             {
                 request.Response.SetProperty(StringTable.Get(1595415624) + i.ToString(), containers[i]);
             }
             request.Response.SetProperty(StringTable.Get(1595415671), containers.Count.ToString());

             request.Response.SetStatusAsSuccess(string.Empty);
         }

         /// <summary>
         /// After authenticating, it builds optional single-item group and container filters and
         /// searches the directory with the search text. It returns the matches as child elements
         /// of an XML document, plus a count property.
         /// </summary>
         private void ProcessSearchDirectory(RequestReader request)
         {
             string publisher_id, pwd_hash, pwd_salt, login_name, password;
             publisher_id = request.GetAttributeValue(AttName.fDpubid);
             pwd_hash = request.GetAttributeValue(AttName.fDpwdhash);
             pwd_salt = request.GetAttributeValue(AttName.fDpwdsalt);
             login_name = request.GetAttributeValue(StringTable.Get(1595410430));
             password = request.GetAttributeValue(StringTable.Get(1595410323));

             TextCryptoHelper cryptoObj = new TextCryptoHelper();
             password = cryptoObj.DecryptText(password);

             LdapAuthenticator hs = new LdapAuthenticator();
             Boolean authenticated = hs.Authenticate(publisher_id, pwd_hash, pwd_salt, login_name, password);
             if (!authenticated)
             {
                 request.Response.SetStatusAsFailure(ExceptionMsg.eName009, ExceptionMsg.eName014, string.Empty);
                 return;
             }

             string group_name = request.GetAttributeValue(StringTable.Get(1595415655));
             string container_name = request.GetAttributeValue(StringTable.Get(1595415581));
             string search_text = request.GetAttributeValue(StringTable.Get(1595415615));
             List<string> containerlist = new List<string>();
             List<string> grouplist = new List<string>();
             // An empty group or container value leaves its filter list empty rather than adding
             // an empty string.
             if (!TextOption.IsEmpty(group_name))
                 grouplist.Add(group_name);
             if (!TextOption.IsEmpty(container_name))
                 containerlist.Add(container_name);

             List<LdapEntry> entries = hs.SearchEntries(publisher_id, pwd_hash, pwd_salt, login_name, password, containerlist, grouplist, search_text);

             // Each entry becomes one element appended under the root of a freshly initialised
             // document, in the order SearchEntries returned them.
             XmlDocument response_doc = XMLQuery.GetInitXmlDoc();
             for ( int i=0; i<entries.Count; ++i)
             {
                LdapEntry entry = entries[i];
                XmlElement elem = response_doc.CreateElement(StringTable.Get(1595419208));
                // Last name comes first, then a separator, then first name.
                string full_name = entry.GetLastName() + StringTable.Get(1595420148) + entry.GetFirstName();
                // These attributes are set to fixed values or left empty for every entry; only the
                // attributes below carry per-entry data.
                elem.SetAttribute(StringTable.Get(1595412285), string.Empty);
                elem.SetAttribute(StringTable.Get(1595410673), string.Empty);
                elem.SetAttribute(StringTable.Get(1595422904), StringTable.Get(1595420327));
                elem.SetAttribute(StringTable.Get(1595416026), StringTable.Get(1595411804));
                elem.SetAttribute(StringTable.Get(1595416001), StringTable.Get(1595416050));
                elem.SetAttribute(StringTable.Get(1595416056), string.Empty);
                elem.SetAttribute(StringTable.Get(1595412264), entry.GetLoginName());
                elem.SetAttribute(StringTable.Get(1595410645), entry.GetEmail());
                elem.SetAttribute(StringTable.Get(1595410631), entry.GetPhone());
                elem.SetAttribute(StringTable.Get(1595410587), entry.GetDepartment());
                elem.SetAttribute(StringTable.Get(1595410668), entry.GetTitle());
                // Trim removes commas only at the two ends of the combined name, not any in the
                // middle.
                elem.SetAttribute(StringTable.Get(1595410656), full_name.Trim(new char[] { ',' }));
                elem.SetAttribute(StringTable.Get(1595416043), entry.GetFirstName());
                elem.SetAttribute(StringTable.Get(1595419933), entry.GetDistinguishedName());
                elem.SetAttribute(StringTable.Get(1595415963), entry.GetDisplayName());
                response_doc.DocumentElement.AppendChild(elem);
            }

            // The count property equals the number of appended elements, and the XML text itself
            // is passed as the success payload.
            request.Response.SetProperty(StringTable.Get(1595415937), entries.Count.ToString());
            request.Response.SetStatusAsSuccess(response_doc.OuterXml);
        }
    }
}
