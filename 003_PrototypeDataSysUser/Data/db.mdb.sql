-- The common database (Data/db.mdb): the tables read and written through request.CommonDB.

CREATE TABLE MSysQueries (Name TEXT(64) PRIMARY KEY, SQL TEXT NOT NULL);

CREATE TABLE SysUserActivity (ActivityID TEXT(64) PRIMARY KEY, UserID TEXT(64), StartTS DATETIME, EndTS DATETIME, LastActivityTS DATETIME,
    IPAddress TEXT(64), MachineID TEXT(255), IsActive TEXT(1), CreatedBy TEXT(255), CreatedTS DATETIME, ModifiedBy TEXT(255), ModifiedTS DATETIME);

CREATE TABLE SysUser (UserID TEXT(64) PRIMARY KEY, UserName TEXT(255) COLLATE NOCASE UNIQUE, Password TEXT(255), CreatedBy TEXT(255), CreatedTS DATETIME,
    ModifiedBy TEXT(255), ModifiedTS DATETIME);
-- The common sign-in's account (RequestVars.U_LOGIN_COMMON), which the code looks up and nothing
-- creates; its password is the checksum of the initial password the README names.
INSERT INTO SysUser (UserID, UserName, Password) VALUES ('SysAdmins', 'SysAdmins', '2de45e6d9af90416c5489dc5ca2c666d');

CREATE TABLE SysDatastore (DatastoreID TEXT(64) PRIMARY KEY, DatastoreName TEXT(255), DatastorePath MEMO, Comments MEMO, AuthMode TEXT(64),
    LdapServer TEXT(255), LdapPort TEXT(16), LdapContext TEXT(255), LdapAdminUser TEXT(255), IsActive TEXT(1), CreatedBy TEXT(255), CreatedTS DATETIME,
    ModifiedBy TEXT(255), ModifiedTS DATETIME);

CREATE TABLE Sys_PROP (PropID TEXT(64) PRIMARY KEY, PropName TEXT(255), PropValue MEMO, Category TEXT(255), CreatedTS DATETIME,
    CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));
