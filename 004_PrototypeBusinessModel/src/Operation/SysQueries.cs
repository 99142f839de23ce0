namespace Prototype.Business.Model.Operation
{
    /// <summary>
    /// The SQL of the application records. Parameters are bound by position, so each query takes
    /// them in the order its caller adds them.
    /// </summary>
    public static class SysQueries
    {
        public static string GetApplicationQuery()
        {
            return "SELECT * FROM [Sys_APP]";
        }

        public static string GetApplicationByIDQuery()
        {
            return "SELECT * FROM [Sys_APP] WHERE AppID = @appid";
        }

        public static string InsertApplicationQuery()
        {
            return "INSERT INTO [Sys_APP] (AppID, AppName, AppNumber, Region, RepoID, RelPath, PfID, ProdID, IndID, IsActive, IsObjectWrite, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy, Notes) " +
                   "VALUES (@appid, @appname, @appnumber, @region, @repoid, @relpath, @pfid, @prodid, @indid, @isactive, @isobjectWrite, @createdts, @createduser, @lastmodifiedts, @lastmodifieduser, @notes)";
        }

        public static string EditApplicationQuery()
        {
            return "UPDATE [Sys_APP] SET AppName = @appname, AppNumber = @appnumber, RelPath = @relpath, PfID = @pfid, ProdID = @prodid, IndID = @indid, IsActive = @isactive, " +
                   "ModifiedTS = @lastmodifiedts, ModifiedBy = @lastmodifieduser, Notes = @notes WHERE AppID = @appid";
        }

        public static string UpdateSecurityPolicyQuery()
        {
            return "UPDATE [Sys_APP] SET IsAllowRule = @isallowrule, ModifiedTS = @lastmodifiedts, ModifiedBy = @lastmodifieduser WHERE AppID = @appid";
        }

        public static string UpdateWriteablePolicyQuery()
        {
            return "UPDATE [Sys_APP] SET IsObjectWrite = @isobjectWrite, ModifiedTS = @lastmodifiedts, ModifiedBy = @lastmodifieduser WHERE AppID = @appid";
        }

        public static string DeleteApplicationQuery()
        {
            return "DELETE FROM [Sys_APP] WHERE AppID = @appid";
        }

        public static string GetAppUsersQuery()
        {
            return "SELECT * FROM [Sys_APPUSERS]";
        }

        public static string GetAppUsersByUserQuery()
        {
            return "SELECT * FROM [Sys_APPUSERS] WHERE UserID = @userid";
        }

        public static string GetAppUsersByApplicationQuery()
        {
            return "SELECT * FROM [Sys_APPUSERS] WHERE AppID = @appid";
        }

        public static string DeleteAppUsersByAppIDQuery()
        {
            return "DELETE FROM [Sys_APPUSERS] WHERE AppID = @appid";
        }

        public static string InsertAppUsersQuery()
        {
            return "INSERT INTO [Sys_APPUSERS] (MapID, UserID, AppID, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) " +
                   "VALUES (@mapid, @userid, @appid, @createdts, @createduser, @lastmodifiedts, @lastmodifieduser)";
        }
    }
}
