/*
 * Routes administration requests by event name to handlers that add or edit roles, staging areas,
 * repositories, user groups, business access groups, users and applications in the data store. The
 * role, staging, repository, group, business access group and user handlers read their dialog's
 * fields, pick a record id through GetRecordID and pass their insert or edit to Save. Save runs it
 * in one transaction and marks the response successful only after the commit. The two bulk
 * handlers open one transaction per item, so a failed item is rolled back alone, and they report
 * each item's outcome under an indexed response property. Every application handler also writes an
 * audit event with per-field detail rows in a later, separate transaction, and the btnADD and
 * btnUPDATE handlers try to create the application's folder under its repository path.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;
using System;
using System.Collections.Generic;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Application Controller
    /// </summary>
    public class AddAdminCtr : IRequestProcessor
    {
        /// <summary>
        /// The controller has no fields; everything a handler needs, including the data store
        /// connection, the session and the response, comes from the RequestReader passed to
        /// ProcessRequest.
        /// </summary>
        public AddAdminCtr()
        {

        }

        /// <summary>
        /// Tests the event name against each known name in turn and runs only the first match. The
        /// session-ID test comes after every fixed name, so an event equal to a fixed name never
        /// reaches SaveBAGroup. The empty-name test comes last but one. An unmatched name throws,
        /// and that exception, like any thrown by a handler, goes to the caller.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            // Initialize Variables
            string procStatus = null;
            string eventName = request.eventName;

            // A "success" event does no work and writes nothing to the response; procStatus is
            // only a local value.
            if (TextOption.TextEquals(eventName, "success"))
            {
                procStatus = "success";
            }
            else if (TextOption.TextEquals(eventName, "btnADD"))
            {
                this.AddApplication(request);
            }
            else if (TextOption.TextEquals(eventName, StringTable.GetString(-20686442)))
            {
                // The multiple-application and application-list event names come from StringTable
                // lookups rather than literals, so they must be matched against what that table
                // returns.
                this.AddMultipleApplication(request);
            }
            else if (TextOption.TextEquals(eventName, StringTable.Write(-20665284)))
            {
                this.AddApplicationList(request);
            }
            else if (TextOption.TextEquals(eventName, "btnUPDATE"))
            {
                // Edits the application named by the "pk" field; it does not create a new key.
                this.UpdateApplication(request);
            }
            else if (TextOption.TextEquals(eventName, "Role"))
            {
                this.SaveRole(request);
            }
            else if (TextOption.TextEquals(eventName, "Staging"))
            {
                this.SaveStaging(request);
            }
            else if (TextOption.TextEquals(eventName, "Repository"))
            {
                this.SaveRepository(request);
            }
            else if (TextOption.TextEquals(eventName, "ModifyGroup"))
            {
                // The user group dialog sends the fixed event name "ModifyGroup" for both add and
                // edit; the flag field decides which.
                this.SaveUserGroup(request);
            }
            else if (TextOption.TextEquals(eventName, "Registro de Usuarios"))
            {
                // The user dialog is matched on this fixed event text; whether it adds or edits is
                // decided inside SaveUser.
                this.SaveUser(request);
            }
            else if (TextOption.TextEquals(eventName, request.session.SessionID))
            {
                // DlgAddEditBAGroups names its request after the session it is sent in.
                this.SaveBAGroup(request);
            }
            else if (TextOption.IsEmpty(eventName))
            {
                // DlgBulkUser's create request names no event.
                this.AddUserList(request);
            }
            else
            {
                // To prompt to user that the requested operation cannot be completed
                throw new Exception("Event not supported");
            }
        }

        /// <summary>
        /// Runs the work in one transaction of the data store and answers the records it affected.
        /// </summary>
        private void Save(RequestReader request, Func<int> work)
        {
            // rdx is written to the response only after the commit returns, so a failed save
            // leaves the response's record count and status untouched.
            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                // work runs inside the open transaction, so all of its data-store calls commit or
                // roll back together; in SaveUserGroup and SaveUser that is the record plus all of
                // its membership rows.
                rdx = work();
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception)
            {
                // The rollback comes before the rethrow so that no partly done work is left in an
                // open transaction; the bare throw passes on the original exception with its stack
                // trace.
                request.DatastoreDB.RollbackTransaction();
                throw;
            }
            // Success is set only once the changes are committed, so a response that reports
            // success always follows a completed commit here.
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// The id a dialog sends, or for an add a new one, written back under the same key.
        /// </summary>
        private string GetRecordID(RequestReader request, string idKey, bool isAdd)
        {
            // For an edit the id the dialog sent is returned as is, and the response is not
            // changed.
            if (!isAdd)
            {
                return request.GetAttributeValue(idKey);
            }
            // For an add, a fresh id from Get34BitGUID is used, and any id the dialog sent under
            // idKey is ignored.
            string id = TextOption.Get34BitGUID();
            // The response holds the request's properties under their lower-case names.
            request.Response.ReplaceProperty(idKey.ToLower(), id);
            // Example: SaveRepository passes "RepoID", so a new repository's id is written back
            // under "repoid". This runs before Save, so the id is in the response even when the
            // insert later fails.
            return id;
        }

        /// <summary>
        /// DlgAddEditRole: adds or edits a role.
        /// </summary>
        private void SaveRole(RequestReader request)
        {
            // Only an action value equal to "add" under TextEquals leads to an insert; any other
            // value, including an absent one, edits the role whose id is in role_uid.
            bool isAdd = TextOption.TextEquals(request.GetAttributeValue("action"), "add");
            string roleID = GetRecordID(request, "role_uid", isAdd);
            string roleName = request.GetAttributeValue("role_name");
            string baGroupID = request.GetAttributeValue("role_code");
            // bool.Parse accepts only "True" or "False", in any letter case and with surrounding
            // white space. Any other value throws here, before Save opens a transaction, so
            // nothing is stored.
            bool isAdmin = bool.Parse(request.GetAttributeValue("role_admin"));
            string val = request.GetAttributeValue("mod_val");
            string pub = request.GetAttributeValue("mod_pub");
            string view = request.GetAttributeValue("mod_view");
            string tools = request.GetAttributeValue("mod_tool");
            // The DS object is built on the same request.DatastoreDB whose transaction Save starts
            // and commits.
            DSRole dsRole = new DSRole(request.DatastoreDB);
            // The lambda returns whatever count the insert or edit reports, and Save writes it as
            // the records affected.
            Save(request, () => isAdd
                ? dsRole.InsertRecord(roleID, roleName, baGroupID, isAdmin, val, pub, view, tools, request.session.UserName)
                : dsRole.EditRecord(roleID, roleName, baGroupID, isAdmin, val, pub, view, tools, request.session.UserName));
        }

        /// <summary>
        /// DlgAddEditStagingArea: adds or edits a staging area. The store keeps no cloud keys.
        /// </summary>
        private void SaveStaging(RequestReader request)
        {
            // This dialog uses the same action/"add" test as the role dialog; any other value
            // edits the area named in staging_uid.
            bool isAdd = TextOption.TextEquals(request.GetAttributeValue("action"), "add");
            string stageID = GetRecordID(request, "staging_uid", isAdd);
            string stageName = request.GetAttributeValue("staging_name");
            string stagePath = request.GetAttributeValue("path");
            string stageType = request.GetAttributeValue("type");
            // An "active" value that does not parse as a boolean fails the request before any
            // write.
            bool isActive = bool.Parse(request.GetAttributeValue("active"));
            DSStaging dsStaging = new DSStaging(request.DatastoreDB);
            // InsertRecord and EditRecord take the same arguments in the same order, so the two
            // branches differ only in the method called; both pass string.Empty in the slot before
            // the user name.
            Save(request, () => isAdd
                ? dsStaging.InsertRecord(stageID, stageName, stagePath, isActive, stageType, string.Empty, request.session.UserName)
                : dsStaging.EditRecord(stageID, stageName, stagePath, isActive, stageType, string.Empty, request.session.UserName));
        }

        /// <summary>
        /// DlgAddEditRepository: adds or edits a repository.
        /// </summary>
        private void SaveRepository(RequestReader request)
        {
            // This dialog uses the field "AddEdit" with the value "Add" instead of action/"add";
            // any other value edits the repository named by RepoID.
            bool isAdd = TextOption.TextEquals(request.GetAttributeValue("AddEdit"), "Add");
            string repoID = GetRecordID(request, "RepoID", isAdd);
            string repoName = request.GetAttributeValue("RepoName");
            string repoPath = request.GetAttributeValue("Path");
            // An IsActive value that does not parse as a boolean throws before Save, so nothing is
            // written.
            bool isActive = bool.Parse(request.GetAttributeValue("IsActive"));
            DSRepository dsRepository = new DSRepository(request.DatastoreDB);
            // The repository's path is stored as sent; folders are only created under it later by
            // the application handlers.
            Save(request, () => isAdd
                ? dsRepository.InsertRecord(repoID, repoName, repoPath, isActive, request.session.UserName)
                : dsRepository.EditRecord(repoID, repoName, repoPath, isActive, request.session.UserName));
        }

        /// <summary>
        /// DlgAddEditUserGroup: adds (flag 0) or edits a user group and sets its members.
        /// </summary>
        private void SaveUserGroup(RequestReader request)
        {
            // A flag of "0" means add; any other flag, including an absent one, edits the group in
            // grpId.
            bool isAdd = TextOption.TextEquals(request.GetAttributeValue("flag"), "0");
            string groupID = GetRecordID(request, "grpId", isAdd);
            string groupName = request.GetAttributeValue("grpName");
            string description = request.GetAttributeValue("grpDesc");
            // int.Parse throws on a missing or non-numeric count before any transaction opens. A
            // count of 0 or less inserts no members, and on an edit the group then has no
            // membership rows from this request once the delete below has run.
            int count = int.Parse(request.GetAttributeValue("resourceCount"));
            DSUserGroup dsUserGroup = new DSUserGroup(request.DatastoreDB);
            DSUserGroupMembers dsMembers = new DSUserGroupMembers(request.DatastoreDB);
            Save(request, () =>
            {
                int rdx = isAdd
                    ? dsUserGroup.InsertRecord(groupID, groupName, description, request.session.UserName)
                    : dsUserGroup.EditRecord(groupID, groupName, description, request.session.UserName);
                // On an edit the delete runs before the inserts, so the re-sent member list does
                // not add to the rows it clears. On an add there is nothing to clear.
                if (!isAdd)
                {
                    dsMembers.DeleteByGroupID(groupID);
                }
                for (int i = 0; i < count; i++)
                {
                    // Example: with resourceCount "2" the member rows come from resource0 and
                    // resource1. An absent field is still inserted with whatever GetAttributeValue
                    // returns for it.
                    dsMembers.InsertRecord(groupID, request.GetAttributeValue("resource" + i.ToString()), request.session.UserName);
                }
                // Only the group's own insert or edit count is returned, so the records affected
                // do not include membership rows.
                return rdx;
            });
        }

        /// <summary>
        /// DlgAddEditBAGroups: adds or edits a business access group with its sections.
        /// </summary>
        private void SaveBAGroup(RequestReader request)
        {
            // An add is chosen when Key is "Add". The record id travels under "Operation", so a
            // new group's id is written back under "operation".
            bool isAdd = TextOption.TextEquals(request.GetAttributeValue("Key"), "Add");
            string groupID = GetRecordID(request, "Operation", isAdd);
            string groupName = request.GetAttributeValue("GroupName");
            string description = request.GetAttributeValue("Text");
            // The SupplyChainGroupId value is passed whole as the sections argument; it is not
            // split or checked here.
            string sections = request.GetAttributeValue("SupplyChainGroupId");
            DSBAGroup dsBAGroup = new DSBAGroup(request.DatastoreDB);
            Save(request, () => isAdd
                ? dsBAGroup.InsertRecord(groupID, groupName, sections, description, request.session.UserName)
                : dsBAGroup.EditRecord(groupID, groupName, sections, description, request.session.UserName));
        }

        /// <summary>
        /// DlgAddEditUser: adds or edits a user and sets the groups the user belongs to. The
        /// dialog sends no password; a new user is stored without one.
        /// </summary>
        private void SaveUser(RequestReader request)
        {
            // The add test compares one field with a fixed literal; any other value takes the edit
            // path and uses the id from a second field.
            bool isAdd = TextOption.TextEquals(request.GetAttributeValue("AbdH1W6Fk6AhRqW5"), "ARZAEwEYD9Uf3_y8");
            // GetRecordID is not used here because it writes a new id back under the key it reads
            // the id from, while this dialog reads the id from one field and expects a new id
            // under the lower-cased add/edit key.
            string userID = isAdd ? TextOption.Get34BitGUID() : request.GetAttributeValue("EvX1Hq2W8XOWwWKY");
            if (isAdd)
            {
                // The dialog reads a new user's id back under the add/edit key.
                request.Response.ReplaceProperty("abdh1w6fk6ahrqw5", userID);
            }
            string userName = request.GetAttributeValue("EvX1Hq2W8XOWwWKz");
            string firstName = request.GetAttributeValue("EvX1Hq2W8XOWwWKh");
            string lastName = request.GetAttributeValue("EvX1Hq2W8XOWwWKK");
            string title = request.GetAttributeValue("EvX1Hq2W8XOWwWMf");
            string comments = request.GetAttributeValue("EvX1Hq2W8XOWw6Ea");
            string phone = request.GetAttributeValue("EvX1Hq2W8XOWr6Qy");
            string department = request.GetAttributeValue("EvX1Hq2W8XOWr2Nj");
            string email = request.GetAttributeValue("EvX1Hq2W8XOWr6QF");
            string roleID = request.GetAttributeValue("Co1EH93lc7IcyhzZ");
            // All four flags must parse as booleans and the count as an integer, or the request
            // throws before Save opens a transaction.
            bool isActive = bool.Parse(request.GetAttributeValue("EvX1Hq2W8XOSwWsR"));
            bool isView = bool.Parse(request.GetAttributeValue("EvX1Hq2W8XOSwWuH"));
            bool isVal = bool.Parse(request.GetAttributeValue("EvX1Hq2W8XOSwWtX"));
            bool isPub = bool.Parse(request.GetAttributeValue("EvX1Hq2W8XOSwWtw"));
            int count = int.Parse(request.GetAttributeValue("EvX1Hq2W8XOWwWK2"));
            DSUser dsUser = new DSUser(request.DatastoreDB);
            DSUserGroupMembers dsMembers = new DSUserGroupMembers(request.DatastoreDB);
            Save(request, () =>
            {
                // InsertRecord takes an extra string.Empty after the user name, and EditRecord has
                // no slot for it, so an edit never passes that value.
                int rdx = isAdd
                    ? dsUser.InsertRecord(userID, userName, string.Empty, firstName, lastName, email, phone, department, title, comments,
                        isActive, roleID, isPub, isVal, isView, request.session.UserName)
                    : dsUser.EditRecord(userID, userName, firstName, lastName, email, phone, department, title, comments,
                        isActive, roleID, isPub, isVal, isView, request.session.UserName);
                if (!isAdd)
                {
                    // As in SaveUserGroup, the memberships are cleared before the sent ones are
                    // inserted again, but here they are keyed by user instead of by group.
                    dsMembers.DeleteByUserID(userID);
                }
                for (int i = 0; i < count; i++)
                {
                    // The group id is passed first and the user id second, the same argument order
                    // SaveUserGroup uses for its member rows.
                    dsMembers.InsertRecord(request.GetAttributeValue("EvX1Hq2W8XOWw6Eb" + i.ToString()), userID, request.session.UserName);
                }
                return rdx;
            });
        }

        /// <summary>
        /// DlgBulkUser: adds each user of the list on its own, the password stored as sign-in
        /// compares it; "status-n" answers "success" or why the user was not added.
        /// </summary>
        private void AddUserList(RequestReader request)
        {
            // A count of 0 or less skips the loop, and the request still reports success with 0
            // records affected.
            int recordCount = TextOption.GetIntFromText(request.GetAttributeValue("recordCount"));
            int successCount = 0;
            DSUser dsUser = new DSUser(request.DatastoreDB);
            // Each user gets its own transaction, so a failing row is rolled back alone and the
            // users committed before it stay stored.
            for (int i = 0; i < recordCount; i++)
            {
                // Example: the third user (i = 2) is read from fields such as "userName-2" and
                // "password-2", and its outcome is written to "status-2".
                string suffix = "-" + i.ToString();
                string status = "success";
                try
                {
                    request.DatastoreDB.StartTransaction();
                    // Parsing the flags and computing the checksum both happen inside the try, so
                    // a bad flag or password field fails only this user, and the exception message
                    // becomes its status.
                    dsUser.InsertRecord(TextOption.Get34BitGUID(), request.GetAttributeValue("userName" + suffix),
                        new TextCryptoHelper().ComputeChecksum(request.GetAttributeValue("password" + suffix)),
                        request.GetAttributeValue("firstName" + suffix), request.GetAttributeValue("lastName" + suffix),
                        request.GetAttributeValue("email" + suffix), request.GetAttributeValue("phone" + suffix),
                        request.GetAttributeValue("department" + suffix), request.GetAttributeValue("title" + suffix),
                        request.GetAttributeValue("comments" + suffix), bool.Parse(request.GetAttributeValue("active" + suffix)),
                        request.GetAttributeValue("name" + suffix), bool.Parse(request.GetAttributeValue("isDesigner" + suffix)),
                        bool.Parse(request.GetAttributeValue("isEmployee" + suffix)), bool.Parse(request.GetAttributeValue("isPreview" + suffix)),
                        request.session.UserName);
                    request.DatastoreDB.CommitTransaction();
                    successCount++;
                }
                catch (Exception ex)
                {
                    request.DatastoreDB.RollbackTransaction();
                    status = ex.Message;
                }
                // A status is written for every row, whether it succeeded or failed, so the
                // response holds one status property for each index below recordCount.
                request.Response.SetProperty("status" + suffix, status);
            }
            // The dialog reads the count back as "RecordCount", which the request already carries.
            request.Response.SetRecordsAffected(successCount);
            // The request as a whole reports success even when every row failed; the outcome of
            // each row is kept only in its status property.
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Adds one application. It inserts the record and marks it writable in one transaction,
        /// tries to create the folder after the commit, and then writes an "Add Application" audit
        /// event.
        /// </summary>
        private void AddApplication(RequestReader request)
        {
            // new record pk
            string nPK = TextOption.Get34BitGUID();
            // The new key is put in the response under "pk" before any write, so it is there even
            // when the insert then fails.
            request.Response.SetProperty("pk", nPK);

            // Get Attribute Value
            string regionCode = request.GetAttributeValue("txtAppName");
            string appName = request.GetAttributeValue("txtAppNumber");
            string appNumber = request.GetAttributeValue("txtPGPath");
            string prodFamilyID = request.GetAttributeValue("slctIndication");
            string prodID = request.GetAttributeValue("slctRepo");
            string indicationID = request.GetAttributeValue("slctProdFamily");
            string repoID = request.GetAttributeValue("slctProd");
            string relPath = request.GetAttributeValue("cboxCreateFolder");
            // The trimmed path is the one used for the stored record, the folder and the audit
            // rows alike.
            relPath = HrefOptions.PathTrim(relPath);
            // A slctActive value that does not parse as a boolean throws before the transaction
            // opens, so nothing is written.
            bool activeVal = bool.Parse(request.GetAttributeValue("slctActive"));
            string pbkey = request.GetAttributeValue("publishkey");

            // Instantiate Class Controller
            DSApplication dsApplication = new DSApplication(request.DatastoreDB);

            // Datastore routine
            int instRecords = 0;

            try
            {
                // Start database transaction
                request.DatastoreDB.StartTransaction();

                // Insert Defined Records
                instRecords = dsApplication.InsertRecord(nPK, appName,
                    appNumber, regionCode, repoID, relPath, prodFamilyID,
                    prodID, indicationID, activeVal, request.session.UserName, pbkey);

                // Update Writable to true
                instRecords = dsApplication.UpdateWritable(nPK, true, request.session.UserName);

                // Commit database transaction
                request.DatastoreDB.CommitTransaction();

                // The folder step runs after the commit, inside its own try with an empty catch. A
                // repository that cannot be loaded or a file-system error therefore never undoes
                // or fails the saved application.
                try
                {
                    // Create Physical Folder
                    DSRepository dsRepository = new DSRepository(request.DatastoreDB);
                    // The request carries the repository ID under slctProd.
                    dsRepository = dsRepository.LoadRecord(repoID);
                    // The folder is created only when IsInsideFolder accepts the combined path
                    // against the repository path; otherwise the step is skipped and nothing is
                    // reported.
                    string folderPath = PathOptions.Combine(dsRepository.RepoPath, relPath);

                    if (PathOptions.IsInsideFolder(dsRepository.RepoPath, folderPath))
                    {
                        // Verify if path exists
                        bool vfolder = FileSystemOptions.VerifyFolderExists(folderPath);
                        // A folder that already exists is left as it is.
                        if (!vfolder)
                        {
                            // Create Folder
                            FileSystemOptions.CreateFolder(folderPath);
                        }
                    }

                }
                catch (Exception) { }

            }
            catch (Exception ex)
            {
                // Rollback database transaction
                request.DatastoreDB.RollbackTransaction();
                // Only errors from the insert, the writable update or the commit reach this point,
                // because the folder step catches its own. After the rollback the exception goes
                // to the caller and no audit event is written.
                throw ex;
            }

            /* Response */
            request.Response.SetRecordsAffected(instRecords);
            // relPath fills both the relative-path and the base-path parameters, so the audit
            // records the same text as Relative Path and again as Physical Folder Name.
            this.SendApplicationNotification(request, nPK, appName,
                relPath, appNumber, repoID, relPath, prodFamilyID,
                prodID, indicationID, activeVal);
            // Success is set after the notification, which catches its own errors, so a failed
            // audit still returns success.
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Adds one application as AddApplication does, but reads its field names from StringTable,
        /// does not mark the record writable and creates no folder.
        /// </summary>
        private void AddMultipleApplication(RequestReader request)
        {
            // new record pk
            string nPK = TextOption.Get34BitGUID();
            request.Response.SetProperty(StringTable.GetString(-20675367), nPK);

            // Get Attribute Value
            string regionCode = request.GetAttributeValue(StringTable.GetString(-20665316));
            string appName = request.GetAttributeValue(StringTable.GetString(-20665343));
            string appNumber = request.GetAttributeValue(StringTable.GetString(-20665232));
            string prodFamilyID = request.GetAttributeValue(StringTable.GetString(-20668970));
            string prodID = request.GetAttributeValue(StringTable.GetString(-20668757));
            string indicationID = request.GetAttributeValue(StringTable.GetString(-20669140));
            string repoID = request.GetAttributeValue(StringTable.GetString(-20672472));
            string relPath = request.GetAttributeValue(StringTable.GetString(-20665242));
            relPath = HrefOptions.PathTrim(relPath);
            // Active is true only when the field text equals a StringTable value, so a missing or
            // different value gives false rather than throwing as bool.Parse does in
            // AddApplication.
            bool activeVal = TextOption.TextEquals(request.GetAttributeValue(StringTable.GetString(-20672386)), StringTable.GetString(-20651086));
            string pbkey = request.GetAttributeValue(StringTable.GetString(-20667074));

            // Instantiate Class Controller
            DSApplication dsApplication = new DSApplication(request.DatastoreDB);

            // Datastore routine
            int instRecords = 0;

            try
            {
                // Start database transaction
                request.DatastoreDB.StartTransaction();

                // Insert Defined Records
                instRecords = dsApplication.InsertRecord(nPK, appName,
                    appNumber, regionCode, repoID, relPath, prodFamilyID,
                    prodID, indicationID, activeVal, request.session.UserName, pbkey);

                // Commit database transaction
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rollback database transaction
                request.DatastoreDB.RollbackTransaction();
                // After the rollback the error goes to the caller; no audit event is written, and
                // the response keeps only the key property set above.
                throw ex;
            }

            /* Response */
            request.Response.SetRecordsAffected(instRecords);
            // Writes the same kind of "Add Application" event with the same detail rows as the
            // single add.
            this.SendMultipleApplicationNotification(request, nPK, appName,
                relPath, appNumber, repoID, relPath, prodFamilyID,
                prodID, indicationID, activeVal);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Edits an application, creates its folder under the stored repository if needed, and
        /// audits each changed field against the values loaded before the edit.
        /// </summary>
        private void UpdateApplication(RequestReader request)
        {
            // Get Attribute Value
            string appPK = request.GetAttributeValue("pk");
            string appName = request.GetAttributeValue("txtAppNumber");
            string appNumber = request.GetAttributeValue("txtPGPath");
            string prodFamilyID = request.GetAttributeValue("slctIndication");
            string prodID = request.GetAttributeValue("slctRepo");
            string indicationID = request.GetAttributeValue("slctProdFamily");
            string relPath = request.GetAttributeValue("cboxCreateFolder");
            relPath = HrefOptions.PathTrim(relPath);
            bool activeVal = bool.Parse(request.GetAttributeValue("slctActive"));
            string pbkey = request.GetAttributeValue("publishkey");

            // Instantiate Class Controller
            DSApplication dsApplication = new DSApplication(request.DatastoreDB);
            // The record is loaded before the transaction, so preAppVal holds the values from
            // before the edit. The audit compares against those values, and they also supply the
            // repository id for the folder step.
            DSApplication preAppVal = dsApplication.LoadRecord(appPK);

            // Datastore routine
            int instRecords = 0;

            try
            {
                // Start database transaction
                request.DatastoreDB.StartTransaction();

                // Edit Defined Records
                instRecords = dsApplication.EditRecord(appPK, appName,
                    appNumber, prodFamilyID, prodID, indicationID,
                    relPath, activeVal, request.session.UserName, pbkey);

                // Commit database transaction
                request.DatastoreDB.CommitTransaction();

                // As in AddApplication, the folder step runs after the commit and catches its own
                // errors, so it cannot fail the edit.
                try
                {
                    // Create Physical Folder
                    DSRepository dsRepository = new DSRepository(request.DatastoreDB);
                    // The edit keeps the application's repository (EditRecord stores none, and
                    // the request sends none), so the folder goes under the stored one.
                    dsRepository = dsRepository.LoadRecord(preAppVal.RepoID);
                    string folderPath = PathOptions.Combine(dsRepository.RepoPath, relPath);

                    if (PathOptions.IsInsideFolder(dsRepository.RepoPath, folderPath))
                    {
                        // Verify if path exists
                        bool vfolder = FileSystemOptions.VerifyFolderExists(folderPath);
                        if (!vfolder)
                        {
                            // Create Folder
                            FileSystemOptions.CreateFolder(folderPath);
                        }
                    }

                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                // Rollback database transaction
                request.DatastoreDB.RollbackTransaction();
                // Only the edit or the commit can reach this point; after the rollback the caller
                // gets the exception, and no audit event is written.
                throw ex;
            }

            /* Response */
            request.Response.SetRecordsAffected(instRecords);
            // Calls the overload that takes the record as it was before the edit, so the audit
            // logs old and new values side by side.
            this.SendApplicationNotification(request, preAppVal, appPK,
                appName, appNumber, relPath,
                prodFamilyID, prodID, indicationID, activeVal);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Adds a batch of applications with one AddApplicationItem call per index, each in its own
        /// transaction, and counts how many were stored and how many failed.
        /// </summary>
        private void AddApplicationList(RequestReader request)
        {
            // Number of applications sent
            int appCount = TextOption.GetIntFromText(request.GetAttributeValue(StringTable.Write(-20665259)));
            int successCount = 0;
            int failedCount = 0;

            for (int i = 0; i < appCount; i++)
            {
                // Add single application
                bool added = this.AddApplicationItem(request, i);
                if (added)
                {
                    successCount++;
                }
                else
                {
                    failedCount++;
                }

                // The suffix is built the same way as in AddApplicationItem, so this status sits
                // beside that item's pk and error properties.
                string suffix = StringTable.Write(-20654539) + i.ToString();
                // The status is the bool's text, "True" or "False".
                request.Response.SetProperty("status" + suffix, added.ToString());
            }

            /* Response */
            request.Response.SetProperty("successCount", successCount.ToString());
            request.Response.SetProperty("failedCount", failedCount.ToString());
            // The records affected count only the stored items, and the request reports success
            // even when every item failed.
            request.Response.SetRecordsAffected(successCount);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Adds one indexed application in its own transaction and returns true only when that
        /// commit succeeded. Every error is caught here, so the batch goes on to the next index.
        /// </summary>
        private bool AddApplicationItem(RequestReader request, int index)
        {
            bool added = false;
            string suffix = StringTable.Write(-20654539) + index.ToString();

            try
            {
                // new record pk
                string nPK = TextOption.Get34BitGUID();
                // The key is written before the insert, so a failed item still has a pk property
                // in the response.
                request.Response.SetProperty("pk" + suffix, nPK);

                // Get Attribute Value
                string regionCode = request.GetAttributeValue(StringTable.Write(-20665316) + suffix);
                string appName = request.GetAttributeValue(StringTable.Write(-20665343) + suffix);
                string appNumber = request.GetAttributeValue(StringTable.Write(-20665232) + suffix);
                string prodFamilyID = request.GetAttributeValue(StringTable.Write(-20668970) + suffix);
                string prodID = request.GetAttributeValue(StringTable.Write(-20668757) + suffix);
                string indicationID = request.GetAttributeValue(StringTable.Write(-20669140) + suffix);
                string repoID = request.GetAttributeValue(StringTable.Write(-20672472) + suffix);
                string relPath = request.GetAttributeValue(StringTable.Write(-20665242) + suffix);
                relPath = HrefOptions.PathTrim(relPath);
                bool activeVal = TextOption.TextEquals(request.GetAttributeValue(StringTable.Write(-20672386) + suffix), StringTable.Write(-20651086));
                // Items in a list are always stored with an empty publish key; no per-item key is
                // read.
                string pbkey = string.Empty;

                // Instantiate Class Controller
                DSApplication dsApplication = new DSApplication(request.DatastoreDB);

                // Datastore routine
                int instRecords = 0;

                try
                {
                    // Start database transaction
                    request.DatastoreDB.StartTransaction();

                    // Insert Defined Records
                    instRecords = dsApplication.InsertRecord(nPK, appName,
                        appNumber, regionCode, repoID, relPath, prodFamilyID,
                        prodID, indicationID, activeVal, request.session.UserName, pbkey);

                    // Commit database transaction
                    request.DatastoreDB.CommitTransaction();
                    // added is set only after the commit returns; the rollback path leaves it
                    // false.
                    added = true;
                }
                catch (Exception ex)
                {
                    // Rollback database transaction
                    request.DatastoreDB.RollbackTransaction();
                    // The error goes on to the outer catch, which records it for this item instead
                    // of failing the batch.
                    throw ex;
                }

                this.SendApplicationItemNotification(request, nPK, appName,
                    relPath, appNumber, repoID, relPath, prodFamilyID,
                    prodID, indicationID, activeVal);
            }
            catch (Exception ex)
            {
                // Example: when the item at index 1 fails, "error" plus that item's suffix is set
                // to "Error: " followed by the exception message.
                request.Response.SetProperty("error" + suffix, "Error: " + ex.Message);
            }

            return added;
        }

        /// <summary>
        /// Writes an "Add Application" audit event, then one detail row for each field that
        /// InsertEventProperty finds changed from an empty old value. It loads the repository,
        /// product family, product and indication so that the rows show names rather than ids. All
        /// of this runs in its own transaction after the application was committed. A failure rolls
        /// back only the event and is then ignored.
        /// </summary>
        private void SendApplicationNotification(RequestReader request,
            string pk, string nAppName, string nRelPath,
            string nAppNumber, string nRepoID, string nBasePath,
            string nProdFamID, string nProdID, string nIndicationID,
            bool nActive)
        {
            try
            {
                // Instantiate data class
                DSEvent dsEvent = new DSEvent(request.DatastoreDB);
                DSEventDet dsEventDet = new DSEventDet(request.DatastoreDB);
                DSBASections dsBASections = new DSBASections(request.DatastoreDB);
                Dictionary<string, string> dictDSbasection = dsBASections.GetAllDataDictionary();

                DSRepository dsRepo = new DSRepository(request.DatastoreDB);
                DSProductFamily dsProdFam = new DSProductFamily(request.DatastoreDB);
                DSProduct dsProduct = new DSProduct(request.DatastoreDB);
                DSIndication dsIndication = new DSIndication(request.DatastoreDB);
                // If any of these lookups throws, the outer catch skips the event entirely and
                // nothing is logged.
                dsRepo = dsRepo.LoadRecord(nRepoID);
                dsProdFam = dsProdFam.LoadRecord(nProdFamID);
                dsProduct = dsProduct.LoadRecord(nProdID);
                dsIndication = dsIndication.LoadRecord(nIndicationID);

                // Instantiate class
                string eve_pk = TextOption.Get34BitGUID();
                string evename = "Add Application";

                try
                {
                    // Start database transaction
                    request.DatastoreDB.StartTransaction();

                    // Insert Event Summary Data
                    int instRecords = dsEvent.InsertRecord(eve_pk,
                        request.session.UserID, request.session.UserName,
                        request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, "Source Application", evename, "Administration",
                        nAppName, "Application", "General Information",
                        pk, string.Empty,
                        string.Empty, request.session.UserName);

                    // Insert property changed
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nAppName, "Application Name");
                    // The old value is always empty for an add, so a row is written only when the
                    // new text differs from empty under TextEqualsWithCase.
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nRelPath, "Relative Path");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nAppNumber, "Application Number");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsRepo.RepoName, "Repository Path");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nBasePath, "Physical Folder Name");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsProdFam.ProdFamilyName, "Product Family");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsProduct.ProdName, "Product");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsIndication.IndicationName, "Indication");
                    // The active flag is logged through GetTransText of "True" or "False" rather
                    // than as the raw boolean.
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        TextOption.GetTransText(nActive.ToString()), "Is Active");
                    // Commit database transaction
                    request.DatastoreDB.CommitTransaction();
                }
                catch
                {
                    // Rollback database transaction
                    request.DatastoreDB.RollbackTransaction();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Its body matches the add overload of SendApplicationNotification and
        /// SendApplicationItemNotification, so any change to what an add logs has to be made in all
        /// three.
        /// </summary>
        private void SendMultipleApplicationNotification(RequestReader request,
            string pk, string nAppName, string nRelPath,
            string nAppNumber, string nRepoID, string nBasePath,
            string nProdFamID, string nProdID, string nIndicationID,
            bool nActive)
        {
            try
            {
                // Instantiate data class
                DSEvent dsEvent = new DSEvent(request.DatastoreDB);
                DSEventDet dsEventDet = new DSEventDet(request.DatastoreDB);
                DSBASections dsBASections = new DSBASections(request.DatastoreDB);
                Dictionary<string, string> dictDSbasection = dsBASections.GetAllDataDictionary();

                DSRepository dsRepo = new DSRepository(request.DatastoreDB);
                DSProductFamily dsProdFam = new DSProductFamily(request.DatastoreDB);
                DSProduct dsProduct = new DSProduct(request.DatastoreDB);
                DSIndication dsIndication = new DSIndication(request.DatastoreDB);
                // A lookup that throws here skips the whole event, in the same way as in the
                // single add.
                dsRepo = dsRepo.LoadRecord(nRepoID);
                dsProdFam = dsProdFam.LoadRecord(nProdFamID);
                dsProduct = dsProduct.LoadRecord(nProdID);
                dsIndication = dsIndication.LoadRecord(nIndicationID);

                // Instantiate class
                string eve_pk = TextOption.Get34BitGUID();
                string evename = "Add Application";

                try
                {
                    // Start database transaction
                    request.DatastoreDB.StartTransaction();

                    // Insert Event Summary Data
                    int instRecords = dsEvent.InsertRecord(eve_pk,
                        request.session.UserID, request.session.UserName,
                        request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, "Source Application", evename, "Administration",
                        nAppName, "Application", "General Information",
                        pk, string.Empty,
                        string.Empty, request.session.UserName);

                    // Insert property changed
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nAppName, "Application Name");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nRelPath, "Relative Path");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nAppNumber, "Application Number");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsRepo.RepoName, "Repository Path");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nBasePath, "Physical Folder Name");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsProdFam.ProdFamilyName, "Product Family");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsProduct.ProdName, "Product");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsIndication.IndicationName, "Indication");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        TextOption.GetTransText(nActive.ToString()), "Is Active");
                    // Commit database transaction
                    request.DatastoreDB.CommitTransaction();
                }
                catch
                {
                    // Rollback database transaction
                    request.DatastoreDB.RollbackTransaction();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Used once for each stored item of a list. Like the other notifiers, it catches all of
        /// its errors, so a failed audit never changes the item's result.
        /// </summary>
        private void SendApplicationItemNotification(RequestReader request,
            string pk, string nAppName, string nRelPath,
            string nAppNumber, string nRepoID, string nBasePath,
            string nProdFamID, string nProdID, string nIndicationID,
            bool nActive)
        {
            try
            {
                // Instantiate data class
                DSEvent dsEvent = new DSEvent(request.DatastoreDB);
                DSEventDet dsEventDet = new DSEventDet(request.DatastoreDB);
                DSBASections dsBASections = new DSBASections(request.DatastoreDB);
                Dictionary<string, string> dictDSbasection = dsBASections.GetAllDataDictionary();

                DSRepository dsRepo = new DSRepository(request.DatastoreDB);
                DSProductFamily dsProdFam = new DSProductFamily(request.DatastoreDB);
                DSProduct dsProduct = new DSProduct(request.DatastoreDB);
                DSIndication dsIndication = new DSIndication(request.DatastoreDB);
                // These are loaded per item, so a batch of n items makes n sets of lookups.
                dsRepo = dsRepo.LoadRecord(nRepoID);
                dsProdFam = dsProdFam.LoadRecord(nProdFamID);
                dsProduct = dsProduct.LoadRecord(nProdID);
                dsIndication = dsIndication.LoadRecord(nIndicationID);

                // Instantiate class
                string eve_pk = TextOption.Get34BitGUID();
                string evename = "Add Application";

                try
                {
                    // Start database transaction
                    request.DatastoreDB.StartTransaction();

                    // Insert Event Summary Data
                    int instRecords = dsEvent.InsertRecord(eve_pk,
                        request.session.UserID, request.session.UserName,
                        request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, "Source Application", evename, "Administration",
                        nAppName, "Application", "General Information",
                        pk, string.Empty,
                        string.Empty, request.session.UserName);

                    // Insert property changed
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nAppName, "Application Name");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nRelPath, "Relative Path");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nAppNumber, "Application Number");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsRepo.RepoName, "Repository Path");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        nBasePath, "Physical Folder Name");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsProdFam.ProdFamilyName, "Product Family");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsProduct.ProdName, "Product");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        dsIndication.IndicationName, "Indication");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, string.Empty,
                        TextOption.GetTransText(nActive.ToString()), "Is Active");
                    // Commit database transaction
                    request.DatastoreDB.CommitTransaction();
                }
                catch
                {
                    // Rollback database transaction
                    request.DatastoreDB.RollbackTransaction();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes an "Edit Application" event comparing the record loaded before the edit with the
        /// values sent. Each pair goes through InsertEventProperty, so only fields that changed get
        /// detail rows. There is no repository row, because an edit keeps the stored repository.
        /// </summary>
        private void SendApplicationNotification(RequestReader request,
            DSApplication preAppVal, string pk, string nAppName,
            string nAppNumber, string nBasePath, string nProdFamID,
            string nProdID, string nIndicationID, bool nActive)
        {
            try
            {
                // Instantiate data class
                DSEvent dsEvent = new DSEvent(request.DatastoreDB);
                DSEventDet dsEventDet = new DSEventDet(request.DatastoreDB);
                DSBASections dsBASections = new DSBASections(request.DatastoreDB);
                Dictionary<string, string> dictDSbasection = dsBASections.GetAllDataDictionary();

                DSProductFamily dsProdFam = new DSProductFamily(request.DatastoreDB);
                DSProduct dsProduct = new DSProduct(request.DatastoreDB);
                DSIndication dsIndication = new DSIndication(request.DatastoreDB);
                // The new names are loaded from the ids that were sent.
                dsProdFam = dsProdFam.LoadRecord(nProdFamID);
                dsProduct = dsProduct.LoadRecord(nProdID);
                dsIndication = dsIndication.LoadRecord(nIndicationID);

                // The old names are loaded from the ids stored on preAppVal, so product family,
                // product and indication are compared name to name.
                DSProductFamily dsPPFam = dsProdFam.LoadRecord(preAppVal.PfID);
                DSProduct dsPProduct = dsProduct.LoadRecord(preAppVal.ProdID);
                DSIndication dsPIndication = dsIndication.LoadRecord(preAppVal.IndID);

                // Instantiate class
                string eve_pk = TextOption.Get34BitGUID();
                string evename = "Edit Application";

                try
                {
                    // Start database transaction
                    request.DatastoreDB.StartTransaction();

                    // Insert Event Summary Data
                    int instRecords = dsEvent.InsertRecord(eve_pk,
                        request.session.UserID, request.session.UserName,
                        request.session.IPAddress, request.session.SessionID,
                        DateTime.Now, DateTime.Now, "Source Application", evename, "Administration",
                        nAppName, "Application", "General Information",
                        pk, string.Empty,
                        string.Empty, request.session.UserName);

                    // Insert property changed
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, preAppVal.AppName, nAppName,
                        "Application Name");
                    // The old application number is stored under the label "Application Number",
                    // and the old relative path under "Relative Path".
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, preAppVal.AppNumber, nAppNumber,
                        "Application Number");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, preAppVal.RelPath, nBasePath,
                        "Relative Path");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, dsPPFam.ProdFamilyName,
                        dsProdFam.ProdFamilyName, "Product Family");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, dsPProduct.ProdName,
                        dsProduct.ProdName, "Product");
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName, dsPIndication.IndicationName,
                        dsIndication.IndicationName, "Indication");
                    // Both the old and the new flag pass through GetTransText before the
                    // comparison, so an unchanged flag writes no row.
                    this.InsertEventProperty(dsEventDet, eve_pk,
                        request.session.UserName,
                        TextOption.GetTransText(preAppVal.IsActive.ToString()),
                        TextOption.GetTransText(nActive.ToString()), "Is Active");
                    // Commit database transaction
                    request.DatastoreDB.CommitTransaction();
                }
                catch
                {
                    // Rollback database transaction
                    request.DatastoreDB.RollbackTransaction();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes a detail row only when the old and new text differ under TextEqualsWithCase.
        /// Example: an old value "" and a new value "App1" give a row, while "App1" and "App1" give
        /// none. Errors are caught here, so one failed row does not stop the rows after it.
        /// </summary>
        private void InsertEventProperty(DSEventDet dsEventDet,
            string pk, string sessionUserName, string apValue,
            string cmValue, string propName)
        {
            try
            {
                bool check = !TextOption.TextEqualsWithCase(apValue, cmValue);
                if (check)
                {
                    // Insert Event Property Changed
                    dsEventDet.InsertRecord(pk, propName,
                        apValue, cmValue, sessionUserName);
                }
            }
            catch
            {
            }
        }
    }
}
