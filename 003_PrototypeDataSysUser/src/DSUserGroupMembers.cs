/*
 * Reads and writes the user-to-group mapping table, with each instance serving both as one mapped
 * row and as the object that runs the queries. Each loader runs a SELECT through the IDatabase
 * given to the constructor, creates a new instance per returned row that shares that same
 * IDatabase, and fills it through PopulateModelFromRow. GetMemberListByUsers and GetUserMemberList
 * build pipe-joined strings on top of those loaders. InsertRecord tries an UPDATE first and falls
 * back to an INSERT, and the two delete methods remove every mapping row of one group or one user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Data;


namespace Prototype.Data.SysUser
{
  public class DSUserGroupMembers
  {
    public DSUserGroupMembers(IDatabase databaseImpl)
    {
      dbImpl = databaseImpl;
    }

    #region Properties

    public string GroupID { get; set; }
    public string MapID { get; set; }
    public string UserID { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? CreatedTS { get; set; }
    public string ModifiedBy { get; set; }
    public DateTime? ModifiedTS { get; set; }

    #endregion

    /// <summary>
    /// Maps each lower-cased, trimmed user id to its lower-cased group ids joined by '|'. For
    /// example, rows (U1, G1) and ("u1 ", G2) both land under "u1" and yield "g1|g2". A duplicated
    /// mapping row repeats its group in the string.
    /// </summary>
    public Dictionary<string, string> GetMemberListByUsers()
    {
      Dictionary<string, string> cl = new Dictionary<string, string>();

      List<DSUserGroupMembers> l = LoadAllRecords();
      for (int x = 0; x < l.Count; x++)
      {
        DSUserGroupMembers gm = l[x];

        // IIF in the query and PopulateModelFromRow make UserID and GroupID empty strings
        // rather than null, so ToLower cannot throw here. A row with no user therefore collects
        // under the key "".
        string user = gm.UserID.ToLower().Trim();
        string grps = gm.GroupID.ToLower().Trim();

        if (!cl.ContainsKey(user))
        {
          cl.Add(user, grps);
        }
        else
        {
          string t  = cl[user];
          t = t + "|" + grps.Trim();
          cl.Remove(user);
          cl.Add(user, t);
        }
      }
      return cl;
    }

    /// <summary>
    /// Returns an empty list, never null, when GetTableData yields null or no rows, so callers can
    /// loop without a check.
    /// </summary>
    public List<DSUserGroupMembers> LoadAllRecords()
    {
      List<DSUserGroupMembers> ml = new List<DSUserGroupMembers>();
      List<DatabaseParameter> pl = new List<DatabaseParameter>();

      // Every column is wrapped in IIF so a NULL reads as ''. The timestamp columns therefore
      // also arrive as '' when unset, which ToDateTimeObject must handle.
      string sql = @"SELECT 
                          IIF(GroupID IS NULL,'',GroupID) AS GRPID,
                          IIF(UserID IS NULL,'',UserID) AS USRID,
                          IIF(MapID IS NULL,'',MapID) AS MAPID,
                          IIF(CreatedBy IS NULL,'',CreatedBy) AS CRTBY,
                          IIF(CreatedTS IS NULL,'',CreatedTS) AS CRTTS,
                          IIF(ModifiedBy IS NULL,'',ModifiedBy) AS MODBY,
                          IIF(ModifiedTS IS NULL,'',ModifiedTS) AS MODTS
                        FROM prototype_tbl_sys_user_map";

      DataTable dt = dbImpl.GetTableData(sql, pl);
      if (dt != null)
      {
        for (int x = 0; x < dt.Rows.Count; x++)
        {
          DataRow row= dt.Rows[x];
          // The new instance gets the same dbImpl, which PopulateModelFromRow needs for
          // ToDateTimeObject.
          DSUserGroupMembers dm = new DSUserGroupMembers(dbImpl);
          dm.PopulateModelFromRow(row);
          ml.Add(dm);
        }
      }
      return ml;
    }

    /// <summary>
    /// Uses the same column aliases as LoadAllRecords because PopulateModelFromRow reads them by
    /// name. Only rows of the given group are returned.
    /// </summary>
    public List<DSUserGroupMembers> LoadRecordByGroupID(string groupID)
    {
      List<DSUserGroupMembers> ml = new List<DSUserGroupMembers>();
      List<DatabaseParameter> pl = new List<DatabaseParameter>();

      string sql = @"SELECT 
                          IIF(GroupID IS NULL,'',GroupID) AS GRPID,
                          IIF(UserID IS NULL,'',UserID) AS USRID,
                          IIF(MapID IS NULL,'',MapID) AS MAPID,
                          IIF(CreatedBy IS NULL,'',CreatedBy) AS CRTBY,
                          IIF(CreatedTS IS NULL,'',CreatedTS) AS CRTTS,
                          IIF(ModifiedBy IS NULL,'',ModifiedBy) AS MODBY,
                          IIF(ModifiedTS IS NULL,'',ModifiedTS) AS MODTS
                        FROM prototype_tbl_sys_user_map
                        WHERE GroupID = @GRPID";

      // The name must match the @GRPID placeholder in the query above.
      pl.Add(new DatabaseParameter("@GRPID", groupID));

      DataTable dt = dbImpl.GetTableData(sql, pl);
      if (dt != null)
      {
        for (int x = 0; x < dt.Rows.Count; x++)
        {
          DataRow row= dt.Rows[x];
          DSUserGroupMembers dm = new DSUserGroupMembers(dbImpl);
          dm.PopulateModelFromRow(row);
          ml.Add(dm);
        }
      }
      return ml;
    }

    /// <summary>
    /// UserID is compared as given, with no lower-casing, so whether "U1" matches "u1" depends on
    /// the database's comparison.
    /// </summary>
    public List<DSUserGroupMembers> LoadRecordByUserID(string userID)
    {
      List<DSUserGroupMembers> ml = new List<DSUserGroupMembers>();
      List<DatabaseParameter> pl = new List<DatabaseParameter>();

      string sql = @"SELECT 
                          IIF(GroupID IS NULL,'',GroupID) AS GRPID,
                          IIF(UserID IS NULL,'',UserID) AS USRID,
                          IIF(MapID IS NULL,'',MapID) AS MAPID,
                          IIF(CreatedBy IS NULL,'',CreatedBy) AS CRTBY,
                          IIF(CreatedTS IS NULL,'',CreatedTS) AS CRTTS,
                          IIF(ModifiedBy IS NULL,'',ModifiedBy) AS MODBY,
                          IIF(ModifiedTS IS NULL,'',ModifiedTS) AS MODTS
                        FROM prototype_tbl_sys_user_map
                        WHERE UserID = @USRID";

      pl.Add(new DatabaseParameter("@USRID", userID));

      DataTable dt = dbImpl.GetTableData(sql, pl);
      if (dt != null)
      {
        for (int x = 0; x < dt.Rows.Count; x++)
        {
          DataRow row= dt.Rows[x];
          DSUserGroupMembers dm = new DSUserGroupMembers(dbImpl);
          dm.PopulateModelFromRow(row);
          ml.Add(dm);
        }
      }
      return ml;
    }

    /// <summary>
    /// Removes every mapping row of the group and passes on the int that Execute returns unchanged.
    /// </summary>
    public int DeleteByGroupID(string groupID)
    {
      List<DatabaseParameter> pl = new List<DatabaseParameter>();

      string sql = @"DELETE FROM prototype_tbl_sys_user_map
                        WHERE GroupID = @GRPID";

      pl.Add(new DatabaseParameter("@GRPID", groupID));

      int row = dbImpl.Execute(sql, pl);
      return row;
    }

    /// <summary>
    /// Same as DeleteByGroupID, but filtered on UserID.
    /// </summary>
    public int DeleteByUserID(string userID)
    {
      List<DatabaseParameter> pl = new List<DatabaseParameter>();

      string sql = @"DELETE FROM prototype_tbl_sys_user_map
                        WHERE UserID = @USRID";

      pl.Add(new DatabaseParameter("@USRID", userID));

      int row = dbImpl.Execute(sql, pl);
      return row;
    }

    public int InsertRecord(string groupID, string userID, string createdUser)
    {

      // One timestamp is shared by both statements, so whichever one runs writes the same value.
      DateTime serverNow = DateTime.Now.ToUniversalTime();

      string sql = @"INSERT INTO prototype_tbl_sys_user_map (                          
                            MapID,
                            GroupID,
                            UserID,
                            CreatedTS,
                            CreatedBy )
                          VALUES(
                            @MAPID,
                            @GRPID,
                            @USRID,
                            @CRTTS,
                            @CRTBY)";
      // Access has no ON DUPLICATE KEY UPDATE: the user's row in the group is updated, and the row
      // is inserted when there is none.
      string update = @"UPDATE prototype_tbl_sys_user_map SET
                          CreatedTS=@CRTTS1,
                          CreatedBy=@CRTBY1 WHERE GroupID=@GRPID AND UserID=@USRID";

      List<DatabaseParameter> pl = new List<DatabaseParameter>();

      // A new MapID is made on each call but is used only if the INSERT runs. An updated row keeps
      // its existing MapID.
      pl.Add(new DatabaseParameter("@MAPID", TextOption.Get34BitGUID()));
      pl.Add(new DatabaseParameter("@GRPID", groupID));
      pl.Add(new DatabaseParameter("@USRID", userID));
      pl.Add(new DatabaseParameter("@CRTTS", serverNow, DatabaseParamType.TIME));
      pl.Add(new DatabaseParameter("@CRTBY", createdUser));

      // The UPDATE has its own list, with entries in the same order as its placeholders (CRTTS1,
      // CRTBY1, GRPID, USRID). Keep that order if IDatabase binds parameters by position.
      List<DatabaseParameter> ul = new List<DatabaseParameter>();
      ul.Add(new DatabaseParameter("@CRTTS1", serverNow, DatabaseParamType.TIME));
      ul.Add(new DatabaseParameter("@CRTBY1", createdUser));
      ul.Add(new DatabaseParameter("@GRPID", groupID));
      ul.Add(new DatabaseParameter("@USRID", userID));

      int affectedRows = dbImpl.Execute(update, ul);
      // Only when no row matched the group and user pair is a new row inserted. If several rows
      // match, all of them are updated and the count can exceed 1.
      if (affectedRows == 0)
      {
        affectedRows = dbImpl.Execute(sql, pl);
      }
      return affectedRows;
      
    }

    /// <summary>
    /// Every alias must exist in the row, or the indexer throws. A DBNull value turns into ""
    /// through ToString, and ?? covers a null reference, so the string properties are never null.
    /// </summary>
    private void PopulateModelFromRow(DataRow row)
    {
      GroupID = (row["GRPID"]?.ToString() ?? string.Empty);
      UserID = (row["USRID"]?.ToString() ?? string.Empty);
      MapID = (row["MAPID"]?.ToString() ?? string.Empty);
      CreatedBy = (row["CRTBY"]?.ToString() ?? string.Empty);
      ModifiedBy = (row["MODBY"]?.ToString() ?? string.Empty);
      CreatedTS = dbImpl.ToDateTimeObject(row["CRTTS"]?.ToString() ?? string.Empty);
      ModifiedTS = dbImpl.ToDateTimeObject(row["MODTS"]?.ToString() ?? string.Empty);
    }

    #region Members
    /// <summary>
    /// Set once by the constructor and handed on to every instance the loaders create.
    /// </summary>
    IDatabase dbImpl = null;
    #endregion

    /// <summary>
    /// Builds a pipe-wrapped list of the group's user ids, for example "A" and "B" become "|A|B",
    /// then "A|B", then "a|b", and finally "|a|b|". Because the list starts and ends with '|', a
    /// whole id can be found by searching for "|id|". A group with no rows gives "".
    /// </summary>
    public string GetUserMemberList(string groupID)
    {
      string data = string.Empty;

      List<DSUserGroupMembers> ml = LoadRecordByGroupID(groupID);
      for (int x = 0; x < ml.Count; x++)
      {
        DSUserGroupMembers ug = ml[x];
        data = data + "|" + ug.UserID;
      }

      data = data.Trim(('|'));
      // Only whitespace around the whole string is trimmed, and ids inside keep any spaces they
      // have.
      data = data.Trim().ToLower();
      if (data.Length > 0)
      {
        data = "|" + data + "|";
      }
      return data;
    }

  }

}
