/*
 * Reads and writes per-user name and value settings, with each instance being one settings row as
 * well as the object that runs the queries. LoadAllSettingsByUser loads all of one user's rows
 * into new instances that share the constructor's IDatabase and are filled by
 * PopulateModelFromRow. InsertRecord writes one setting keyed by user and property name, updating
 * it first and inserting only when the update touched no rows. DeleteEntriesByID removes all of a
 * user's settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Data;


namespace Prototype.Data.SysUser
{

  public class DSUserSettings
  {

    public DSUserSettings(IDatabase databaseImpl)
    {
      dbImpl = databaseImpl;
    }

    #region Properties

    public string PropID { get; set; }
    public string PropName { get; set; }
    public string PropValue { get; set; }
    public string UserID { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? CreatedTS { get; set; }
    public string ModifiedBy { get; set; }
    public DateTime? ModifiedTS { get; set; }

    #endregion

    /// <summary>
    /// Returns an empty list, never null, when the user has no settings or GetTableData yields
    /// null.
    /// </summary>
    public List<DSUserSettings> LoadAllSettingsByUser(string userID)
    {
      List<DSUserSettings> ml = new List<DSUserSettings>();

      // IIF turns NULL columns, timestamps included, into '', so every string property is
      // non-null after PopulateModelFromRow.
      string sql = @"SELECT
                          IIF(PropID IS NULL, '', PropID) AS PROID,
                          IIF(PropName IS NULL, '', PropName) AS PRONM,
                          IIF(PropValue IS NULL, '', PropValue) AS PROVN,
                          IIF(UserID IS NULL, '', UserID) AS USRID,
                          IIF(CreatedBy IS NULL, '', CreatedBy) AS CRTBY,
                          IIF(ModifiedBy IS NULL, '', ModifiedBy) AS MODBY,
                          IIF(CreatedTS IS NULL, '', CreatedTS) AS CRTTS,
                          IIF(ModifiedTS IS NULL, '', ModifiedTS) AS MODTS
                        FROM prototype_tbl_sys_user_settings
                        WHERE UserID = @PRONM";

      List<DatabaseParameter> pl = new List<DatabaseParameter>();

      // The user id is bound under the placeholder @PRONM, so this entry's name must match the
      // WHERE clause, not the PropName column.
      pl.Add(new DatabaseParameter("@PRONM", userID));

      DataTable dt = dbImpl.GetTableData(sql, pl);
      if (dt != null)
      {
        for (int x = 0; x < dt.Rows.Count; x++)
        {
          DataRow row = dt.Rows[x];
          // Each row gets its own instance, which shares dbImpl so that ToDateTimeObject can
          // convert its timestamps.
          DSUserSettings us = new DSUserSettings(dbImpl);
          us.PopulateModelFromRow(row);
          ml.Add(us);
        }
      }
      return ml;
    }

    /// <summary>
    /// Reads columns by the aliases in the SELECT, so an alias renamed there without this being
    /// changed makes the indexer throw. ToDateTimeObject receives "" for an unset timestamp.
    /// </summary>
    private void PopulateModelFromRow(DataRow row)
    {
      PropID = (row["PROID"]?.ToString() ?? string.Empty);
      PropName = (row["PRONM"]?.ToString() ?? string.Empty);
      PropValue = (row["PROVN"]?.ToString() ?? string.Empty);

      UserID = (row["USRID"]?.ToString() ?? string.Empty);
      CreatedBy = (row["CRTBY"]?.ToString() ?? string.Empty);
      ModifiedBy = (row["MODBY"]?.ToString() ?? string.Empty);
      CreatedTS = dbImpl.ToDateTimeObject(row["CRTTS"]?.ToString() ?? string.Empty);
      ModifiedTS = dbImpl.ToDateTimeObject(row["MODTS"]?.ToString() ?? string.Empty);
    }

    /// <summary>
    /// Deletes every settings row of the user and returns the int that Execute reports.
    /// </summary>
    public int DeleteEntriesByID(string userID)
    {
      DateTime serverTime = DateTime.Now.ToUniversalTime();

      string propID = TextOption.Get34BitGUID();

      string sql = @"
                      DELETE FROM prototype_tbl_sys_user_settings WHERE UserID = @USRID ";

      List<DatabaseParameter> pl = new List<DatabaseParameter>();

      pl.Add(new DatabaseParameter("@USRID", userID));

      int affectedRowCount = dbImpl.Execute(sql, pl);
      return affectedRowCount;
    }

    /// <summary>
    /// Updates the value and overwrites CreatedTS and CreatedBy when the user already has a setting
    /// of that name. Otherwise it inserts a row with a new PropID. Neither statement writes
    /// ModifiedTS or ModifiedBy.
    /// </summary>
    public int InsertRecord(string userID, string propName,string propValue, string category, string createdUser)
    {

      DateTime serverTime = DateTime.Now.ToUniversalTime();

      string propID = TextOption.Get34BitGUID();

      string sql = @"INSERT INTO prototype_tbl_sys_user_settings
                        (
                        PropID,
                        UserID,
                        PropName,
                        PropValue,
                        CreatedTS,
                        CreatedBy) VALUES (
                        @PROID,
                        @USRID,
                        @PRONM,
                        @PROVN,
                        @CRTTS,
                        @CRTBY)";
      // Access has no ON DUPLICATE KEY UPDATE: the user's setting of that name is updated, and
      // inserted when there is none.
      string update = @"UPDATE prototype_tbl_sys_user_settings SET
                        PropValue=@PROVN,
                        CreatedTS=@CRTTS1,
                        CreatedBy=@CRTBY1 WHERE UserID=@USRID AND PropName=@PRONM";

      List<DatabaseParameter> pl = new List<DatabaseParameter>();

      pl.Add(new DatabaseParameter("@PROID", propID));
      pl.Add(new DatabaseParameter("@USRID", userID));
      pl.Add(new DatabaseParameter("@PRONM", propName));
      pl.Add(new DatabaseParameter("@PROVN", propValue));
      pl.Add(new DatabaseParameter("@CRTTS", serverTime, DatabaseParamType.TIME));
      pl.Add(new DatabaseParameter("@CRTBY", createdUser));

      // The entries follow the UPDATE's placeholder order (PROVN, CRTTS1, CRTBY1, USRID, PRONM).
      // Keep that order if IDatabase binds parameters by position.
      List<DatabaseParameter> ul = new List<DatabaseParameter>();
      ul.Add(new DatabaseParameter("@PROVN", propValue));
      ul.Add(new DatabaseParameter("@CRTTS1", serverTime, DatabaseParamType.TIME));
      ul.Add(new DatabaseParameter("@CRTBY1", createdUser));
      ul.Add(new DatabaseParameter("@USRID", userID));
      ul.Add(new DatabaseParameter("@PRONM", propName));

      int affectedRowCount = dbImpl.Execute(update, ul);
      // The INSERT runs only when the UPDATE matched nothing. Several rows with the same user and
      // name would all be updated.
      if (affectedRowCount == 0)
      {
        affectedRowCount = dbImpl.Execute(sql, pl);
      }
      return affectedRowCount;
    }

    /// <summary>
    /// Assigned by the constructor and passed to every instance that LoadAllSettingsByUser creates.
    /// </summary>
    IDatabase dbImpl = null;

  }

  public enum enmDSIdCounterField
  {
    DS_MESSAGE_COUNTER
  }

}
