using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;

namespace Prototype.Business.Val
{
    /// <summary>
    /// Contains methods to manage LocalMessage.xml
    /// </summary>
    public class LocalMessage
    {
        /// <summary>
        /// Prepares an instance of the LocalMessageFile to be used for all
        /// </summary>
        public LocalMessage()
        {
        }

        /// <summary>
        /// Path of the LocalMessage.xml in AppData for the current user, folder is not created by this methos if it doesnt exist
        /// </summary>
        /// <returns>The file's full path</returns>
        public String GetLocalMessageDocumentPathNoCreate()
        {
            // Only builds the path; unlike GetLocalMessageDocumentPath it neither creates the
            // folder nor the file, so callers must handle a missing file themselves.
            String localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            String appFolderPath = PathOptions.Combine(localAppDataPath, GlobalConstants.appShortFolder);
            String messageFilePath = PathOptions.Combine(appFolderPath, GlobalConstants.LocalMessageDocName);

            return messageFilePath;
            
        }

        /// <summary>
        /// Ensures both the app folder and an initial LocalMessage.xml exist before returning, so
        /// later Load calls on this path find a parseable document.
        /// </summary>
        private String GetLocalMessageDocumentPath()
        {
            String localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            String appFolderPath = PathOptions.Combine(localAppDataPath, GlobalConstants.appShortFolder);

            FileSystemOptions.CreateFolder(appFolderPath); 

            String messageFilePath = PathOptions.Combine(appFolderPath, GlobalConstants.LocalMessageDocName);

            // The existence check runs outside the lock, so two callers can both see no file; each
            // then saves a fresh initial document under the lock, and the second overwrites the
            // first.
            if (!FileSystemOptions.VerifyFileExists(messageFilePath))
            {
                lock (XmlFileStore.FileLock)
                {
                    XmlDocument messageXmlDocument = XMLQuery.GetInitXmlDoc();
                    messageXmlDocument.Save(messageFilePath);
                }
            }
            return messageFilePath;
        }


        /// <summary>
        /// Loades the contents of the LocalMessage.xml if it cant find the file a new one is automatically created
        /// </summary>
        /// <returns>Withh the contenst of the loaded file</returns>
        public String GetLocalMessageXML()
        {
            // Reading goes through the same lock as every writer, so a read never sees a file
            // half-saved by AppendMessage or a delete.
            String fileContents = String.Empty;
            string messagePath = GetLocalMessageDocumentPath();
            lock (XmlFileStore.FileLock)
            {
                fileContents = FileSystemOptions.GetFileContents(messagePath);
            }
            return fileContents;
        }


        /// <summary>
        /// sets the status attribute to viewed for the message with the provided messageID
        /// </summary>
        /// <param name="path">path of the LocalMessage.xml file</param>
        /// <param name="messageID">ID of messag to be updated</param>
        public void UpdateMessageAsRead(String path, String messageID)
        {
            // Load, change and Save all happen inside one lock so no other writer in this process
            // can save between them and have its change lost.
            lock (XmlFileStore.FileLock)
            {
                XmlDocument messageXmlDocument = new XmlDocument();
                messageXmlDocument.Load(path);

                XmlNode targetNode = XMLQuery.GetSingleChildWithAttribute(messageXmlDocument.DocumentElement, GlobalTags.TagMessage, GlobalTags.AttributeMessageId, messageID);

                // An unknown messageID leaves the document unchanged, but it is still saved back.
                if (targetNode != null)
                {
                    XMLQuery.SetAttribute(targetNode, GlobalTags.AttributeStatus, GlobalTags.MessageRead);
                }
                messageXmlDocument.Save(path);
            }
        }

