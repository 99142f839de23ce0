/*
 * Wraps favourite-record storage around one RequestReader, whose DatastoreDB and session supply
 * the database and the user ID for every call. Each write method opens a transaction and commits
 * on success. On any exception it rolls back and rethrows to the caller. GeFavouritesList reads
 * the user's favourites and joins each one with its application's number, region and name into an
 * XML list.
 */
using System;
using System.Collections.Generic;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Entity;
using System.Xml;
using Prototype.Business.Model.Transport;
using Prototype.Data;
using Prototype.Data.SysUser;

namespace Prototype.Business.Controller
{
    public class FavouritesHandler
    {
        /// <summary>
        /// Held for the handler's lifetime, so all calls share its database and session.
        /// </summary>
        private RequestReader requestReader;

        public FavouritesHandler(RequestReader request)
        {
            requestReader = request;
        }

        /// <summary>
        /// Saves under a name, replacing any favourite of this user with the same name. The delete
        /// and the insert share one transaction, so a failed insert keeps the old entry.
        /// </summary>
        public void SaveEntryToDatabase(string appID, string subNum, string favName)
        {
            DSFavRecord dsFavRecord = new DSFavRecord(requestReader.DatastoreDB);

            try
            {
                requestReader.DatastoreDB.StartTransaction();
                //first load all the record with the name and delete them
                dsFavRecord.DeleteRecordWithSameName(requestReader.session.UserID, favName);

                // Requested after the delete, inside the same transaction, for this user.
                int serialNum = dsFavRecord.GetNewSeralNumber(requestReader.session.UserID);
                dsFavRecord.InsertRecord(requestReader.session.UserID, appID, subNum, favName, serialNum, requestReader.session.UserID);
                requestReader.DatastoreDB.CommitTransaction();
            }
            catch (Exception exp)
            {
                requestReader.DatastoreDB.RollbackTransaction();
                throw exp;
            }
        }

        /// <summary>
        /// Renames one favourite by record ID and passes the session user ID along. Transaction
        /// handling and rethrow work as in SaveEntryToDatabase.
        /// </summary>
        public void EditFavNameToDatabase(string id, string favName)
        {
            DSFavRecord dsFavRecord = new DSFavRecord(requestReader.DatastoreDB);

            try
            {
                requestReader.DatastoreDB.StartTransaction();
                dsFavRecord.EditRecord(id, favName, requestReader.session.UserID);
                requestReader.DatastoreDB.CommitTransaction();
            }
            catch (Exception exp)
            {
                requestReader.DatastoreDB.RollbackTransaction();
                throw exp;
            }
        }

        /// <summary>
        /// Deletes by record ID alone; no user ID reaches DSFavRecord here.
        /// </summary>
        public void DeleteRecord(string recordID)
        {
            DSFavRecord dsFavRecord = new DSFavRecord(requestReader.DatastoreDB);

            try
            {
                requestReader.DatastoreDB.StartTransaction();
                dsFavRecord.DeleteRecord(recordID);
                requestReader.DatastoreDB.CommitTransaction();
            }
            catch (Exception exp)
            {
                requestReader.DatastoreDB.RollbackTransaction();
                throw exp;
            }
        }

        /// <summary>
        /// Returns the user's favourites as XML on the document from XMLQuery.GetInitXmlDoc. It
        /// writes one item per favourite whose application still exists, in the order
        /// LoadAllRecords returns them.
        /// </summary>
        public string GeFavouritesList()
        {
            DSFavRecord dsFavRecord = new DSFavRecord(requestReader.DatastoreDB);
            List<DSFavRecord> lstFavRecord = dsFavRecord.LoadAllRecords(requestReader.session.UserID);

            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();

            // With no favourites the application table is not read, and the initial document is
            // returned unchanged.
            if (lstFavRecord.Count > 0)
            {
                DSApplication dsApplication = new DSApplication(requestReader.DatastoreDB);
                Dictionary<String, DSApplication> dicApp = dsApplication.GetAllRecords();

                for (int i = 0; i < lstFavRecord.Count; i++)
                {
                    DSFavRecord aRecord = lstFavRecord[i];

                    XmlNode favNode = xmlDoc.CreateElement(PRNSeqCaption.Tag_FAV_ITEM);

                    // The key is lowercased and trimmed, so a match needs GetAllRecords to key
                    // applications the same way. For example, an app ID of " AB12 " looks up
                    // "ab12".
                    String strAppID = aRecord.AppID.ToLower().Trim();

                    //If the application no longer exists, skip it
                    if (!dicApp.ContainsKey(strAppID))
                    {
                        // The element created above is simply never appended.
                        continue;
                    }
                    DSApplication aApp = dicApp[strAppID];

                    XMLQuery.SetAttribute(favNode, PRNSeqCaption.Att_FAV_Record_ID, aRecord.ID);
                    // The stored app ID is written as it is, not the normalised lookup key.
                    XMLQuery.SetAttribute(favNode, PRNSeqCaption.Att_FAV_App_ID, aRecord.AppID);
                    XMLQuery.SetAttribute(favNode, PRNSeqCaption.Att_FAV_FAVNAME, aRecord.FavName);
                    XMLQuery.SetAttribute(favNode, PRNSeqCaption.Att_App_Number, aApp.AppNumber);
                    XMLQuery.SetAttribute(favNode, PRNSeqCaption.Att_App_Region, aApp.Region);
                    XMLQuery.SetAttribute(favNode, PRNSeqCaption.Att_App_Name, aApp.AppName);
                    XMLQuery.SetAttribute(favNode, PRNSeqCaption.Att_FAV_SubNumber, aRecord.SubNumber);


                    xmlDoc.DocumentElement.AppendChild(favNode);
                }
            }

            String strXML = xmlDoc.OuterXml;
            return strXML;
        }
    }
}
