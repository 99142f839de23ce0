/*
 * Manages the Sys_STGING table of staging entries, each with a path, an active flag, a type and an
 * auth mode, and exports them as XML. One instance holds the IDatabase and runs the queries. Each
 * loaded row becomes a new DSStaging that shares that IDatabase and is filled by LoadFromDatabase.
 * Insert, edit and delete take their values as arguments. GetAllDataXML builds on LoadAllRecords,
 * and GetStagingTypeText is a static lookup from a one-letter type code to display text.
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

namespace Prototype.Data.SysUser
{
	// Staging database class
	public class DSStaging
	{
		IDatabase dbImpl = null;

		// constructor
		public DSStaging(IDatabase databaseImpl)
		{
			dbImpl = databaseImpl;
		}

		public String StageID { get; set; }
		public String StageName { get; set; }
		public String StagePath { get; set; }
		public Boolean IsActive { get; set; }
		public String StageType { get; set; }
		public String AuthMode { get; set; }
		public String CreatedBy { get; set; }
		public DateTime? CreatedTS { get; set; }
		public String ModifiedBy { get; set; }
		public DateTime? ModifiedTS { get; set; }

		// Load (All) 
		public List<DSStaging> LoadAllRecords()
		{
			// Always returned; a null DataTable from GetTableData leaves it empty rather than
			// making the result null.
			List <DSStaging> QueryResult = new List<DSStaging> ();

			List<DatabaseParameter> qParams = new List<DatabaseParameter>( );

			String query = @"select StageID, StageName, StagePath, IsActive, StageType, AuthMode, CreatedBy, CreatedTS,  " +
			               @"ModifiedBy, ModifiedTS from Sys_STGING ";


			DataTable dbTable = dbImpl.GetTableData( query , qParams );
			if ( dbTable != null )
			{
				for ( int rowIndex = 0; rowIndex < dbTable.Rows.Count; rowIndex++ )
				{
					DataRow row = dbTable.Rows[rowIndex];
					DSStaging tempStg = new DSStaging( dbImpl );
					tempStg.LoadFromDatabase( row );

					QueryResult.Add( tempStg );
				}
			}

			return QueryResult;
		}
		// Load (Specific)
		public DSStaging LoadRecord(String stageID)
		{
			// Stays null when no row matches the StageID, so callers must check before using the
			// result.
			DSStaging tempStg = null;

			List<DatabaseParameter> qParams = new List<DatabaseParameter>( );

			String query = @"select StageID, StageName, StagePath, IsActive, StageType, AuthMode, CreatedBy, CreatedTS, ModifiedBy, ModifiedTS "+
						    @"from Sys_STGING where StageID = @StageID ";

			qParams.Add(new DatabaseParameter(@"StageID", stageID));

			DataRow row = dbImpl.GetTableDataRecord( query, qParams );
			if ( row != null )
			{
				tempStg = new DSStaging( dbImpl );
				tempStg.LoadFromDatabase( row );
			}
			return tempStg;
		}

		// Insert
		public int InsertRecord( String stageID, String stageName, String stagePath, bool isActive, String stageType, String authMode, String createdUser )
		{
			// The StageID comes from the caller here, unlike the generated key in the settings
			// table. Both timestamps share one UTC time, and createdUser fills both user columns.
			var currTime = DateTime.Now.ToUniversalTime( );

			String query = @"INSERT INTO [Sys_STGING] ([StageID], StageName, StagePath, IsActive, StageType, AuthMode, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) " +
						   @"values (@StageID, @StageName, @StagePath, @Active, @StageType, @AuthMode, @CreatedTS, @CreatedBy, @ModifiedTS, @ModifiedBy)";

			List<DatabaseParameter> qParams = new List<DatabaseParameter>( );
			qParams.Add(new DatabaseParameter(@"StageID", stageID));
			qParams.Add(new DatabaseParameter(@"StageName", stageName));
			qParams.Add(new DatabaseParameter(@"StagePath", stagePath));
			// The placeholder is @Active although the column is IsActive. The flag is stored as
			// whatever text TextOption.GetStringFromBool produces and is read back by
			// GetBoolFromString in LoadFromDatabase, so the two must stay matched.
			qParams.Add(new DatabaseParameter(@"Active", TextOption.GetStringFromBool( isActive )));
			qParams.Add(new DatabaseParameter(@"StageType", stageType));
			qParams.Add(new DatabaseParameter(@"AuthMode", authMode));
			qParams.Add(new DatabaseParameter(@"CreatedTS", currTime, DatabaseParamType.DateTime));
			qParams.Add(new DatabaseParameter(@"CreatedBy", createdUser));
			qParams.Add(new DatabaseParameter(@"ModifiedTS", currTime, DatabaseParamType.DateTime));
			qParams.Add(new DatabaseParameter(@"ModifiedBy", createdUser));

			int execResult = dbImpl.Execute( query, qParams );

			return execResult;
		}

		// Edit
		public int EditRecord( String stageID, String stageName, String stagePath, bool isActive, String stageType, String authMode, String createdUser )
		{
			// Only the Modified columns are stamped; CreatedTS and CreatedBy keep their inserted
			// values, and the createdUser argument goes into ModifiedBy.
			var currTime = DateTime.Now.ToUniversalTime( );

			String query = @"update [Sys_STGING] set StageName = @StageName, StagePath = @StagePath, IsActive = @Active, StageType = @StageType, AuthMode = @AuthMode, ModifiedTS = @ModifiedTS, ModifiedBy = @ModifiedBy "+
						   @"where StageID = @StageID ";

			List<DatabaseParameter> qParams = new List<DatabaseParameter>( );
			qParams.Add(new DatabaseParameter(@"StageName", stageName));
			qParams.Add(new DatabaseParameter(@"StagePath", stagePath));
			qParams.Add(new DatabaseParameter(@"Active", TextOption.GetStringFromBool( isActive )));
			qParams.Add(new DatabaseParameter(@"StageType", stageType));
			qParams.Add(new DatabaseParameter(@"AuthMode", authMode));
			qParams.Add(new DatabaseParameter(@"ModifiedTS", currTime, DatabaseParamType.DateTime));
			qParams.Add(new DatabaseParameter(@"ModifiedBy", createdUser));

			// Added last to match its place in the WHERE clause; binding is by position, so the
			// order counts.
			qParams.Add(new DatabaseParameter(@"StageID", stageID));

			// An unknown StageID updates nothing; the result is whatever Execute reports for that
			// case.
			int execResult = dbImpl.Execute( query, qParams );

			return execResult;
		}

		// Delete
		public int DeleteRecord(String stageID)
		{
			String query = @"delete from [Sys_STGING] where StageID = @StageID";


			List<DatabaseParameter> qParams = new List<DatabaseParameter>( );
			qParams.Add(new DatabaseParameter(@"StageID", stageID));

			// No existence check is made first, so the caller learns the outcome only from
			// Execute's return value.
			int execResult = dbImpl.Execute( query, qParams );

			return execResult;
		}

		// Helper
		private void LoadFromDatabase( DataRow row )
		{
			// NULL columns arrive as DBNull.Value, whose ToString() is empty, so they load as
			// empty strings.
			StageID         = (row[@"StageID"] ?? String.Empty).ToString( );
			StageName       = (row[@"StageName"] ?? String.Empty).ToString( );
			StagePath       = (row[@"StagePath"] ?? String.Empty).ToString( );
			StageType       = (row[@"StageType"] ?? String.Empty).ToString( );
			AuthMode        = (row[@"AuthMode"] ?? String.Empty).ToString( );
			// A NULL column reaches GetBoolFromString as an empty string, so the resulting flag
			// depends on how that helper treats empty text.
			IsActive        = TextOption.GetBoolFromString((row[@"IsActive"] ?? String.Empty).ToString( ));

			CreatedBy	    =  (row[@"CreatedBy"] ?? String.Empty).ToString();
			ModifiedBy	    =  (row[@"ModifiedBy"] ?? String.Empty).ToString();

			// Timestamps are converted to text and parsed by the IDatabase's ToDateTimeObject into
			// nullable DateTime values.
			CreatedTS	    =  dbImpl.ToDateTimeObject((row[@"CreatedTS"] ?? String.Empty).ToString( ));
			ModifiedTS	    =  dbImpl.ToDateTimeObject((row[@"ModifiedTS"] ?? String.Empty).ToString( ));
		}

		// For Download as XML   
		public String GetAllDataXML()
		{
			// One row element is written per entry with six attributes; the creator and timestamp
			// columns are not exported.
			List<DSStaging> results = LoadAllRecords( );

			// Rows are appended to the DocumentElement of this document, so GetInitXmlDoc must
			// return one that already has a root element.
			XmlDocument xmldoc = XMLQuery.GetInitXmlDoc();
			for ( int i = 0; i < results.Count; i++ )
			{
				DSStaging dsStaging = results[i];
				XmlNode row = xmldoc.CreateElement("row");
				XMLQuery.SetAttribute( row, "Id", dsStaging.StageID );
				XMLQuery.SetAttribute( row, "StagingName", dsStaging.StageName );
				XMLQuery.SetAttribute( row, "Path", dsStaging.StagePath );
				// The XML names differ from the columns: StageType is written as FileGroupId, and
				// AuthMode on the next line as Action.
				XMLQuery.SetAttribute( row, "FileGroupId", dsStaging.StageType );
				XMLQuery.SetAttribute( row, "Action", dsStaging.AuthMode );
				// Boolean.ToString writes True or False here, not the text form that
				// GetStringFromBool stores in the table.
				XMLQuery.SetAttribute( row, "IsActive", dsStaging.IsActive.ToString() );
				xmldoc.DocumentElement.AppendChild(row);
			}

			String strRes = xmldoc.OuterXml;
			return strRes;
		}

		// for Text 
		public static String GetStagingTypeText(String type)
		{
			// Kept for any code that TextEquals matches to neither L nor S; for example, L yields
			// LOCAL and S yields SERVER.
			String returnText = "<Invalid>";

			if (TextOption.TextEquals(type, "L"))
				returnText = @"LOCAL";
			else if (TextOption.TextEquals(type, "S"))
				returnText= @"SERVER";

			return returnText;

		}
	}
}
