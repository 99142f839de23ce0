namespace Prototype.Business.Model.Operation
{
    /// <summary>Table and column names of the application records (DSApplication, DSAppUsers).</summary>
    public static class AppConstants
    {
        public static class Application
        {
            public const string TABLE_NAME = "Sys_APP";
            public const string COL_APPID = "AppID";
            public const string COL_APPNAME = "AppName";
            public const string COL_APPNUMBER = "AppNumber";
            public const string COL_REGION = "Region";
            public const string COL_REPOID = "RepoID";
            public const string COL_RELPATH = "RelPath";
            public const string COL_PFID = "PfID";
            public const string COL_PRODID = "ProdID";
            public const string COL_INDID = "IndID";
            public const string COL_ISACTIVE = "IsActive";
            public const string COL_ISALLOWRULE = "IsAllowRule";
            public const string COL_PUBLISHEDIT = "IsObjectWrite";
            public const string COL_NOTES = "Notes";
            public const string COL_CREATEDTS = "CreatedTS";
            public const string COL_CREATEDUSER = "CreatedBy";
            public const string COL_LASTMODIFIEDTS = "ModifiedTS";
            public const string COL_LASTMODIFIEDUSER = "ModifiedBy";
        }

        public static class AppUsers
        {
            public const string TABLE_NAME = "Sys_APPUSERS";
            public const string COL_MAPID = "MapID";
            public const string COL_USERID = "UserID";
            public const string COL_APPID = "AppID";
            public const string COL_CREATEDTS = "CreatedTS";
            public const string COL_CREATEDUSER = "CreatedBy";
            public const string COL_LASTMODIFIEDTS = "ModifiedTS";
            public const string COL_LASTMODIFIEDUSER = "ModifiedBy";
        }
    }
}
