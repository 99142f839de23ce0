/*
 * Keeps a per-user list of recently opened sequences in the datastore through DSRecent, using the
 * connection and session of the RequestReader passed to the constructor. Saving inserts one row in
 * its own transaction and absorbs every failure. Reading matches the stored rows against an XML
 * list of allowed applications and emits at most 20 distinct application/sequence items. It then
 * deletes every row it did not emit, so the stored list is pruned on each read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;

namespace Prototype.Business.Controller
{
   public class RecentSeqList
    {
        // The source names a recent entry is saved under by the publisher.
        public static readonly string[] actionValues = { "open_publisher_published_sequence" };

        private RequestReader request;

        #region Constructor
        public RecentSeqList(RequestReader request)
        {
            this.request=request;
        }
        #endregion


        #region Public

        /// <summary>
        /// Stores the user, application ID, sequence number and source, with the user ID passed
        /// again as the last argument. A failure inside the transaction rolls it back, and the
        /// outer empty catch also absorbs a failing rollback or constructor. The caller therefore
        /// never sees an exception and cannot tell whether the row was written.
        /// </summary>
        public void SaveEntryToRecentList(SequenceBasicDbInfo seqInfo, string source)
        {
            try
            {
                DSRecent recent = new DSRecent(request.DatastoreDB);
                try
                {
                    request.DatastoreDB.StartTransaction();
                    recent.InsertRecord(request.session.UserID, seqInfo.appRecord.AppID, seqInfo.sequenceNum, source, request.session.UserID);
                    request.DatastoreDB.CommitTransaction();
                }
                catch(Exception)
                    {
                        request.DatastoreDB.RollbackTransaction();
                    }
               
                
            }
            catch
            { }


        }




        /// <summary>
        /// Returns the recent list as XML text. docAllowed must hold list/item elements with an
        /// Attribute_ID. For each emitted item, name, version and publisher are copied from the
        /// matching allowed node, while ID, sequence number and timestamp come from the stored row.
        /// </summary>
        public string GetRecentEntryList(XmlDocument docAllowed)
        {
            int countApps = 0;
            const int maxCountApps = 20;

            Dictionary<String, XmlNode> dictNodes = new Dictionary<string, XmlNode>();
            XmlNodeList nodeList = docAllowed.SelectNodes("list/item");
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlNode node = nodeList[i];
                String id = XMLQuery.GetAttribute(node, "Attribute_ID").ToLower().Trim();                
                // Keys are lowercased and trimmed, so two allowed items whose IDs differ only in
                // case or surrounding spaces make Dictionary.Add throw, and that exception leaves
                // this method.
                dictNodes.Add(id, node);
            }


            //Load all the recent seq list
            DSRecent dsRecent = new DSRecent(request.DatastoreDB);
            List<DSRecent> recntRecords = dsRecent.LoadAllRecords(request.session.UserID);

            // Start the xml document
            XmlDocument doc = XMLQuery.GetInitXmlDoc();
            Dictionary<String, String> dictAddedEntries = new Dictionary<string, string>();

            List<String> garbageList = new List<string>();
            for (int i = 0; i < recntRecords.Count; i++)
            {              
                DSRecent recentRec = recntRecords[i];
                String idUnique = recentRec.AppID.Trim() + "--" + recentRec.SubNumber.Trim();
                idUnique = idUnique.ToLower();

                String id = recentRec.AppID.ToLower().Trim();
                // Example: rows A/0001, A/0001, B/0003 with B not allowed emit one A/0001 item.
                // The second A/0001 and the B row go to the garbage list, as does every row after
                // the twentieth emitted item.
                if ((!dictAddedEntries.ContainsKey(idUnique)) && countApps < maxCountApps && dictNodes.ContainsKey(id))
                {
                    countApps++;
                    XmlNode currNode=dictNodes[id];
                    
                    XmlNode node = doc.CreateElement("item");
                    XMLQuery.SetAttribute(node, "Attribute_ID", recentRec.AppID);
                    XMLQuery.SetAttribute(node, "Attribute_Name", XMLQuery.GetAttribute(currNode, "Attribute_Name"));
                    XMLQuery.SetAttribute(node, "Attribute_Version_Number", XMLQuery.GetAttribute(currNode, "Attribute_Version_Number"));
                    XMLQuery.SetAttribute(node, "Attribute_Publisher_ID", XMLQuery.GetAttribute(currNode, "Attribute_Publisher_ID"));
                    XMLQuery.SetAttribute(node, "Attribute_Sequence_Number", recentRec.SubNumber);
                    XMLQuery.SetAttribute(node, "Attribute_RecentTS", TextOption.ParseTimeStampIntoString(recentRec.CreatedTS));
                    doc.DocumentElement.AppendChild(node);
                    dictAddedEntries.Add(idUnique, String.Empty);
                }
                else
                { 
                    garbageList.Add(recentRec.ID);
                }                
            }
            // Pruning happens before the XML is returned, so the dropped rows are gone on the next
            // read even if the caller discards this result.
            DeleteRecords(garbageList);
            String requestXML = doc.OuterXml;
            return requestXML;
        }

        /// <summary>
        /// Deletes all IDs in one transaction; any failure rolls back the whole batch and is
        /// absorbed, so GetRecentEntryList still returns its XML. A null or empty list returns
        /// before a transaction starts.
        /// </summary>
        private void DeleteRecords(List<String> ids)
        {
            if (ids == null || ids.Count <= 0)
                return;

            try
            {
                DSRecent dsRecent = new DSRecent(request.DatastoreDB);
                try
                {
                    request.DatastoreDB.StartTransaction();
                    for (int i = 0; i < ids.Count; i++)
                    {
                        String id = ids[i];
                        dsRecent.DeleteRecord(id);
                    }
                    request.DatastoreDB.CommitTransaction();
                }
                catch (Exception)
                    {
                        request.DatastoreDB.RollbackTransaction();
                    }                
            }
            catch
            { }
            
        }
        #endregion

    }
}
