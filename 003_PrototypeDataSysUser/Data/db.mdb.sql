-- The common database (Data/db.mdb): the tables read and written through request.CommonDB.

CREATE TABLE MSysQueries (Name TEXT(64) PRIMARY KEY, SQL TEXT NOT NULL);

CREATE TABLE SysUserActivity (ActivityID TEXT(64) PRIMARY KEY, UserID TEXT(64), StartTS DATETIME, EndTS DATETIME, LastActivityTS DATETIME,
    IPAddress TEXT(64), MachineID TEXT(255), IsActive TEXT(1), CreatedBy TEXT(255), CreatedTS DATETIME, ModifiedBy TEXT(255), ModifiedTS DATETIME);

CREATE TABLE SysUser (UserID TEXT(64) PRIMARY KEY, UserName TEXT(255) COLLATE NOCASE UNIQUE, Password TEXT(255), CreatedBy TEXT(255), CreatedTS DATETIME,
    ModifiedBy TEXT(255), ModifiedTS DATETIME);

CREATE TABLE SysDatastore (DatastoreID TEXT(64) PRIMARY KEY, DatastoreName TEXT(255), DatastorePath MEMO, Comments MEMO, AuthMode TEXT(64),
    LdapServer TEXT(255), LdapPort TEXT(16), LdapContext TEXT(255), LdapAdminUser TEXT(255), IsActive TEXT(1), CreatedBy TEXT(255), CreatedTS DATETIME,
    ModifiedBy TEXT(255), ModifiedTS DATETIME);

CREATE TABLE Sys_PROP (PropID TEXT(64) PRIMARY KEY, PropName TEXT(255), PropValue MEMO, Category TEXT(255), CreatedTS DATETIME,
    CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));