            /// <summary>
        /// Appends a new message to the LocalMessage.xml file and assigns a unique ID, Messages are shown latest first
        /// </summary>
        /// <param name="messageType">Type of message determins what images is shawn for the message</param>
        /// <param name="subject">Shot text to be shown as a subject for the message</param>
        /// <param name="messageBody">Longer text description of the message</param>
        /// <param name="createdUser">Who created the message</param>
        /// <param name="entityType">What entity is this message for i.e. Export, eCTD submission (note dtd does not always exist for a submission)</param>
        /// <param name="entityID">ID of the Entity, i.e. submission.xml has ID 0000</param>
        /// <param name="entityAdditionalInfo">Any thing extra, for example the path to the xml file that was cerated with an export</param>
        public void AppendMessage(String messageType,
        String subject, String messageBody,
        String createdUser, String entityType, String entityID, String entityAdditionalInfo)
        {
            // Stored in UTC so timestamps compare the same whatever the local time zone.
            DateTime createdTime = DateTime.Now.ToUniversalTime();
            XmlNode prevDataSetNode = null;
            XmlDocument messageXmlDocument = new XmlDocument();

            String messageXmlDocPath = GetLocalMessageDocumentPath();

            lock (XmlFileStore.FileLock)
            {

                messageXmlDocument.Load(messageXmlDocPath);

                // IDs are numbered from the first child, which is kept as the newest; e.g. top
                // message idno 7 gives nextID 8. A non-numeric idno yields whatever GetIntFromText
                // returns, plus one.
                int nextID = 1;
                if (messageXmlDocument.DocumentElement.ChildNodes.Count > 0)
                {
                    prevDataSetNode = messageXmlDocument.DocumentElement.ChildNodes[0];
                    // The topmost Node is always the newest
                    nextID = TextOption.GetIntFromText(XMLQuery.GetAttribute(prevDataSetNode, GlobalTags.AttributeIdNo)) + 1;
                }

                String newGuid = TextOption.Get34BitGUID();

                // The root also records the last issued idno, mirroring the newest message.
                XMLQuery.SetAttribute(messageXmlDocument.DocumentElement, GlobalTags.AttributeIdNo, nextID.ToString());

                // create a new node for the new dataset
                XmlNode newNode = messageXmlDocument.CreateElement(GlobalTags.TagMessage);

                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeActive, GlobalTags.DataSetFlagTrue);
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeMessageId, newGuid);
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeMessageType, messageType);
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeIdNo, nextID.ToString());
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeMessageSubject, subject);
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeMessageBody, messageBody);
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeEntityType, entityType);
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeEntityID, entityID);
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeEntityInfo, entityAdditionalInfo);                
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeUser, createdUser);
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeDateCreated, TextOption.ParseTimeStampIntoString(createdTime));
                XMLQuery.SetAttribute(newNode, GlobalTags.AttributeStatus, GlobalTags.MessageNew);

                // Inserting before the current first child keeps the newest message on top, which
                // the ID numbering above relies on.
                if (prevDataSetNode != null)
                {
                    messageXmlDocument.DocumentElement.InsertBefore(newNode, prevDataSetNode);
                }
                else  // its the first one
                {
                    messageXmlDocument.DocumentElement.AppendChild(newNode);
                }
                messageXmlDocument.Save(messageXmlDocPath);

            }

        }

        /// <summary>
        /// Removes every child of the root, including non-message nodes, but keeps the root element
        /// itself so the file stays a valid, loadable document.
        /// </summary>
        public void DeleteAllLocalMessages(String path)
        {
            lock (XmlFileStore.FileLock)
            {

                XmlDocument messageXmlDocument = new XmlDocument();

                messageXmlDocument.Load(path);
                // Nodes are collected first and removed afterwards because removing while indexing
                // ChildNodes would shift the indexes and skip nodes.
                List<XmlNode> delNodeList = new List<XmlNode>();
                for (int i = 0; i < messageXmlDocument.DocumentElement.ChildNodes.Count; i++)
                {

                    XmlNode messageNode = messageXmlDocument.DocumentElement.ChildNodes[i];
                    delNodeList.Add(messageNode);
                }


                for (int i = 0; i < delNodeList.Count; i++)
                {
                    XmlNode delNode = delNodeList[i];
                    messageXmlDocument.DocumentElement.RemoveChild(delNode);
                }

                messageXmlDocument.Save(path);
            }

        }


        /// <summary>
        /// Deletes only messages whose status equals the read marker; new and other statuses stay.
        /// </summary>
        public void DeleteAllReadLocalMessages(String path)
        {
            lock (XmlFileStore.FileLock)
            {
                XmlDocument messageXmlDocument = new XmlDocument();

                messageXmlDocument.Load(path);
                List<XmlNode> delNodeList = new List<XmlNode>();
                for (int i = 0; i < messageXmlDocument.DocumentElement.ChildNodes.Count; i++)
                {

                    XmlNode messageNode = messageXmlDocument.DocumentElement.ChildNodes[i];

                    bool iSread = TextOption.TextEquals(XMLQuery.GetAttribute(messageNode, GlobalTags.AttributeStatus), GlobalTags.MessageRead);

                    if (iSread)
                    {
                        delNodeList.Add(messageNode);
                    }
                }

                for (int i = 0; i < delNodeList.Count; i++)
                {
                    XmlNode delNode = delNodeList[i];
                    messageXmlDocument.DocumentElement.RemoveChild(delNode);
                }

                messageXmlDocument.Save(path);
            }
        }

        /// <summary>
        /// IDs not found are skipped silently; a duplicate ID in the list would add the same node
        /// twice and the second RemoveChild would throw.
        /// </summary>
        public void DeleteSelectedLocalMessages(String path, List<String> lstMessageID)
        {
            lock (XmlFileStore.FileLock)
            {
                
                XmlDocument messageXmlDocument = new XmlDocument();

                messageXmlDocument.Load(path);
                List<XmlNode> delNodeList = new List<XmlNode>();
                for (int i = 0; i < lstMessageID.Count; i++)
                {
                    string id = lstMessageID[i];
                    XmlNode messageNode = XMLQuery.GetSingleChildWithAttribute(messageXmlDocument.DocumentElement,
                        GlobalTags.TagMessage, GlobalTags.AttributeMessageId, id);

                    if (messageNode != null)
                    {
                        delNodeList.Add(messageNode);
                    }
                }

                for (int i = 0; i < delNodeList.Count; i++)
                {
                    XmlNode delNode = delNodeList[i];
                    messageXmlDocument.DocumentElement.RemoveChild(delNode);
                }

                messageXmlDocument.Save(path);
            }
        }
    }
}
