/*
 * Reads and writes rows of the Sys_PROP table, where each row holds a named property value that
 * belongs to a category. A DSSettings instance plays two roles. Built with an IDatabase, it runs
 * the queries. Each row it loads becomes a new DSSettings that shares the same IDatabase and is
 * filled by LoadFromDatabase. The write methods take their values as arguments and do not use the
 * instance's own properties.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Prototype.Data.SysUser
{
	// Database class for system settings
	public class DSSettings
	{
		/// <summary>
		/// Passed on to every instance this one creates while loading, so loaded records can parse
		/// timestamps through the same implementation.
		/// </summary>
		IDatabase dbImpl = null;

		// constructor
		public DSSettings(IDatabase databaseImpl)
		{
			dbImpl = databaseImpl;
		}

		public String PropID { get; set; }
		public String PropName { get; set; }
		public String PropValue { get; set; }
		public String Category { get; set; }
		public String CreatedBy { get; set; }
		public DateTime? CreatedTS { get; set; }
		public String ModifiedBy { get; set; }
		public DateTime? ModifiedTS { get; set; }

		
		/// <summary>
		/// Returns a new filled instance, or null when GetTableDataRecord yields no row; the
		/// calling instance's properties are left untouched.
		/// </summary>
		public DSSettings LoadFromName(String propName)
		{
			DSSettings tempDSSetting = null;

			String query = @"SELECT PropID, PropName, PropValue, Category, CreatedBy, CreatedTS, ModifiedBy, ModifiedTS FROM Sys_PROP WHERE PropName = @PropName";

			List<DatabaseParameter> qParams = new List<DatabaseParameter>();
			qParams.Add(new DatabaseParameter(@"PropName", propName));

			DataRow row = dbImpl.GetTableDataRecord(query, qParams);

			if (row != null)
			{
				tempDSSetting = new DSSettings(dbImpl);
				tempDSSetting.LoadFromDatabase(row);
			}

			return tempDSSetting;
		}
		
		public List<DSSettings> LoadAllSettings( )
		{
			// Always returned, even when GetTableData gives a null table, in which case it stays
			// empty.
			List<DSSettings> QueryResult = new List<DSSettings>( );

			String query = @"SELECT PropID, PropName, PropValue, Category, CreatedBy, CreatedTS, ModifiedBy, ModifiedTS FROM Sys_PROP";
			
			List<DatabaseParameter> qParams = new List<DatabaseParameter>( );
			DataTable dbTable = dbImpl.GetTableData( query, qParams );

			if ( dbTable != null )
			{
				for ( int rowIndex = 0; rowIndex < dbTable.Rows.Count; rowIndex++ )
				{
					DataRow row = dbTable.Rows[rowIndex];

					DSSettings tempSetting = new DSSettings( dbImpl );
					tempSetting.LoadFromDatabase( row );

					QueryResult.Add( tempSetting );
				}
			}

			return QueryResult;
		}

		// Delete method for category deletion
		public int DeleteCatogoryEntries( String category )
		{
			String query = @"delete from Sys_PROP where Category = @Category";

			List<DatabaseParameter> qParams = new List<DatabaseParameter>( );
			qParams.Add( new DatabaseParameter( @"Category", category ) );

			// Removes every row whose Category matches and returns whatever Execute reports.
			int execResult = dbImpl.Execute( query, qParams );

			return execResult;
		}

		// Insert method
		public int InsertRecord( String propName, String propValue, String category, String createdUser)
		{
			// One UTC time stamps both CreatedTS and ModifiedTS, and createdUser fills both user
			// columns, so a new row starts with matching created and modified values.
			var currTime = DateTime.Now.ToUniversalTime( );
			// PropID is generated here, so callers cannot choose it; no check for an existing
			// PropName is made before inserting.
			String entryGUID = TextOption.Get34BitGUID( );

			String query = @"INSERT INTO [Sys_PROP] ([PropID], PropName, PropValue, Category, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) VALUES (@PropID, @PropName, @PropValue, @Category, @CreatedTS, @CreatedBy, @ModifiedTS, @ModifiedBy)";

			List<DatabaseParameter> qParams = new List<DatabaseParameter>( );
			qParams.Add( new DatabaseParameter( @"PropID", entryGUID ) );
			qParams.Add( new DatabaseParameter( @"PropName", propName ) );
			qParams.Add( new DatabaseParameter( @"PropValue", propValue ) );
			qParams.Add( new DatabaseParameter( @"Category", category ) );
			qParams.Add( new DatabaseParameter( @"CreatedTS", currTime, DatabaseParamType.DateTime ) );
			qParams.Add( new DatabaseParameter( @"CreatedBy", createdUser ) );
			qParams.Add( new DatabaseParameter( @"ModifiedTS", currTime, DatabaseParamType.DateTime ) );
			qParams.Add( new DatabaseParameter( @"ModifiedBy", createdUser ) );

			int execResult = dbImpl.Execute( query, qParams );

			return execResult;
		}

		// Helper
		
		private void LoadFromDatabase(DataRow row)
		{
			// A database NULL comes back as DBNull.Value, whose ToString() is an empty string, so
			// NULL text columns load as empty strings.
			PropID      = (row[@"PropID"] ?? String.Empty).ToString( );
			PropName    = (row[@"PropName"] ?? String.Empty).ToString( );
			PropValue   = (row[@"PropValue"] ?? String.Empty).ToString( );
			Category    = (row[@"Category"] ?? String.Empty).ToString( );
			CreatedBy   = (row[@"CreatedBy"] ?? String.Empty).ToString( );
			ModifiedBy  = (row[@"ModifiedBy"] ?? String.Empty).ToString( );

			// Timestamps are turned into text and then parsed by the database implementation's
			// ToDateTimeObject into nullable DateTime values.
			CreatedTS   = dbImpl.ToDateTimeObject(((row[@"CreatedTS"] ?? String.Empty).ToString( )));
			ModifiedTS  = dbImpl.ToDateTimeObject(((row[@"ModifiedTS"] ?? String.Empty).ToString( )));
		}
	}
}
