/*
 * Reads and writes system user accounts. Each instance holds one user's column values and can also
 * run stored procedures, through the IDatabase given to its constructor, that read, insert, edit,
 * delete or flag user rows. Reads go through GetTableDataRecord or GetTableData, and each returned
 * row becomes a fresh instance filled by ToRecord that shares the same database object. Writes
 * build a named parameter list, call Execute and return its integer result; the single-field
 * updates wrap this in a transaction and roll back on any exception. Two XML builders turn the
 * loaded users into result elements, one enriched with group membership from DSUserGroupMembers.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using System;
using System.Data;
using System.Collections.Generic;
using System.Xml;

namespace Prototype.Data.SysUser
{
    /// <summary>
    /// An instance made only to call the loaders can stay empty. Every loaded user is a separate
    /// new instance, so the caller's instance is never filled by Load, LoadAllUsers or
    /// LoadFromUserName.
    /// </summary>
    public class DSUser
    {
        /// <summary>
        /// The database object is kept for all later calls and handed on to every instance this
        /// class creates, so loaded records can run queries themselves.
        /// </summary>
        public DSUser(IDatabase databaseImpl)
        {
            database = databaseImpl;
        }

        /// <summary>
        /// Lookup key for Load, EditRecord and the update methods; lowercased and trimmed, it is
        /// also the key of GetUserDictionary and of the group-membership lookup in GetAllDataXML.
        /// </summary>
        public string UserID
        {
            get;set;
        }

        public string UserName
        {
            get; set;
        }

        public string Password
        {
            get; set;
        }

        public string FirstName
        {
            get; set;
        }

        public string LastName
        {
            get; set;
        }

        public string Email
        {
            get; set;
        }

        public string Phone
        {
            get; set;
        }

        public string Department
        {
            get; set;
        }

        public string Title
        {
            get; set;
        }

        public string Comments
        {
            get; set;
        }

        public bool IsActive
        {
            get; set;
        }

        public bool IsLocked
        {
            get; set;
        }

        public bool IsExpired
        {
            get; set;
        }

        /// <summary>
        /// Null when ToDateTimeObject yields no date for the stored value; set to the UTC time of
        /// the call by InsertRecord, UpdatePassword and UpdatePasswordChangedDate.
        /// </summary>
        public DateTime? PasswordDate
        {
            get; set;
        }

        /// <summary>
        /// Read back from the row by ToRecord; written as text by InsertRecord ("0") and by
        /// UpdatePasswordFailedCounter.
        /// </summary>
        public int PwdFailCounter
        {
            get; set;
        }

        /// <summary>
        /// The three module flags are combined into the Module attribute of GetAllDataXML, where
        /// View, Pub and Val map to the codes MTG, PRC and VAL.
        /// </summary>
        public bool IsModuleView
        {
            get; set;
        }

        public bool IsModulePub
        {
            get; set;
        }

        public bool IsModuleVal
        {
            get; set;
        }

        public string RoleID
        {
            get; set;
        }

        public string CreatedBy
        {
            get; set;
        }

        public DateTime? CreatedTS
        {
            get; set;
        }

        public string ModifiedBy
        {
            get; set;
        }

        public DateTime? ModifiedTS
        {
            get; set;
        }

        /// <summary>
        /// Shared with every DSUser created here; a null value makes every query method throw.
        /// </summary>
        IDatabase database = null;

        /// <summary>
        /// Returns a new, filled instance for the user, or null when the procedure returns no row;
        /// the current instance is left unchanged.
        /// </summary>
        public DSUser Load(string userID)
        {
            DSUser recordRef = null;
            string q = "usp_GetSysUserInfo";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@UserID", userID));
            DataRow dr = database.GetTableDataRecord(q, dbParams);

            if (dr != null)
            {
                recordRef = new DSUser(database);
                recordRef.ToRecord(dr);
            }

            return recordRef;
        }

        /// <summary>
        /// Runs the all-users procedure with an empty parameter list; a null table gives an empty
        /// list rather than null, so callers can loop without a check.
        /// </summary>
        public List<DSUser> LoadAllUsers()
        {
            List<DSUser> list = new List<DSUser>();
            string q = "usp_GetSysUserInfoAll";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            DataTable dt = database.GetTableData(q, dbParams);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    DSUser item = new DSUser(database);
                    item.ToRecord(dr);
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Maps each user's lowercased, trimmed UserID to UserName, for example " Admin " becomes
        /// "admin". Dictionary.Add throws ArgumentException if two rows normalise to the same key,
        /// so IDs that differ only by case or by surrounding spaces stop the whole call.
        /// </summary>
        public Dictionary<string, string> GetUserDictionary()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string q = "usp_GetSysUserInfoAll";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            DataTable dt = database.GetTableData(q, dbParams);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    DSUser item = new DSUser(database);
                    item.ToRecord(dr);
                    dic.Add(item.UserID.ToLower().Trim(), item.UserName);
                }
            }
            return dic;
        }

        /// <summary>
        /// Same contract as Load, but the row is found by user name: null when no row matches.
        /// </summary>
        public DSUser LoadFromUserName(string userName)
        {
            DSUser recordRef = null;
            string q = "usp_GetSysUserInfoFromUserName";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@UserName", userName));
            DataRow dr = database.GetTableDataRecord(q, dbParams);

            if (dr != null)
            {
                recordRef = new DSUser(database);
                recordRef.ToRecord(dr);
            }

            return recordRef;
        }



        /// <summary>
        /// Creates a user row whose PasswordDate, CreatedTS and ModifiedTS all carry the same UTC
        /// instant, so a new record shows no gap between creation and last change. The row starts
        /// with IsExpired "Y" and a fail counter of "0"; a later UpdatePassword is what clears the
        /// expired mark. createdUser fills both CreatedBy and ModifiedBy. No transaction is used,
        /// so database exceptions reach the caller.
        /// </summary>
        public int InsertRecord(string userID, string userName, string password, string firstName, string lastName, string email, string phone, string department, string title, string comments, bool isActive, string roleID, bool bPublisher, bool bValidator, bool bViewer, string createdUser)
        {
            DateTime dt = DateTime.UtcNow;
            string newUserOID = TextOption.Get34BitGUID();

            string q = "usp_InsertSysUser";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@UserID", userID));
            dbParams.Add(new DatabaseParameter("@UserName", userName));
            dbParams.Add(new DatabaseParameter("@Password", password));
            dbParams.Add(new DatabaseParameter("@FirstName", firstName));
            dbParams.Add(new DatabaseParameter("@LastName", lastName));
            dbParams.Add(new DatabaseParameter("@Email", email));
            dbParams.Add(new DatabaseParameter("@Phone", phone));
            dbParams.Add(new DatabaseParameter("@Department", department));
            dbParams.Add(new DatabaseParameter("@Title", title));
            dbParams.Add(new DatabaseParameter("@Comments", comments));
            // Bool arguments are stored as text produced by TextOption.GetStringFromBool; ToRecord
            // turns them back with GetBoolFromString, so the two helpers must stay in step.
            dbParams.Add(new DatabaseParameter("@IsActive", TextOption.GetStringFromBool(isActive)));
            dbParams.Add(new DatabaseParameter("@IsExpired", "Y"));
            dbParams.Add(new DatabaseParameter("@PasswordDate", dt, DatabaseParamType.IsDateTime));
            dbParams.Add(new DatabaseParameter("@PwdFailCounter", "0"));
            dbParams.Add(new DatabaseParameter("@RoleID", roleID));
            dbParams.Add(new DatabaseParameter("@IsModuleVal", TextOption.GetStringFromBool(bValidator)));
            dbParams.Add(new DatabaseParameter("@IsModulePub", TextOption.GetStringFromBool(bPublisher)));
            dbParams.Add(new DatabaseParameter("@IsModuleView", TextOption.GetStringFromBool(bViewer)));
            dbParams.Add(new DatabaseParameter("@CreatedTS", dt, DatabaseParamType.IsDateTime));
            dbParams.Add(new DatabaseParameter("@CreatedBy", createdUser));
            dbParams.Add(new DatabaseParameter("@ModifiedTS", dt, DatabaseParamType.IsDateTime));
            dbParams.Add(new DatabaseParameter("@ModifiedBy", createdUser));

            int result = database.Execute(q, dbParams);
            return result;
        }

        /// <summary>
        /// Updates every profile field except password, expiry, lock and fail counter, which have
        /// their own methods. createdUser is written as ModifiedBy, and ModifiedTS is the current
        /// UTC time. Exceptions propagate, because no transaction or catch is used.
        /// </summary>
        public int EditRecord(string userID, string userName, string firstName, string lastName, string email, string phone, string department, string title, string comments, bool isActive, string roleID, bool bPublisher, bool bValidator, bool bViewer, string createdUser)
        {
            DateTime dt = DateTime.UtcNow;

            string q = "usp_EditSysUser";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@UserName", userName));
            dbParams.Add(new DatabaseParameter("@FirstName", firstName));
            dbParams.Add(new DatabaseParameter("@LastName", lastName));
            dbParams.Add(new DatabaseParameter("@Email", email));
            dbParams.Add(new DatabaseParameter("@Phone", phone));
            dbParams.Add(new DatabaseParameter("@Department", department));
            dbParams.Add(new DatabaseParameter("@Title", title));
            dbParams.Add(new DatabaseParameter("@Comments", comments));
            dbParams.Add(new DatabaseParameter("@IsActive", TextOption.GetStringFromBool(isActive)));
            dbParams.Add(new DatabaseParameter("@RoleID", roleID));
            dbParams.Add(new DatabaseParameter("@IsModuleVal", TextOption.GetStringFromBool(bValidator)));
            dbParams.Add(new DatabaseParameter("@IsModulePub", TextOption.GetStringFromBool(bPublisher)));
            dbParams.Add(new DatabaseParameter("@IsModuleView", TextOption.GetStringFromBool(bViewer)));
            dbParams.Add(new DatabaseParameter("@ModifiedTS", dt, DatabaseParamType.IsDateTime));
            dbParams.Add(new DatabaseParameter("@ModifiedBy", createdUser));
            // The user ID is added last, after the SET values, as the key the procedure matches
            // on.
            dbParams.Add(new DatabaseParameter("@UserID", userID));

            int result = database.Execute(q, dbParams);
            return result;
        }

        /// <summary>
        /// Storing a new password also sets the user active, clears its expired mark and resets
        /// PasswordDate to the current UTC time.
        /// </summary>
        public int UpdatePassword(string userID, string password)
        {
            string q = "usp_UpdateSysUserPassword";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@Password", password));
            dbParams.Add(new DatabaseParameter("@IsActive", "Y"));
            dbParams.Add(new DatabaseParameter("@IsExpired", "N"));
            dbParams.Add(new DatabaseParameter("@PasswordDate", DateTime.UtcNow, DatabaseParamType.IsDateTime));
            dbParams.Add(new DatabaseParameter("@UserID", userID));

            int result = database.Execute(q, dbParams);
            return result;
        }

        /// <summary>
        /// Stores the caller's counter as text; incrementing or resetting it is up to the caller.
        /// If StartTransaction or Execute throws, the exception is swallowed after a rollback and 0
        /// is returned, so callers cannot tell a failure from a call that changed no rows.
        /// </summary>
        public int UpdatePasswordFailedCounter(string userID, int counter)
        {
            int result = 0;

            try
            {
                database.StartTransaction();
                string q = "usp_UpdateSysUserPwdFailCounter";
                List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
                dbParams.Add(new DatabaseParameter("@PwdFailCounter", counter.ToString()));
                dbParams.Add(new DatabaseParameter("@UserID", userID));
                result = database.Execute(q, dbParams);
                database.CommitTransaction();
            }
            catch (Exception)
            {
                database.RollbackTransaction();
            }

            return result;
        }

        /// <summary>
        /// Stamps PasswordDate with the current UTC time without touching the password or the
        /// active and expired flags. Failure handling is the same as in
        /// UpdatePasswordFailedCounter.
        /// </summary>
        public int UpdatePasswordChangedDate(string userID)
        {
            int result = 0;

            try
            {
                database.StartTransaction();
                string q = "usp_UpdateSysUserPasswordDate";
                List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
                dbParams.Add(new DatabaseParameter("@PasswordDate", DateTime.UtcNow, DatabaseParamType.IsDateTime));
                dbParams.Add(new DatabaseParameter("@UserID", userID));
                result = database.Execute(q, dbParams);
                database.CommitTransaction();
            }
            catch (Exception)
            {
                database.RollbackTransaction();
            }

            return result;
        }

        /// <summary>
        /// Sets IsLocked to "Y"; no method here clears it. An exception in the transactional block
        /// is swallowed after rollback, leaving the result at 0.
        /// </summary>
        public int UpdateAsLocked(string userID)
        {
            int result = 0;

            try
            {
                database.StartTransaction();
                string q = "usp_UpdateSysUserIsLocked";
                List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
                dbParams.Add(new DatabaseParameter("@IsLocked", "Y"));
                dbParams.Add(new DatabaseParameter("@UserID", userID));
                result = database.Execute(q, dbParams);
                database.CommitTransaction();
            }
            catch (Exception)
            {
                database.RollbackTransaction();
            }

            return result;
        }

        /// <summary>
        /// Sets IsExpired to "Y". UpdatePassword is the method that sets it back to "N". Errors are
        /// swallowed and rolled back as in the other flag updates.
        /// </summary>
        public int UpdateAsExpired(string userID)
        {
            int result = 0;

            try
            {
                database.StartTransaction();
                string q = "usp_UpdateSysUserIsExpired";
                List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
                dbParams.Add(new DatabaseParameter("@IsExpired", "Y"));
                dbParams.Add(new DatabaseParameter("@UserID", userID));
                result = database.Execute(q, dbParams);
                database.CommitTransaction();
            }
            catch (Exception)
            {
                database.RollbackTransaction();
            }

            return result;
        }

        /// <summary>
        /// Deletes by user ID with no transaction; the return value is whatever Execute reports,
        /// and exceptions propagate.
        /// </summary>
        public int DeleteRecord(string userID)
        {
            DateTime dt = DateTime.UtcNow;

            string q = "usp_DeleteSysUser";
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@UserID", userID));

            int result = database.Execute(q, dbParams);
            return result;
        }

        /// <summary>
        /// Requires every column read below to exist in the row, because the DataRow indexer throws
        /// ArgumentException for an unknown column name, so each stored procedure feeding this
        /// method must return all of them. A database NULL arrives as DBNull.Value rather than
        /// null, and its ToString() is an empty string, so null text columns become empty strings.
        /// </summary>
        void ToRecord(DataRow dr)
        {
            UserID = ((dr["UserID"] == null) ? string.Empty : dr["UserID"].ToString()) ?? string.Empty;
            UserName = ((dr["UserName"] == null) ? string.Empty : dr["UserName"].ToString()) ?? string.Empty;
            Password = ((dr["Password"] == null) ? string.Empty : dr["Password"].ToString()) ?? string.Empty;
            FirstName = ((dr["FirstName"] == null) ? string.Empty : dr["FirstName"].ToString()) ?? string.Empty;
            LastName = ((dr["LastName"] == null) ? string.Empty : dr["LastName"].ToString()) ?? string.Empty;
            Title = ((dr["Title"] == null) ? string.Empty : dr["Title"].ToString()) ?? string.Empty;
            Email = ((dr["Email"] == null) ? string.Empty : dr["Email"].ToString()) ?? string.Empty;
            Phone = ((dr["Phone"] == null) ? string.Empty : dr["Phone"].ToString()) ?? string.Empty;
            Department = ((dr["Department"] == null) ? string.Empty : dr["Department"].ToString()) ?? string.Empty;
            Comments = ((dr["Comments"] == null) ? string.Empty : dr["Comments"].ToString()) ?? string.Empty;
            // Empty text from a NULL column is passed straight to GetBoolFromString, so that
            // helper decides what NULL flags mean.
            IsActive = Prototype.Business.Model.Lib.TextOption.GetBoolFromString((dr["IsActive"] == null) ? string.Empty : dr["IsActive"].ToString());
            IsLocked = Prototype.Business.Model.Lib.TextOption.GetBoolFromString((dr["IsLocked"] == null) ? string.Empty : dr["IsLocked"].ToString());
            IsExpired = Prototype.Business.Model.Lib.TextOption.GetBoolFromString((dr["IsExpired"] == null) ? string.Empty : dr["IsExpired"].ToString());
            // Dates go through the database object's own parser, so the text form produced by
            // ToString() must be one it accepts; the same holds for CreatedTS and ModifiedTS.
            PasswordDate = database.ToDateTimeObject((dr["PasswordDate"] == null) ? string.Empty : dr["PasswordDate"].ToString());
            // The column must hold an integer: a NULL becomes an empty string, and int.Parse
            // throws FormatException on it, which aborts the whole load.
            PwdFailCounter = int.Parse((dr["PwdFailCounter"] == null) ? string.Empty : dr["PwdFailCounter"].ToString());
            IsModuleView = Prototype.Business.Model.Lib.TextOption.GetBoolFromString((dr["IsModuleView"] == null) ? string.Empty : dr["IsModuleView"].ToString());
            IsModulePub = Prototype.Business.Model.Lib.TextOption.GetBoolFromString((dr["IsModulePub"] == null) ? string.Empty : dr["IsModulePub"].ToString());
            IsModuleVal = Prototype.Business.Model.Lib.TextOption.GetBoolFromString((dr["IsModuleVal"] == null) ? string.Empty : dr["IsModuleVal"].ToString());
            RoleID = ((dr["RoleID"] == null) ? string.Empty : dr["RoleID"].ToString()) ?? string.Empty;
            CreatedBy = ((dr["CreatedBy"] == null) ? string.Empty : dr["CreatedBy"].ToString()) ?? string.Empty;
            ModifiedBy = ((dr["ModifiedBy"] == null) ? string.Empty : dr["ModifiedBy"].ToString()) ?? string.Empty;
            CreatedTS = database.ToDateTimeObject((dr["CreatedTS"] == null) ? string.Empty : dr["CreatedTS"].ToString());
            ModifiedTS = database.ToDateTimeObject((dr["ModifiedTS"] == null) ? string.Empty : dr["ModifiedTS"].ToString());
        }

        /// <summary>
        /// Looks up one fixed user name and returns it in a one-item list. If that user does not
        /// exist, LoadFromUserName returns null and the list holds a single null entry instead of
        /// being empty.
        /// </summary>
        public List<DSUser> GetAdministratorList()
        {
            List<DSUser> list = new List<DSUser>();
            DSUser recordRef = LoadFromUserName("uyumadmin");
            list.Add(recordRef);
            return list;
        }

        /// <summary>
        /// Builds one result element per user, inactive users included. Group names come from one
        /// dictionary lookup per user instead of a query per user, because GetMemberListByUsers is
        /// called once before the loop.
        /// </summary>
        public string GetAllDataXML()
        {
            List<DSUser> list = LoadAllUsers();
            XmlDocument doc = XMLQuery.GetInitXmlDoc();

            DSUserGroupMembers dsGroupMembers = new DSUserGroupMembers(this.database);
            // Keys are looked up below with the same ToLower().Trim() normalisation used in
            // GetUserDictionary, so this dictionary is expected to use lowercased, trimmed user
            // IDs too.
            Dictionary<string, string> dicGroupMembers = dsGroupMembers.GetMemberListByUsers();

            for (int i = 0; i < list.Count; i++)
            {
                DSUser item = list[i];
                XmlNode node = doc.CreateElement("result");
                XMLQuery.SetAttribute(node, "AdminUserId", item.UserID);
                XMLQuery.SetAttribute(node, "UserName", item.UserName);
                XMLQuery.SetAttribute(node, "FirstName", item.FirstName);
                XMLQuery.SetAttribute(node, "LastName", item.LastName);
                XMLQuery.SetAttribute(node, "Title", item.Title);
                XMLQuery.SetAttribute(node, "Comments", item.Comments);
                XMLQuery.SetAttribute(node, "Phone", item.Phone);
                XMLQuery.SetAttribute(node, "Department", item.Department);
                XMLQuery.SetAttribute(node, "Email", item.Email);
                // UserRecord reads the role under "Password".
                XMLQuery.SetAttribute(node, "Password", item.RoleID);
                // bool.ToString() writes "True" or "False", not the stored flag text.
                XMLQuery.SetAttribute(node, "Active", item.IsActive.ToString());
                XMLQuery.SetAttribute(node, "Locked", item.IsLocked.ToString());

                // Builds a comma-separated list of module codes in View, Pub, Val order. A user
                // with all three flags gets "ALL" instead of the list, and a user with none gets
                // an empty string.
                string moduleAccess = string.Empty;
                if (item.IsModuleView) { moduleAccess = "MTG, "; }
                if (item.IsModulePub) { moduleAccess = moduleAccess + "PRC, "; }
                if (item.IsModuleVal) { moduleAccess = moduleAccess + "VAL, "; }
                if (item.IsModuleView && item.IsModulePub && item.IsModuleVal)
                {
                    moduleAccess = "ALL";
                }
                moduleAccess = moduleAccess.Trim(',').Trim();
                XMLQuery.SetAttribute(node, "Module", moduleAccess);


                // Users without group entries get an empty string. Otherwise stray pipes at either
                // end are removed and exactly one is added on each side, so "a|b|" becomes
                // "|a|b|", which lets a consumer match a whole name by searching for "|name|".
                string groups = string.Empty;
                string itemKey = item.UserID.ToLower().Trim();
                if (dicGroupMembers.ContainsKey(itemKey) == true)
                {
                    groups = dicGroupMembers[itemKey];
                    groups = groups.Trim('|');
                    groups = "|" + groups + "|";
                }

                XMLQuery.SetAttribute(node, "RoleListText", groups);

                doc.DocumentElement.AppendChild(node);
            }

            string xml = doc.OuterXml;
            return xml;

        }

        /// <summary>
        /// Returns only users whose IsActive is true, each as a result element with userID and
        /// userName attributes; the attribute names are lowercase here, unlike in GetAllDataXML.
        /// </summary>
        public string GetAllActiveUserNameXML()
        {
            List<DSUser> list = LoadAllUsers();
            XmlDocument doc = XMLQuery.GetInitXmlDoc();
            for (int i = 0; i < list.Count; i++)
            {
                DSUser item = list[i];
                if (item.IsActive == false) { continue; }
                XmlNode node = doc.CreateElement("result");
                XMLQuery.SetAttribute(node, "userID", item.UserID);
                XMLQuery.SetAttribute(node, "userName", item.UserName);
                doc.DocumentElement.AppendChild(node);
            }

            string xml = doc.OuterXml;
            return xml;
        }




    }
}
