-- The common database (Data/db.mdb): the tables read and written through request.CommonDB.

CREATE TABLE MSysQueries (Name TEXT(64) PRIMARY KEY, SQL TEXT NOT NULL);

CREATE TABLE SysUserActivity (ActivityID TEXT(64) PRIMARY KEY, UserID TEXT(64), StartTS DATETIME, EndTS DATETIME, LastActivityTS DATETIME,
    IPAddress TEXT(64), MachineID TEXT(255), IsActive TEXT(1), CreatedBy TEXT(255), CreatedTS DATETIME, ModifiedBy TEXT(255), ModifiedTS DATETIME);
