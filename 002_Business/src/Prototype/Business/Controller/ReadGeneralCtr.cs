/*
 * Handles client requests by dispatching on the request's event name to one handler, which reads
 * datastore records and repository folders and writes an XML string or a failure status to the
 * response. Most handlers follow one chain: load an application or repository record, stop with a
 * failure status at the first missing record or folder, then build an XmlDocument from
 * XMLQuery.GetInitXmlDoc and return its OuterXml. GetNavFullXMLDocument builds the product
 * navigation tree, which LoadFullNav returns whole and LoadHome prunes for one user. User, group
 * and application ids are matched after lowercasing and trimming throughout.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

using Prototype.Business.Model;
using Prototype.Business.Model.Common;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;

using Prototype.Data.SysUser;

using Prototype.Business.Builder;

using Prototype.Business.Val;
using Prototype.Business.Util;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Request processor whose only entry point is ProcessRequest; it keeps no fields, so each call
    /// works only from the RequestReader it is given.
    /// </summary>
    public class ReadGeneralCtr : IRequestProcessor
    {

        public ReadGeneralCtr()
        {

        }

        /// <summary>
        /// Compares eventName against each known event in turn with TextOption.TextEquals and calls
        /// the first matching handler; each handler reports by setting a success or failure status
        /// on req.Response. An event that matches none throws with UNKNOWN_REQUEST_TYPE. The
        /// LOAD_MNG_DATASTORE_FORM branch only assigns nextView and calls no handler, so it sets no
        /// response status here.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            string nextView = null;

            string eventName = request.eventName;

            if (TextOption.TextEquals(eventName, EventName.LOAD_MNG_DATASTORE_FORM))
            {
                nextView = EventName.LOAD_MNG_DATASTORE_FORM;
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_FIND_DATASTORE))
            {
                ReadAvailableDatastores(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_FIND_APPLICATION))
            {
                ReadAvailableApplications(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_FIND_APPLICATION_REQUEST))
            {
                ReadAvailableApplicationsRequest(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_FULL_NAV))
            {
                LoadFullNav(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_ADMIN))
            {
                LoadAdmin(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_RAPID_NAV))
            {
                LoadRapidNav(request);
            }
            else if (TextOption.TextEquals(eventName, "DELAPPPUB"))
            {
                LoadSecurityTree(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_HOME))
            {
                LoadHome(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_RECENT))
            {
                LoadEditableSequences(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_FAVOURITES))
            {
                LoadFavourites(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_ADD_TO_FAVOURITES))
            {
                LoadActiveUserNames(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_DELETE_TO_FAVOURITES))
            {
                LoadDeletFromFav(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_EDIT_TO_FAV))
            {
                LoadEditNameFromFav(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.APP_SEARCH_GET))
            {
                ApplictionSearchGet(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_STATISTICAL_DATA))
            {
                LoadStatisticalData(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_OPEN_MNG))
            {
                LoadOpenMng(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_OPEN_MNG_REQ))
            {
                LoadOpenMngReq(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_METADATA))
            {
                LoadMetaData(request);
            }
            else if (TextOption.TextEquals(eventName, EventName.LOAD_SEQUENCE_DUPLICATE_INFO))
            {
                LoadSeqDupInfo(request);
            }
            else
            {
                throw new Exception(ErrorMessages.UNKNOWN_REQUEST_TYPE);
            }
        }

        /// <summary>
        /// Lists the immediate subfolders of the PREFIX folder under the repository whose id
        /// arrives in the PATH attribute. Each subfolder becomes an APP element with its name, its
        /// full path, whether eCTDQuery treats it as an application folder, and how many subfolders
        /// it has, so the client can browse one level at a time.
        /// </summary>
        private void ReadAvailableDatastores(RequestReader req)
        {
            string repoID = req.GetAttributeValue(XmlAttributes.PATH);
            string prefix = req.GetAttributeValue(XmlAttributes.PREFIX);

            DSRepository dsC = new DSRepository(req.DatastoreDB);
            dsC = dsC.LoadRecord(repoID);

            string path = null;
            string appFullPath = null;
            

            // A failure status followed by return is the error path for every check below; the
            // response then carries no XML.
            if (dsC == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.VALUE_INVALID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            path = dsC.RepoPath;

            if (!FileSystemOptions.VerifyFolderExists(path))
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID, MessageKeys.PATH_INVALID_HELP, string.Empty);

                return;
            }

            appFullPath = PathOptions.Combine(path, prefix);

            // The prefix comes from the client, so the combined path is used only if
            // PathOptions.IsInsideFolder accepts it against the repository root and the folder
            // exists; otherwise the request fails with PATH_INVALID_IN.
            if (!PathOptions.IsInsideFolder(path, appFullPath) || !FileSystemOptions.VerifyFolderExists(appFullPath))
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID_IN, MessageKeys.PATH_INVALID_IN_HELP, string.Empty);
                return;
            }

            System.Xml.XmlDocument XmlDoc = XMLQuery.GetInitXmlDoc();

            DirectoryInfo di = new DirectoryInfo(appFullPath);

            DirectoryInfo[] dis = di.GetDirectories();

            int diCount = 0;
            // diCount stays 0 when GetDirectories returns nothing, so an empty folder yields the
            // initial document with no APP children.
            if (dis!=null && dis.Length > 0)
            {
                diCount = dis.Length;
            }

            eCTDQuery eQuery = new eCTDQuery();

            for (int i = 0; i < diCount; ++i)
            {
                DirectoryInfo chiDI = dis[i];
                bool isAppFlder = eQuery.IseCTDAppFolder(chiDI.FullName);


                // Only the count of this child's own subfolders is reported; the walk goes no
                // deeper than one level.
                DirectoryInfo[] chiDis = chiDI.GetDirectories();

                int chiDisCount = 0;
                if (chiDis != null && chiDis.Length > 0)
                {
                    chiDisCount = chiDis.Length;
                }

                XmlElement ele = XmlDoc.CreateElement(XmlElements.APP);
                ele.SetAttribute(XmlAttributes.NAME, chiDI.Name);
                ele.SetAttribute(XmlAttributes.PATH, chiDI.FullName);
                ele.SetAttribute(XmlAttributes.ECTD_APP_FOLDER, isAppFlder.ToString());
                ele.SetAttribute(XmlAttributes.RECORDCOUNT, chiDisCount.ToString());

                XmlDoc.DocumentElement.AppendChild(ele);

            }

            string result = XmlDoc.OuterXml;
            req.Response.SetStatusAsSuccess(result);
        }

        /// <summary>
        /// Checks that the requested folder is itself an application folder and returns the names
        /// of its four-digit sequence folders, plus the region read from the first of them. The
        /// repository and prefix checks are the same as in ReadAvailableDatastores.
        /// </summary>
        private void ReadAvailableApplicationsRequest(RequestReader req)
        {
            string repoID = req.GetAttributeValue(XmlAttributes.PATH);
            string prefix = req.GetAttributeValue(XmlAttributes.PREFIX);

            DSRepository dsC = new DSRepository(req.DatastoreDB);
            dsC = dsC.LoadRecord(repoID);

            string path = null;
            string appFullPath = null;
            

            if (dsC == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.VALUE_INVALID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            path = dsC.RepoPath;

            if (!FileSystemOptions.VerifyFolderExists(path))
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID, MessageKeys.PATH_INVALID_HELP, string.Empty);

                return;
            }

            appFullPath = PathOptions.Combine(path, prefix);

            if (!PathOptions.IsInsideFolder(path, appFullPath) || !FileSystemOptions.VerifyFolderExists(appFullPath))
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID_IN, MessageKeys.PATH_INVALID_IN_HELP, string.Empty);
                return;
            }

            eCTDQuery eQuery = new eCTDQuery();
            DirectoryInfo di = new DirectoryInfo(appFullPath);
            // Unlike ReadAvailableDatastores, which only flags application folders, this handler
            // fails with PATH_INVALID_IN_APP when the prefix folder is not one.
            Boolean isAppFlder = eQuery.IseCTDAppFolder(di.FullName);

            if (!isAppFlder)
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID_IN_APP, MessageKeys.PATH_INVALID_IN_HELP_APP, string.Empty);
                return;
            }

            System.Xml.XmlDocument XmlDoc = XMLQuery.GetInitXmlDoc();

            

            
            // Only the first entry of dirs is inspected for the region; the rest are only listed
            // by name.
            List<string> dirs = eQuery.Get4DigitSequenceFolders(di.FullName);

            string appNumber = string.Empty;
            string regionCode = string.Empty;

            List<string> regionCodeList = eQuery.GetRegionCodeList();

            string appPath = PathOptions.Combine(di.FullName, dirs[0]);
            // GetRegionFromFolder returns whether it could read a region and fills regionCode and
            // appNumber through out parameters; appNumber is not used here.
            bool isRegionDeks = eQuery.GetRegionFromFolder(appPath, out regionCode, out appNumber);

            if (!isRegionDeks)
            { 
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_APP_PATH, MessageKeys.INVALID_APP_PATH_HELP, string.Empty);
                return;
            }

            // The region read from disk is lowercased and trimmed before the lookup, and
            // List.Contains is case-sensitive, so regionCodeList must hold lowercase codes to
            // match; for example 'US ' is looked up as 'us'.
            if (!regionCodeList.Contains(regionCode.ToLower().Trim()))
            {
                // The help text names the region in upper case and the application title from
                // GlobalConstants, and it is sent as a literal failure message rather than a
                // MessageKeys entry.
                string helpTxt = @"Region '" + regionCode.ToUpper() + @"' is not configured for this ECTD version. Please contact your administrator/IT administrator";
                helpTxt = helpTxt + @" to configure region '" + regionCode.ToUpper() + "' in " + GlobalConstants.appTitle + " web client.";
                helpTxt += @" Once configured, you could attach the LCM path and/or use the search functionality.";

                req.Response.SetStatusAsFailure(@"Invalid region", helpTxt, string.Empty);

                return;

            }

            for (int iDir = 0; iDir < dirs.Count; ++iDir)
            {
                XmlElement ele = XmlDoc.CreateElement(XmlElements.APP);
                ele.SetAttribute(XmlAttributes.NAME, dirs[iDir]);

                XmlDoc.DocumentElement.AppendChild(ele);
            }

            string result = XmlDoc.OuterXml;
            // The uppercase region is sent as the response's second value, alongside the list of
            // sequence names.
            req.Response.SetStatusAsSuccess(result, regionCode.ToUpper());
        }

        /// <summary>
        /// Searches the whole tree below the repository-plus-prefix folder for application folders,
        /// then drops those already registered as DSApplication records, so the client sees only
        /// the unregistered ones. The repository id and prefix are read under attribute names taken
        /// from StringTable rather than from XmlAttributes.
        /// </summary>
        private void ReadAvailableApplications(RequestReader req)
        {
            string repoID = req.GetAttributeValue(StringTable.Write(-20672472));
            string prefix = req.GetAttributeValue(StringTable.Write(-20666111));

            DSRepository dsC = new DSRepository(req.DatastoreDB);
            dsC = dsC.LoadRecord(repoID);

            string path = null;
            string appFullPath = null;


            if (dsC == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.VALUE_INVALID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            path = dsC.RepoPath;

            if (!FileSystemOptions.VerifyFolderExists(path))
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID, MessageKeys.PATH_INVALID_HELP, string.Empty);

                return;
            }

            appFullPath = PathOptions.Combine(path, prefix);

            if (!PathOptions.IsInsideFolder(path, appFullPath) || !FileSystemOptions.VerifyFolderExists(appFullPath))
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID_IN, MessageKeys.PATH_INVALID_IN_HELP, string.Empty);
                return;
            }

            // repoPathBkSlash is the PathTrim form of the repository root. The recursive
            // GetFullAppList cuts that many characters off each found folder's trimmed full path
            // to get its relative path, so both must be trimmed the same way.
            string repoPathBkSlash = PathOptions.PathTrim(path);

            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();

            XmlNode rootNode = xmlDoc.DocumentElement;

            eCTDQuery eQuery = new eCTDQuery();
            
            List<string> regionCodeList = eQuery.GetRegionCodeList();

            
            GetFullAppList(rootNode, appFullPath, repoPathBkSlash, regionCodeList);

            DSApplication dsApp = new DSApplication(req.DatastoreDB);
            List<DSApplication> appList = dsApp.LoadAllRecords();
            Dictionary<string, string> association = new Dictionary<string, string>();
            
            // Each registered application's RelPath is normalized into the same key form that
            // GetFullAppList(XmlDocument, ...) builds from DistPath: PathTrim, Trim, lowercase,
            // then a leading backslash. For example 'Grp\App1 ' and 'grp\APP1' both end as
            // '\grp\app1' when PathTrim leaves them as they are, so case and surrounding spaces do
            // not prevent a match.
            for (int i = 0; i < appList.Count; ++i)
            {
                DSApplication app = appList[i];

                string appFullPath2 = PathOptions.PathTrim(app.RelPath);
                appFullPath2 = appFullPath2.Trim().ToLower();
                appFullPath2 = @"\" + appFullPath2;

                // Duplicate relative paths collapse into one key; only the presence of a key
                // matters, so the values stay empty.
                if (!association.ContainsKey(appFullPath2))
                {
                    association.Add(appFullPath2, string.Empty);
                }
            }

            GetFullAppList(xmlDoc, association);

            string result = xmlDoc.OuterXml;
            req.Response.SetStatusAsSuccess(result);
        }

        /// <summary>
        /// Removes from the root every child whose DistPath, normalized as in the caller, appears
        /// in association. Matches are gathered first and removed in a second loop, because
        /// removing inside the first loop would shift the ChildNodes indexes and skip the node
        /// after each removed one.
        /// </summary>
        private void GetFullAppList(XmlDocument xmlDoc, Dictionary<string, string> association)
        {
            List<XmlNode> removeItems = new List<XmlNode>();
            XmlNode rootNode = xmlDoc.DocumentElement;
            for (int i = 0; i < rootNode.ChildNodes.Count; ++i)
            {
                XmlNode child = rootNode.ChildNodes[i];
                
                string fname = XMLQuery.GetAttribute(child, XmlAttributes.DistPath);
                string pathTr = PathOptions.PathTrim(fname);
                pathTr = pathTr.Trim().ToLower();
                pathTr = @"\" + pathTr;
                
                if (association.ContainsKey(pathTr))
                {
                    removeItems.Add(child);
                }
            }

            for (int i = 0; i < removeItems.Count; ++i)
            {
                XmlNode child = removeItems[i];
                rootNode.RemoveChild(child);
            }
        }

        /// <summary>
        /// Walks the folder tree depth first from fullAppPath. A folder that eCTDQuery recognizes
        /// as an application folder is recorded and not descended into; any other folder has each
        /// of its subfolders visited in turn. A recognized folder is recorded only when
        /// GetRegionFromFolder can read a region from its first sequence folder, and is otherwise
        /// skipped without a message.
        /// </summary>
        private void GetFullAppList(XmlNode xmlNode, string fullAppPath, string repoPath, List<string> regionCodeList)
        {
            eCTDQuery eQuery = new eCTDQuery();
            Boolean isAppFlder = eQuery.IseCTDAppFolder(fullAppPath);
            DirectoryInfo fullAppPathDI = new DirectoryInfo(fullAppPath);

            
            if (isAppFlder)
            {
                List<string> dirs = eQuery.Get4DigitSequenceFolders(fullAppPathDI.FullName);

                string appNumber = string.Empty;
                string regionCode = string.Empty;

                string appPath = PathOptions.Combine(fullAppPathDI.FullName, dirs[0]);
                bool isRegionDeks = eQuery.GetRegionFromFolder(appPath, out regionCode, out appNumber);

                if (isRegionDeks)
                {
                    // NAME and AppPath both carry only the folder's own name, while DistPath
                    // carries the path relative to the repository root.
                    XmlElement ele = xmlNode.OwnerDocument.CreateElement(XmlElements.App);
                    ele.SetAttribute(XmlAttributes.NAME, fullAppPathDI.Name);
                    ele.SetAttribute(XmlAttributes.AppPath, fullAppPathDI.Name);
                    ele.SetAttribute(XmlAttributes.Region, regionCode.ToUpper());

                    string fPath = PathOptions.PathTrim(fullAppPathDI.FullName);
                    // With repoPath 'D:\repo' (7 characters) and fPath 'D:\repo\grp\app1',
                    // Substring(7) gives '\grp\app1', and PathTrim is then applied to that result.
                    // This relies on fPath starting with the same text as repoPath.
                    string dPath = fPath.Substring(repoPath.Length);
                    dPath = PathOptions.PathTrim(dPath);

                    ele.SetAttribute(XmlAttributes.DistPath, dPath);

                    xmlNode.AppendChild(ele);
                }
            }
            else
            {
                DirectoryInfo[] dis = fullAppPathDI.GetDirectories();

                if (dis != null)
                {
                    for (int iD = 0; iD < dis.Length; ++iD)
                    {
                        DirectoryInfo appPathDI = dis[iD];
                        GetFullAppList(xmlNode, appPathDI.FullName, repoPath, regionCodeList);
                    }   
                }
            }

        }

        /// <summary>
        /// Returns the whole navigation tree with no filtering; LoadHome builds the same tree and
        /// prunes it for one user.
        /// </summary>
        private void LoadFullNav(RequestReader req)
        {
            XmlDocument navW = GetNavFullXMLDocument(req);

            req.Response.SetStatusAsSuccess(navW.OuterXml);
        }

        /// <summary>
        /// Returns every user and every user group, each flagged Assigned True or False according
        /// to whether it is linked to the requested application. All nodes start as False, then
        /// lookups by lowercased, trimmed id switch the linked ones to True.
        /// </summary>
        private void LoadAdmin(RequestReader req)
        {
            string appID = req.GetAttributeValue(XmlAttributes.ApplicationID);

            

            System.Collections.Generic.Dictionary<string, System.Xml.XmlNode> listAssociationUser = new Dictionary<string, XmlNode>();
            System.Collections.Generic.Dictionary<string, System.Xml.XmlNode> listAssociationGroup = new Dictionary<string, XmlNode>();

            DSUser dsUser = new DSUser(req.DatastoreDB);
            DSUserGroup dsUserGroup = new DSUserGroup(req.DatastoreDB);

            String userAll = dsUser.GetAllDataXML();
            string userGrpAll = dsUserGroup.GetAllDataXML();

            System.Xml.XmlDocument xmlDocUser = new System.Xml.XmlDocument();
            xmlDocUser.LoadXml(userAll);

            

            
            for (int iu = 0; iu < xmlDocUser.DocumentElement.ChildNodes.Count; ++iu)
            {
                System.Xml.XmlNode xmlUserNode = xmlDocUser.DocumentElement.ChildNodes[iu];

                XMLQuery.SetAttribute(xmlUserNode, XmlAttributes.Assigned, XMLAttributeValues.False);

                string uID = XMLQuery.GetAttribute(xmlUserNode, XmlAttributes.UserID);
                uID = uID.ToLower().Trim();
                // Dictionary.Add throws ArgumentException if two users share an id after
                // lowercasing and trimming, for example 'Ann' and 'ann '.
                listAssociationUser.Add(uID, xmlUserNode);

            }

            System.Xml.XmlDocument xmlDocUserGroup = new System.Xml.XmlDocument();
            xmlDocUserGroup.LoadXml(userGrpAll);

            for (int iu = 0; iu < xmlDocUserGroup.DocumentElement.ChildNodes.Count; ++iu)
            {
                System.Xml.XmlNode xmlUserGrpNode = xmlDocUserGroup.DocumentElement.ChildNodes[iu];

                XMLQuery.SetAttribute(xmlUserGrpNode, XmlAttributes.Assigned, XMLAttributeValues.False);

                string gID = XMLQuery.GetAttribute(xmlUserGrpNode, XmlAttributes.UserGrpID);
                gID = gID.ToLower().Trim();
                listAssociationGroup.Add(gID, xmlUserGrpNode);
            }

            //assignment
            DSAppUsers dsAppUsers = new DSAppUsers(req.DatastoreDB);
            List<DSAppUsers> listUsers = dsAppUsers.LoadAllRecordsByApplication(appID);

            for (int iu = 0; iu < listUsers.Count; ++iu)
            {
                DSAppUsers appUser = listUsers[iu];
                // Links with an empty user id are skipped, and ids that are not among the loaded
                // users are ignored rather than reported.
                if (TextOption.IsEmpty(appUser.UserID))
                {
                    continue;
                }

                string userID = appUser.UserID.ToLower().Trim();

                if (listAssociationUser.ContainsKey(userID))
                {
                    XmlNode chNode = listAssociationUser[userID];
                    XMLQuery.SetAttribute(chNode, XmlAttributes.Assigned, XMLAttributeValues.True);
                }
            }

            DSAppGroups dsAppGRoup = new DSAppGroups(req.DatastoreDB);
            List<DSAppGroups> listGroups = dsAppGRoup.LoadAllRecordsByApplication(appID);

            for (int iu = 0; iu < listGroups.Count; ++iu)
            {
                DSAppGroups appGroup = listGroups[iu];
                if (TextOption.IsEmpty(appGroup.GroupID))
                {
                    continue;
                }

                string gID = appGroup.GroupID.ToLower().Trim();

                if (listAssociationGroup.ContainsKey(gID))
                {
                    XmlNode chNode = listAssociationGroup[gID];
                    XMLQuery.SetAttribute(chNode, XmlAttributes.Assigned, XMLAttributeValues.True);
                }
            }

            // The two documents go back as separate response values, users first and groups
            // second.
            req.Response.SetStatusAsSuccess(xmlDocUser.OuterXml, xmlDocUserGroup.OuterXml);
        }

        /// <summary>
        /// Builds the navigation tree for one user. Products are filtered by the Client flag and by
        /// whether the user's own links or group links reach the application. Every product that
        /// survives is marked Checked together with its ancestors, and unchecked nodes are dropped.
        /// The recent-sequence list goes back as the second response value.
        /// </summary>
        private void LoadHome(RequestReader req)
        {
            string userID = req.GetAttributeValue(XmlAttributes.UID);

            XmlDocument navDoc = GetNavFullXMLDocument(req);

            // association holds the lowercased ids of applications linked to the user directly or
            // through a group; its values are unused.
            Dictionary<string, string> association = new Dictionary<string, string>();

            DSAppUsers dsAppUsers = new DSAppUsers(req.DatastoreDB);
            List<DSAppUsers> lstAppUsers = dsAppUsers.LoadAllRecordsByUser(userID);

            DSAppGroups dsAppGroups = new DSAppGroups(req.DatastoreDB);
            List<DSAppGroups> lstAppGroup = dsAppGroups.LoadAllRecordsByUser(userID);

            
            //assign the User association
            for (int i = 0; i < lstAppUsers.Count; ++i)
            {
                DSAppUsers appUser = lstAppUsers[i];
                if (TextOption.IsEmpty(appUser.ApplicationID))
                {
                    continue;
                }

                string appID = appUser.ApplicationID.ToLower().Trim();

                if (!association.ContainsKey(appID))
                {
                    association.Add(appID, string.Empty);
                }
            }

            //assign the Group of the user
            for (int i = 0; i < lstAppGroup.Count; ++i)
            {
                DSAppGroups appGroup = lstAppGroup[i];
                if (TextOption.IsEmpty(appGroup.ApplicationID))
                {
                    continue;
                }

                string appID = appGroup.ApplicationID.ToLower().Trim();

                if (!association.ContainsKey(appID))
                {
                    association.Add(appID, string.Empty);
                }
            }

            List<XmlNode> removeItems = new List<XmlNode>();

            // For each node from ListProduct, Client False always removes it. With IsUserApp True
            // the node stays only if the user is linked to it; with IsUserApp False it is removed
            // if the user is linked. So an application with IsUserApp True is shown only to linked
            // users, and one with IsUserApp False is shown to everyone except linked users.
            XmlNodeList productNodes = navDoc.SelectNodes(XmlXPathQuery.ListProduct);
            for (int i = 0; i < productNodes.Count; ++i)
            {
                XmlNode pNode = productNodes[i];

                string appId = XMLQuery.GetAttribute(pNode, XmlAttributes.ID);
                appId = appId.Trim().ToLower();

                // bool.Parse accepts only 'True' or 'False' in any letter case, so a node whose
                // Client or IsUserApp attribute holds anything else makes it throw and ends the
                // request.
                bool client = bool.Parse(XMLQuery.GetAttribute(pNode, XmlAttributes.Client));
                if (client == false)
                {
                    removeItems.Add(pNode);
                    continue;
                }

                bool userApp = bool.Parse(XMLQuery.GetAttribute(pNode, XmlAttributes.IsUserApp));
                if (userApp)
                {
                    if (association.ContainsKey(appId) == false)
                    {
                        removeItems.Add(pNode);
                    }
                }
                else
                {
                    if (association.ContainsKey(appId))
                    {
                        removeItems.Add(pNode);
                        continue;
                    }
                }
            }


            //remove all non client items

            for (int i = 0; i < removeItems.Count; ++i)
            {
                // Nodes are collected first and removed here, so the node list read by the
                // filtering loop stays unchanged while it is read.
                XmlNode rItem = removeItems[i];
                rItem.ParentNode.RemoveChild(rItem);
            }

            // The query is rerun so that the marking pass sees only the products that survived the
            // removal.
            productNodes = navDoc.SelectNodes(XmlXPathQuery.ListProduct);

            //mark the products accordingly
            for (int i = 0; i < productNodes.Count; ++i)
            {
                XmlNode pNode = productNodes[i];
                XMLQuery.SetAttribute(pNode, XmlAttributes.Checked, XMLAttributeValues.True);
                // Walks up from the product, marking each ancestor Checked, and stops at the
                // document root or at the first ancestor already marked, since everything above
                // that one was marked by an earlier product. For two applications under the same
                // region node, the first marks the region, indication, product, family and root,
                // and the second stops at the region.
                while (pNode != null)
                {
                    if (pNode.Equals(navDoc.DocumentElement))
                    {
                        break;
                    }

                    pNode = pNode.ParentNode;

                    string chk = XMLQuery.GetAttribute(pNode, XmlAttributes.Checked);

                    if(TextOption.TextEquals(chk,XMLAttributeValues.True))
                        break;

                    XMLQuery.SetAttribute(pNode, XmlAttributes.Checked, XMLAttributeValues.True);

                    if(pNode == null)
                        break;

                    if(pNode.Equals(navDoc.DocumentElement))
                        break;


                }
            }

            removeItems.Clear();

            //search for all non-checked items and remove

            productNodes = navDoc.SelectNodes(XmlXPathQuery.ListProductAll);
            // ListProductAll drives the final sweep, in which every node not marked Checked is
            // collected and then removed.
            for (int i = 0; i < productNodes.Count; ++i)
            {
                XmlNode pNode = productNodes[i];
                string chk = XMLQuery.GetAttribute(pNode, XmlAttributes.Checked);
                if (!TextOption.TextEquals(chk, XMLAttributeValues.True))
                {
                    removeItems.Add(pNode);
                }

            }

            for (int i = 0; i < removeItems.Count; ++i)
            {
                XmlNode rItem = removeItems[i];
                if (rItem.ParentNode != null)
                {
                    rItem.ParentNode.RemoveChild(rItem);
                }
            }

            // RecentSeqList is built from the request and handed the pruned tree rather than the
            // full one.
            RecentSeqList rSeqList = new RecentSeqList(req);

            

            string recents = rSeqList.GetRecentEntryList(navDoc);

            req.Response.SetStatusAsSuccess(navDoc.OuterXml, recents);
           
        }

        /// <summary>
        /// Does the same Assigned marking of users and groups as LoadAdmin, but the id passed to
        /// the association lookups is the SearchText attribute. The response adds a third value
        /// holding all active applications from GetAllActiveDataXML.
        /// </summary>
        private void LoadRapidNav(RequestReader req)
        {
            string searchText = req.GetAttributeValue(XmlAttributes.SearchText);


            System.Collections.Generic.Dictionary<string, System.Xml.XmlNode> listAssociationUser = new Dictionary<string, XmlNode>();
            System.Collections.Generic.Dictionary<string, System.Xml.XmlNode> listAssociationGroup = new Dictionary<string, XmlNode>();

            DSUser dsUser = new DSUser(req.DatastoreDB);
            DSUserGroup dsUserGroup = new DSUserGroup(req.DatastoreDB);

            String userAll = dsUser.GetAllDataXML();
            string userGrpAll = dsUserGroup.GetAllDataXML();

            System.Xml.XmlDocument xmlDocUser = new System.Xml.XmlDocument();
            xmlDocUser.LoadXml(userAll);

            for (int iu = 0; iu < xmlDocUser.DocumentElement.ChildNodes.Count; ++iu)
            {
                System.Xml.XmlNode xmlUserNode = xmlDocUser.DocumentElement.ChildNodes[iu];

                XMLQuery.SetAttribute(xmlUserNode, XmlAttributes.Assigned, XMLAttributeValues.False);

                string uID = XMLQuery.GetAttribute(xmlUserNode, XmlAttributes.UserID);
                uID = uID.ToLower().Trim();
                listAssociationUser.Add(uID, xmlUserNode);

            }

            

            System.Xml.XmlDocument xmlDocUserGroup = new System.Xml.XmlDocument();
            xmlDocUserGroup.LoadXml(userGrpAll);

            for (int iu = 0; iu < xmlDocUserGroup.DocumentElement.ChildNodes.Count; ++iu)
            {
                System.Xml.XmlNode xmlUserGrpNode = xmlDocUserGroup.DocumentElement.ChildNodes[iu];

                XMLQuery.SetAttribute(xmlUserGrpNode, XmlAttributes.Assigned, XMLAttributeValues.False);

                string gID = XMLQuery.GetAttribute(xmlUserGrpNode, XmlAttributes.UserGrpID);
                gID = gID.ToLower().Trim();
                listAssociationGroup.Add(gID, xmlUserGrpNode);
            }

            //assignment
            DSAppUsers dsAppUsers = new DSAppUsers(req.DatastoreDB);
            List<DSAppUsers> listUsers = dsAppUsers.LoadAllRecordsByApplication(searchText);

            for (int iu = 0; iu < listUsers.Count; ++iu)
            {
                DSAppUsers appUser = listUsers[iu];
                if (TextOption.IsEmpty(appUser.UserID))
                {
                    continue;
                }

                string userID = appUser.UserID.ToLower().Trim();

                if (listAssociationUser.ContainsKey(userID))
                {
                    XmlNode chNode = listAssociationUser[userID];
                    XMLQuery.SetAttribute(chNode, XmlAttributes.Assigned, XMLAttributeValues.True);
                }
            }

            DSAppGroups dsAppGRoup = new DSAppGroups(req.DatastoreDB);
            List<DSAppGroups> listGroups = dsAppGRoup.LoadAllRecordsByApplication(searchText);

            for (int iu = 0; iu < listGroups.Count; ++iu)
            {
                DSAppGroups appGroup = listGroups[iu];
                if (TextOption.IsEmpty(appGroup.GroupID))
                {
                    continue;
                }

                string gID = appGroup.GroupID.ToLower().Trim();

                if (listAssociationGroup.ContainsKey(gID))
                {
                    XmlNode chNode = listAssociationGroup[gID];
                    XMLQuery.SetAttribute(chNode, XmlAttributes.Assigned, XMLAttributeValues.True);
                }
            }

            DSApplication dsApplication = new DSApplication(req.DatastoreDB);
            string appList = dsApplication.GetAllActiveDataXML();

            req.Response.SetStatusAsSuccess(xmlDocUser.OuterXml, xmlDocUserGroup.OuterXml, appList);
        }

        /// <summary>
        /// Returns the tree built by GetSecurityTreeXMLDocument as the single response value.
        /// </summary>
        private void LoadSecurityTree(RequestReader req)
        {
            XmlDocument secW = GetSecurityTreeXMLDocument(req);

            req.Response.SetStatusAsSuccess(secW.OuterXml);
        }

        /// <summary>
        /// The application security tree AdmManageApp draws: each repository, the applications
        /// under it, and the user groups and users each application is assigned, all RepoGroup
        /// nodes. An application node carries its id under SAAPPID and GroupSid and the kind
        /// "Application" under isEditable; a group or user node carries its application's id.
        /// </summary>
        public XmlDocument GetSecurityTreeXMLDocument(RequestReader request)
        {
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();

            // Group names are keyed by lowercased, trimmed group id, so two groups whose ids
            // differ only in case or spacing make Add throw. User names come from
            // GetUserDictionary, whose keys are compared below against lowercased, trimmed user
            // ids.
            Dictionary<string, string> groupNames = new Dictionary<string, string>();
            List<DSUserGroup> lGroups = new DSUserGroup(request.DatastoreDB).LoadAllRecords();
            for (int i = 0; i < lGroups.Count; ++i)
            {
                groupNames.Add(lGroups[i].GroupID.ToLower().Trim(), lGroups[i].GroupName);
            }

            Dictionary<string, string> userNames = new DSUser(request.DatastoreDB).GetUserDictionary();

            DSAppGroups dsAppGroups = new DSAppGroups(request.DatastoreDB);
            DSAppUsers dsAppUsers = new DSAppUsers(request.DatastoreDB);
            List<DSApplication> lApps = new DSApplication(request.DatastoreDB).LoadAllRecords();
            List<DSRepository> lRepos = new DSRepository(request.DatastoreDB).LoadAllRecords();

            // Applications are matched to a repository with TextEquals on RepoID, so the full
            // application list is scanned once per repository, and an application whose RepoID
            // matches no repository appears nowhere in the tree. Link entries whose group or user
            // id is not among the loaded names are skipped.
            for (int r = 0; r < lRepos.Count; ++r)
            {
                DSRepository repo = lRepos[r];
                XmlNode repoNode = AddSecurityNode(xmlDoc.DocumentElement, string.Empty, repo.RepoName, string.Empty);

                for (int a = 0; a < lApps.Count; ++a)
                {
                    DSApplication app = lApps[a];
                    if (!TextOption.TextEquals(app.RepoID, repo.RepoID))
                    {
                        continue;
                    }

                    XmlNode appNode = AddSecurityNode(repoNode, app.AppID, app.AppID, "Application");

                    List<DSAppGroups> appGroups = dsAppGroups.LoadAllRecordsByApplication(app.AppID);
                    for (int g = 0; g < appGroups.Count; ++g)
                    {
                        string gID = appGroups[g].GroupID.ToLower().Trim();
                        if (groupNames.ContainsKey(gID))
                        {
                            AddSecurityNode(appNode, app.AppID, groupNames[gID], string.Empty);
                        }
                    }

                    List<DSAppUsers> appUsers = dsAppUsers.LoadAllRecordsByApplication(app.AppID);
                    for (int u = 0; u < appUsers.Count; ++u)
                    {
                        string uID = appUsers[u].UserID.ToLower().Trim();
                        if (userNames.ContainsKey(uID))
                        {
                            AddSecurityNode(appNode, app.AppID, userNames[uID], string.Empty);
                        }
                    }
                }
            }

            return xmlDoc;
        }

        /// <summary>
        /// Appends one RepoGroup element under parent and returns it so that callers can nest
        /// children. The element is created from parent.OwnerDocument, which keeps it in the same
        /// document as its parent.
        /// </summary>
        private XmlNode AddSecurityNode(XmlNode parent, string appID, string groupSid, string kind)
        {
            XmlElement chEle = parent.OwnerDocument.CreateElement("RepoGroup");
            chEle.SetAttribute("SAAPPID", appID);
            chEle.SetAttribute("GroupSid", groupSid);
            chEle.SetAttribute("isEditable", kind);
            parent.AppendChild(chEle);
            return chEle;
        }

        /// <summary>
        /// Builds a tree of Product elements whose TrackBy attribute tells their level. Product
        /// families sit at the root, cloned products under each family, cloned indications under
        /// each product, one region node per region under an indication, and active applications
        /// under their region node. An application is placed only where its family, product and
        /// indication ids match an existing chain. Each application also gets IsUserApp, which says
        /// whether any user or group link names it.
        /// </summary>
        public XmlDocument GetNavFullXMLDocument(RequestReader request)
        {
            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            

            // userApps collects the lowercased ids of applications that have at least one user
            // link or group link with a non-empty id; its values are unused.
            Dictionary<string, string> userApps = new Dictionary<string, string>();

            DSAppUsers dsUser = new DSAppUsers(request.DatastoreDB);
            List<DSAppUsers> lUsers = dsUser.LoadAllRecords();
            for (int i = 0; i < lUsers.Count; ++i)
            {
                DSAppUsers appUser = lUsers[i];
                if (TextOption.IsEmpty(appUser.UserID))
                {
                    continue;
                }

                string appID = appUser.ApplicationID.ToLower().Trim();
                if (!userApps.ContainsKey(appID))
                {
                    userApps.Add(appID, string.Empty);
                }
            }

            DSAppGroups dsGroup = new DSAppGroups(request.DatastoreDB);
            List<DSAppGroups> lGroups = dsGroup.LoadAllRecords();

            for (int i = 0; i < lGroups.Count; ++i)
            {
                DSAppGroups appGroup = lGroups[i];
                if (TextOption.IsEmpty(appGroup.GroupID))
                {
                    continue;
                }

                string appID = appGroup.ApplicationID.ToLower().Trim();
                if (!userApps.ContainsKey(appID))
                {
                    userApps.Add(appID, string.Empty);
                }
            }

            // productNames and indNames hold template elements keyed by lowercased, trimmed id.
            // These templates are never attached themselves, only cloned, so a product that
            // belongs to two families gets an independent copy under each. Two products or two
            // indications that share an id after normalization make Add throw.
            Dictionary<string, System.Xml.XmlNode> productNames = new Dictionary<string, XmlNode>();

            DSProduct dsProducts = new DSProduct(request.DatastoreDB);
            List<DSProduct> lProds = dsProducts.LoadAllRecords();
            for (int i = 0; i < lProds.Count; ++i)
            {
                DSProduct product = lProds[i];
                
                XmlElement chEle = xmlDoc.CreateElement(XmlElements.Product);

                

                chEle.SetAttribute(XmlAttributes.ID, product.ProdID);
                chEle.SetAttribute(XmlAttributes.NAME, product.ProdName);
                chEle.SetAttribute(XmlAttributes.TrackBy, XmlElements.Prod);

                

                string pName = product.ProdID.ToLower().Trim();
                productNames.Add(pName, chEle);
            }

            Dictionary<string, XmlNode> indNames = new Dictionary<string, XmlNode>();

            DSIndication dsInd = new DSIndication(request.DatastoreDB);
            List<DSIndication> lIns = dsInd.LoadAllRecords();
            for (int i = 0; i < lIns.Count; ++i)
            {
                DSIndication ind = lIns[i];
                XmlElement chEle = xmlDoc.CreateElement(XmlElements.Product);
                chEle.SetAttribute(XmlAttributes.ID, ind.IndicationID);
                chEle.SetAttribute(XmlAttributes.NAME, ind.IndicationName);
                chEle.SetAttribute(XmlAttributes.TrackBy, XmlElements.Indication);

                

                string pName = ind.IndicationID.ToLower().Trim();
                indNames.Add(pName, chEle);

            }

            // prodProdF maps a family id to the ids of its member products, and prodInd below maps
            // a product id to its indication ids. Both use lowercased, trimmed ids and create a
            // new list the first time a key is seen.
            Dictionary<string, List<string>> prodProdF = new Dictionary<string, List<string>>();

            DSProductFamilyMembers dsPfmem = new DSProductFamilyMembers(request.DatastoreDB);
            List<DSProductFamilyMembers> lProdMembers = dsPfmem.LoadAllRecords();
            for(int i=0;i<lProdMembers.Count;++i)
            {
                DSProductFamilyMembers pfm = lProdMembers[i];
                string gID = pfm.ProductID.ToLower().Trim();
                string pID = pfm.ProdFamilyID.ToLower().Trim();

                List<string> gList = null;

                if(prodProdF.ContainsKey(pID))
                {
                    gList = prodProdF[pID];
                }
                else
                {   
                    gList = new List<string>();
                    prodProdF.Add(pID, gList);
                }

                gList.Add(gID);
            }

            Dictionary<string, List<string>> prodInd = new Dictionary<string, List<string>>();
            DSProductMembers dsPmem = new DSProductMembers(request.DatastoreDB);
            List<DSProductMembers> lpms = dsPmem.LoadAllRecords();
            for (int i = 0; i < lpms.Count; ++i)
            {
                DSProductMembers pm = lpms[i];
                string prodID = pm.ProductID.ToLower().Trim();
                string indID = pm.IndicationID.ToLower().Trim();

                List<string> iList = null;

                if (prodInd.ContainsKey(prodID))
                {
                    iList = prodInd[prodID];
                }
                else
                {
                    iList = new List<string>();
                    prodInd.Add(prodID, iList);
                }

                iList.Add(indID);
            }


            DSProductFamily dsPf = new DSProductFamily(request.DatastoreDB);
            List<DSProductFamily> lProdF = dsPf.LoadAllRecords();

            Dictionary<string, XmlNode> prodPairNodes = new Dictionary<string, XmlNode>();

            for (int i = 0; i < lProdF.Count; ++i)
            {

                DSProductFamily pFam = lProdF[i];
                XmlElement pFamNode = xmlDoc.CreateElement(XmlElements.Product);
                pFamNode.SetAttribute(XmlAttributes.ID, pFam.ProdFamilyID);
                pFamNode.SetAttribute(XmlAttributes.NAME, pFam.ProdFamilyName);
                pFamNode.SetAttribute(XmlAttributes.TrackBy, XmlElements.ProductF);

                // Every family is attached to the root even when it has no members, in which case
                // it stays a leaf.
                xmlDoc.DocumentElement.AppendChild(pFamNode);

                string pfID = pFam.ProdFamilyID.ToLower().Trim();

                if (prodProdF.ContainsKey(pfID) == false)
                {
                    continue;
                }

                List<string> listProdIns = prodProdF[pfID];

                for (int iInd = 0; iInd < listProdIns.Count; ++iInd)
                {
                    string prodKey = listProdIns[iInd];
                    if (productNames.ContainsKey(prodKey) == false)
                    {
                        continue;
                    }
                    // After Clone, prodChendNode is the copy attached under this family;
                    // indications go under that copy, not under the template in productNames.
                    XmlNode prodChendNode = productNames[prodKey];
                    prodChendNode = prodChendNode.Clone();
                    pFamNode.AppendChild(prodChendNode);

                    prodKey = prodKey.ToLower().Trim();

                    if (prodInd.ContainsKey(prodKey) == false)
                    {
                        continue;
                    }

                    List<string> listIDIn = prodInd[prodKey];

                    for (int iinD = 0; iinD < listIDIn.Count; ++iinD)
                    {
                        string indKey = listIDIn[iinD];
                        if (indNames.ContainsKey(indKey) == false)
                        {
                            continue;
                        }

                        XmlNode indChendNode = indNames[indKey];

                        indChendNode = indChendNode.Clone();
                        
                        prodChendNode.AppendChild(indChendNode);

                        // ppKey joins the family, product and indication ids with SPLITOR, as in
                        // 'fam1' + SPLITOR + 'prod1' + SPLITOR + 'ind1', and applications build
                        // the same key below to find their place. If a chain occurs twice, for
                        // example a product listed twice under one family, Add throws on the
                        // repeated key.
                        string ppKey = pfID + GlobalConstants.SPLITOR + prodKey + GlobalConstants.SPLITOR + indKey;

                        prodPairNodes.Add(ppKey, indChendNode);


                    }

                }

            }

            DSApplication dsApp = new DSApplication(request.DatastoreDB);
            string allActiveXML = dsApp.GetAllActiveDataXML();

            XmlDocument xmlDocReader = new XmlDocument();
            // The active application list is parsed into its own document, so each application
            // node has to be imported into xmlDoc before it can be attached there.
            xmlDocReader.LoadXml(allActiveXML);

            XmlNode appNode = xmlDocReader.DocumentElement;

            for (int node=0;node<appNode.ChildNodes.Count;++node)
            {
                    XmlNode chNode = appNode.ChildNodes[node];
                    string appID = XMLQuery.GetAttribute(chNode, XmlAttributes.ApplicationID);
                    string prodFamily = XMLQuery.GetAttribute(chNode, XmlAttributes.PRODUCT_FAMILY);
                    string prod = XMLQuery.GetAttribute(chNode, XmlAttributes.PRODUCT);
                    string ind = XMLQuery.GetAttribute(chNode, XmlAttributes.INDICATION);
                    string region = XMLQuery.GetAttribute(chNode, XmlAttributes.REGION);
                    string userApp = XMLQuery.GetAttribute(chNode, XmlAttributes.UserApp);
                    string swID = XMLQuery.GetAttribute(chNode,XmlAttributes.SWID);
                    // The application's key is built from its own attributes in the same
                    // lowercase, trimmed form as ppKey; an application whose chain matches no key
                    // is left out of the tree.
                    string proPair = prodFamily.ToLower().Trim() + GlobalConstants.SPLITOR + prod.ToLower().Trim() + GlobalConstants.SPLITOR + ind.ToLower().Trim();
                    proPair = proPair.Trim().ToLower();
                    
                    string appName = XMLQuery.GetAttribute(chNode, XmlAttributes.AppName);

                    
                    // Attributes are renamed to the navigation form: ApplicationID moves to ID and
                    // AppName to NAME, TrackBy marks the node as an application, and UserApp and
                    // SWID are copied to their navigation names.
                    XMLQuery.SetAttribute(chNode, XmlAttributes.ID, appID);
                    XMLQuery.SetAttribute(chNode, XmlAttributes.TrackBy, XmlElements.App);
                    XMLQuery.SetAttribute(chNode, XmlAttributes.NAME, appName);
                    XMLQuery.SetAttribute(chNode, XmlAttributes.NavUserApp, userApp);
                    XMLQuery.SetAttribute(chNode, XmlAttributes.NavSWID, swID);
                    chNode.Attributes.RemoveNamedItem(XmlAttributes.ApplicationID);
                    chNode.Attributes.RemoveNamedItem(XmlAttributes.AppName);

                    bool isUser = userApps.ContainsKey(appID.ToLower().Trim());

                    XMLQuery.SetAttribute(chNode, XmlAttributes.IsUserApp, isUser.ToString());
                    if (prodPairNodes.ContainsKey(proPair))
                    {
                        XmlNode prodPairNode = prodPairNodes[proPair];
                        // ImportNode with deep set to true copies the node and its children into
                        // the navigation document; the original stays in xmlDocReader.
                        chNode = prodPairNode.OwnerDocument.ImportNode(chNode, true);

                        // There is one region node per region value under each indication node.
                        // The first application of a region creates it and later ones reuse it, so
                        // three applications with region 'r1' under one indication share a single
                        // 'r1' node.
                        XmlNode informationNode = XMLQuery.GetSingleChildWithAttribute(prodPairNode, XmlElements.Product, XmlAttributes.ID, region);
                        if (informationNode == null)
                        {
                            informationNode = prodPairNode.OwnerDocument.CreateElement(XmlElements.Product);
                            XMLQuery.SetAttribute(informationNode, XmlAttributes.ID, region);
                            XMLQuery.SetAttribute(informationNode, XmlAttributes.TrackBy, XmlElements.RappInfo);
                            XMLQuery.SetAttribute(informationNode, XmlAttributes.NAME, region);
                            prodPairNode.AppendChild(informationNode);
                        }

                        informationNode.AppendChild(chNode);
                    }
            }

            return xmlDoc;

        }

        /// <summary>
        /// Returns the application's four-digit sequence folder names as one joined string and sets
        /// RecordsAffected to their count. The editable-sequence XML from DSSubmission goes back as
        /// the second value.
        /// </summary>
        private void LoadEditableSequences(RequestReader req)
        {
            string appID = req.GetAttributeValue(XmlAttributes.ApplicationID);

            DSApplication dsC = new DSApplication(req.DatastoreDB);
            dsC = dsC.LoadRecord(appID);

            if (dsC == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_OPENMNG_APPID, MessageKeys.VALUE_INVALID_HELP, string.Empty);
                return;
            }

            DSRepository dsRepo = new DSRepository(req.DatastoreDB);
            dsRepo = dsRepo.LoadRecord(dsC.RepoID);

            if (dsRepo == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_REPO_ID, MessageKeys.VALUE_INVALID_HELP, string.Empty);
                return;
            }

            string appPath = PathOptions.Combine(dsRepo.RepoPath, dsC.RelPath);

            eCTDQuery eQuery = new eCTDQuery();

            List<string> dirs = eQuery.Get4DigitSequenceFolders(appPath);

            string seqList = string.Empty;
            for (int i = 0; i < dirs.Count; ++i)
            {
                string seqDir = dirs[i];
                // Each name is appended after a separator, so three folders give
                // SPLITOR+'0000'+SPLITOR+'0001'+SPLITOR+'0002'; TrimStart then strips any leading
                // '|' characters.
                seqList = seqList + GlobalConstants.SPLITOR + seqDir;
            }

            seqList = seqList.TrimStart(new char[] { '|' });

            req.Response.SetRecordsAffected(dirs.Count);

            DSSubmission dsSubmission = new DSSubmission(req.DatastoreDB);
            string editableSeqs = dsSubmission.GetAllEditableSeqXML(appID);

            req.Response.SetStatusAsSuccess(seqList, editableSeqs);
        }

        /// <summary>
        /// Filters all applications. A non-empty Region must equal the application's region through
        /// TextEquals. If any of application number, name or repository text is given, at least one
        /// given value must occur as a case-insensitive substring of its field. With name 'abc' and
        /// number '12', an application numbered '0123' and named 'xyz' still matches. With no
        /// criteria, every application is returned.
        /// </summary>
        private void ApplictionSearchGet(RequestReader request)
        {
            string searchRegion = request.GetAttributeValue(XmlAttributes.Region);
            string searchAppNumber = request.GetAttributeValue(XmlAttributes.AppNumber);
            string searchAppName = request.GetAttributeValue(XmlAttributes.AppName);
            string searchRepo = request.GetAttributeValue(XmlAttributes.RepoID);

           

            XmlDocument xmlDoc = XMLQuery.GetInitXmlDoc();
            DSApplication app = new DSApplication(request.DatastoreDB);
            System.Collections.Generic.List<DSApplication> listApp = app.LoadAllRecords();
            for(int i=0;i<listApp.Count;++i)
            {
                DSApplication theApp = listApp[i];

                if(!TextOption.IsEmpty(searchRegion))
                {
                    if(!TextOption.TextEquals(theApp.Region, searchRegion))
                    {
                        continue;
                    }
                }

                bool sAppNumber = !TextOption.IsEmpty(searchAppNumber);
                bool sAppName = !TextOption.IsEmpty(searchAppName);
                bool sRepo = !TextOption.IsEmpty(searchRepo);

                if(sAppNumber || sAppName || sRepo)
                {
                    bool contains = false;

                    if (sAppName)
                    {
                        contains = contains || theApp.AppName.ToLower().Contains(searchAppName.ToLower());
                    }

                    if (sAppNumber)
                    {
                        contains = contains || theApp.AppNumber.ToLower().Contains(searchAppNumber.ToLower());
                    }

                    if (sRepo)
                    {
                        // The repository criterion is matched as a substring of the application's
                        // relative path, not against its repository id.
                        contains = contains || theApp.RelPath.ToLower().Contains(searchRepo.ToLower());
                    }

                    if (!contains)
                    {
                        continue;
                    }

                    
                }

                //add to list
                XmlNode tmpAppNode = xmlDoc.CreateElement(XmlElements.Product);

                // Results use the ApplicationID, AppName and DistPath attribute names, unlike the
                // ID and NAME names used by navigation nodes.
                XMLQuery.SetAttribute(tmpAppNode, XmlAttributes.ApplicationID, theApp.AppID);
                XMLQuery.SetAttribute(tmpAppNode, XmlAttributes.APPNUMBER, theApp.AppNumber);
                XMLQuery.SetAttribute(tmpAppNode, XmlAttributes.REGION, theApp.Region);
                XMLQuery.SetAttribute(tmpAppNode, XmlAttributes.AppName, theApp.AppName);
                XMLQuery.SetAttribute(tmpAppNode, XmlAttributes.DistPath, theApp.RelPath);

                xmlDoc.DocumentElement.AppendChild(tmpAppNode);
            }

            request.Response.SetStatusAsSuccess(xmlDoc.OuterXml);
            
        }

        /// <summary>
        /// Answers the add-to-favourites event with the XML of active user names from DSUser.
        /// </summary>
        private void LoadActiveUserNames(RequestReader req)
        {
            DSUser dsUser = new DSUser(req.DatastoreDB);
            string userNames = dsUser.GetAllActiveUserNameXML();

            req.Response.SetStatusAsSuccess(userNames);
        }

        /// <summary>
        /// FavouritesHandler is built from the request, and the favourites list string it returns
        /// is passed on unchanged as the response.
        /// </summary>
        private void LoadFavourites(RequestReader req)
        {
            string userID = req.GetAttributeValue(XmlAttributes.UID);
            
            FavouritesHandler favouriteHandler = new FavouritesHandler(req);
            string resultStr = favouriteHandler.GeFavouritesList();

            req.Response.SetStatusAsSuccess(resultStr);
        }
        /// <summary>
        /// Deletes one favourites entry, then returns the list read after the deletion, so the
        /// client gets the updated state in one round trip.
        /// </summary>
        private void LoadDeletFromFav(RequestReader req)
        {
            string userID = req.GetAttributeValue(XmlAttributes.UID);
            // ManageFavouritesWindow.DeleteFavourites sends the id under its own name for it.
            string entryID = req.GetAttributeValue(StringTable.GetString(-20670833));
            
            FavouritesHandler favouriteHandler = new FavouritesHandler(req);
            favouriteHandler.DeleteRecord(entryID);
            string resultStr = favouriteHandler.GeFavouritesList();
            req.Response.SetStatusAsSuccess(resultStr);
        }

        /// <summary>
        /// Renames the favourites entry identified by CID to the NAME value, then returns the list
        /// reloaded after the change.
        /// </summary>
        private void LoadEditNameFromFav(RequestReader req)
        {
            

            string entryID = req.GetAttributeValue(XmlAttributes.CID);

            string entryName = req.GetAttributeValue(XmlAttributes.NAME);
            FavouritesHandler favouriteHandler = new FavouritesHandler(req);
            favouriteHandler.EditFavNameToDatabase(entryID, entryName);

            string resultStr = favouriteHandler.GeFavouritesList();

            req.Response.SetStatusAsSuccess(resultStr);

        }

        /// <summary>
        /// Prepares everything the manage view needs for one application. That covers region and
        /// version properties from eCTDQuery, the application number and name, and the sequence
        /// list merged from DSSubmission records and sequence folders. It also adds lookup lists
        /// for products, substances, manufacturers, excipients, indications and dosages. Checks run
        /// in this order: record exists, application active, region supported, repository record,
        /// repository folder, application folder.
        /// </summary>
        private void LoadOpenMng(RequestReader req)
        {
            string appID = req.GetAttributeValue(XmlAttributes.ApplicationID);
            
            DSApplication dsC = new DSApplication(req.DatastoreDB);
            dsC = dsC.LoadRecord(appID);

            //verify the application id is valid or not
            if (dsC == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_OPENMNG_APPID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            //verify the application is active or not
            if (!dsC.IsActive)
            {
                req.Response.SetStatusAsFailure(MessageKeys.APP_DEACTIVATED, MessageKeys.APP_DEACTIVATED_HELP, string.Empty);

                return;
            }

            string region = dsC.Region;
            eCTDQuery eQuery = new eCTDQuery();
            // Region support is checked before any folder is touched. The failure help text is
            // assembled from two message parts placed around the region value.
            bool rDek = eQuery.IsRegionSupportedInPublisher(region);
            if (!rDek)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_REGION_FOR_OPENMNG, ErrorMessages.INVALID_REGION_FOR_OPENMNG_HELP + region + MessageKeys.INVALID_REGION_FOR_OPENMNG_HELP2, string.Empty);
                return;
            }
            string ichVersions = eQuery.GetICHVersionsInPublisher();
            string regionalVersions = eQuery.GetRegionalVersionsInPublisher(region);
            string stfVersions = eQuery.GetSTFVersionsInPublisher(region);

            req.Response.ReplaceProperty(XmlAttributes.Region.ToLower(), region);
            req.Response.SetProperty(XmlAttributes.ICHVersions, ichVersions);
            req.Response.SetProperty(XmlAttributes.REGIONALVersions, regionalVersions);
            req.Response.SetProperty(XmlAttributes.STFVersions, stfVersions);

            req.Response.SetProperty(XmlAttributes.AppNumber, dsC.AppNumber);
            req.Response.SetProperty(XmlAttributes.AppName, dsC.AppName);

            DSRepository dsDist = new DSRepository(req.DatastoreDB);
            dsDist = dsDist.LoadRecord(dsC.RepoID);
            if (dsDist == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_REPO_ID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            string distPath = dsDist.RepoPath;
            if (!FileSystemOptions.VerifyFolderExists(distPath))
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID, MessageKeys.PATH_INVALID_HELP, string.Empty);

                return;
            }

            string distFullPath = PathOptions.Combine(distPath, dsC.RelPath);

            if (!FileSystemOptions.VerifyFolderExists(distFullPath))
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_APP_PATH_M, MessageKeys.INVALID_APP_PATH_HELP, string.Empty);
                return;
            }

            DSSubmission dsSubmission = new DSSubmission(req.DatastoreDB);
            Dictionary<string, DSSubmission> submissions = new Dictionary<string, DSSubmission>();
            // GetAllDataXML returns the submission XML and fills submissions through ref; both go
            // to GetSequenceList with the application folder path. The datastore argument is null
            // here, while LoadOpenMngReq passes req.DatastoreDB.
            String result = dsSubmission.GetAllDataXML(appID, ref submissions);

            ManageSeqProcess mngSeqP = new ManageSeqProcess(distFullPath);
            result = mngSeqP.GetSequenceList(appID, submissions, result, null);



            DSLckProduct dsProduct = new DSLckProduct(req.DatastoreDB);
            DSLckSubstance dsSubstance = new DSLckSubstance(req.DatastoreDB);
            DSLckExcipient dsExcipient = new DSLckExcipient(req.DatastoreDB);
            DSLckIndication dsIndication = new DSLckIndication(req.DatastoreDB);
            DSLckDosage dsDosage = new DSLckDosage(req.DatastoreDB);
            DSLckManufacturer dsmManufacturer = new DSLckManufacturer(req.DatastoreDB);

            req.Response.SetProperty(XmlAttributes.ProductXML, dsProduct.GetLookupXML());
            req.Response.SetProperty(XmlAttributes.SubstanceXML, dsSubstance.GetLookupXML());
            
            req.Response.SetProperty(XmlAttributes.ManufacturerXML, dsmManufacturer.GetLookupXML());
            req.Response.SetProperty(XmlAttributes.ExcipientXML, dsExcipient.GetLookupXML());
            req.Response.SetProperty(XmlAttributes.IndicationXML, dsIndication.GetLookupXML());
            req.Response.SetProperty(XmlAttributes.DosageXML, dsDosage.GetLookupXML());
            req.Response.SetStatusAsSuccess(result, string.Empty);
        }



        /// <summary>
        /// Runs the same record, activity, repository and folder checks as LoadOpenMng but skips
        /// the region check. It returns only the sequence list, without version or lookup
        /// properties.
        /// </summary>
        private void LoadOpenMngReq(RequestReader req)
        {
            string appID = req.GetAttributeValue(XmlAttributes.ApplicationID);


            DSApplication dsC = new DSApplication(req.DatastoreDB);
            dsC = dsC.LoadRecord(appID);

            DSRepository dsRepo;
            string path, appPath;

            //verify the application id is valid or not
            if (dsC == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_OPENMNG_APPID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            //verify the application is active or not
            if (!dsC.IsActive)
            {
                req.Response.SetStatusAsFailure(MessageKeys.APP_DEACTIVATED, MessageKeys.APP_DEACTIVATED_HELP, string.Empty);

                return;
            }



            dsRepo = new DSRepository(req.DatastoreDB);
            dsRepo = dsRepo.LoadRecord(dsC.RepoID);

            //verify thr repository is exists or not

            if (dsRepo == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_REPO_ID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            path = dsRepo.RepoPath;

            //verify the repository path is valid/exists or not
            if (!FileSystemOptions.VerifyFolderExists(path))
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID, MessageKeys.PATH_INVALID_HELP, string.Empty);

                return;
            }

            appPath = PathOptions.Combine(path, dsC.RelPath);

            if (!FileSystemOptions.VerifyFolderExists(appPath))
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_APP_PATH_M, MessageKeys.INVALID_APP_PATH_HELP, string.Empty);
                return;
            }

            DSSubmission dsSubmission = new DSSubmission(req.DatastoreDB);
            Dictionary<string, DSSubmission> submissions = new Dictionary<string, DSSubmission>();
            string result = dsSubmission.GetAllDataXML(appID, ref submissions);

            ManageSeqProcess mngSeqP = new ManageSeqProcess(appPath);
            result = mngSeqP.GetSequenceList(appID, submissions, result, req.DatastoreDB);

            req.Response.SetStatusAsSuccess(result, string.Empty);
        }

        /// <summary>
        /// Passes the AppID attribute straight to eCTDSeqStatisticalData, with no record or folder
        /// checks, and returns its chart data string.
        /// </summary>
        private void LoadStatisticalData(RequestReader req)
        {
            string AppId = req.GetAttributeValue(XmlAttributes.AppID);

            eCTDSeqStatisticalData seqStatData = new eCTDSeqStatisticalData();
            string dataforChart = seqStatData.GetStatisticalData(AppId); 

            req.Response.SetStatusAsSuccess(dataforChart);
        
        }

        /// <summary>
        /// Returns the metadata of one sequence folder. After the usual application and repository
        /// checks, the sequence number from the request is combined with the application folder.
        /// The result is used only if IsInsideFolder accepts it against that folder and the folder
        /// exists.
        /// </summary>
        private void LoadMetaData(RequestReader req)
        {
            string appID = req.GetAttributeValue(XmlAttributes.ApplicationID);
            string seqNumber = req.GetAttributeValue(XmlAttributes.SeqNumber);

            DSApplication dsC = new DSApplication(req.DatastoreDB);
            dsC = dsC.LoadRecord(appID);

            DSRepository dsRepo;
            string path, appPath;

            //verify the application id is valid or not
            if (dsC == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_OPENMNG_APPID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            //verify the application is active or not
            if (!dsC.IsActive)
            {
                req.Response.SetStatusAsFailure(MessageKeys.APP_DEACTIVATED, MessageKeys.APP_DEACTIVATED_HELP, string.Empty);

                return;
            }

            dsRepo = new DSRepository(req.DatastoreDB);
            dsRepo = dsRepo.LoadRecord(dsC.RepoID);

            //verify thr repository is exists or not

            if (dsRepo == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_REPO_ID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            path = dsRepo.RepoPath;

            //verify the repository path is valid/exists or not
            if (!FileSystemOptions.VerifyFolderExists(path))
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID, MessageKeys.PATH_INVALID_HELP, string.Empty);

                return;
            }

            appPath = PathOptions.Combine(path, dsC.RelPath);

            if (!FileSystemOptions.VerifyFolderExists(appPath))
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_APP_PATH_M, MessageKeys.INVALID_APP_PATH_HELP, string.Empty);
                return;
            }


            String seqPath = PathOptions.Combine(appPath, seqNumber);


            if (!PathOptions.IsInsideFolder(appPath, seqPath) || !FileSystemOptions.VerifyFolderExists(seqPath))
            {

                // The help text embeds the requested sequence number between two message parts.
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_SEQUENCE_NO, MessageKeys.INVALID_SEQUENCE_NO_HELP + seqNumber + MessageKeys.INVALID_SEQUENCE_NO_HELP2, string.Empty);

                return;
            }

            eCTDBackbone seqBackBone = new eCTDBackbone(seqPath);

            // The four dictionaries start empty for this single call; GetMetadataXML receives them
            // together with xDoc, and the string it returns is the response.
            System.Collections.Generic.Dictionary<string, System.Xml.XmlElement> metadataEleList = new Dictionary<string, XmlElement>();

            System.Collections.Generic.Dictionary<string, System.Xml.XmlElement> metadataLocList = new Dictionary<string, XmlElement>();
      
            System.Collections.Generic.Dictionary<string, System.Xml.XmlElement> mdLocElements = new Dictionary<string, XmlElement>();

            System.Collections.Generic.Dictionary<string, System.Xml.XmlElement> mdElements = new Dictionary<string, XmlElement>();

            System.Xml.XmlDocument xDoc = XMLQuery.GetInitXmlDoc();

            String xmlResult = seqBackBone.GetMetadataXML(xDoc, mdLocElements, mdElements, metadataEleList, metadataLocList);

            

            req.Response.SetStatusAsSuccess(xmlResult, string.Empty);
        }

        /// <summary>
        /// Collects metadata from every four-digit sequence folder of the application into one
        /// document, after the same checks as LoadMetaData apart from the sequence folder check.
        /// </summary>
        private void LoadSeqDupInfo(RequestReader req)
        {
            string appID = req.GetAttributeValue(XmlAttributes.ApplicationID);

            DSApplication dsC = new DSApplication(req.DatastoreDB);
            dsC = dsC.LoadRecord(appID);

            DSRepository dsRepo;
            string path, appPath;

            //verify the application id is valid or not
            if (dsC == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_OPENMNG_APPID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            //verify the application is active or not
            if (!dsC.IsActive)
            {
                req.Response.SetStatusAsFailure(MessageKeys.APP_DEACTIVATED, MessageKeys.APP_DEACTIVATED_HELP, string.Empty);

                return;
            }



            dsRepo = new DSRepository(req.DatastoreDB);
            dsRepo = dsRepo.LoadRecord(dsC.RepoID);

            //verify thr repository is exists or not

            if (dsRepo == null)
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_REPO_ID, MessageKeys.VALUE_INVALID_HELP, string.Empty);

                return;
            }

            path = dsRepo.RepoPath;

            //verify the repository path is valid/exists or not
            if (!FileSystemOptions.VerifyFolderExists(path))
            {
                req.Response.SetStatusAsFailure(MessageKeys.PATH_INVALID, MessageKeys.PATH_INVALID_HELP, string.Empty);

                return;
            }

            appPath = PathOptions.Combine(path, dsC.RelPath);

            if (!FileSystemOptions.VerifyFolderExists(appPath))
            {
                req.Response.SetStatusAsFailure(MessageKeys.INVALID_APP_PATH_M, MessageKeys.INVALID_APP_PATH_HELP, string.Empty);
                return;
            }

            eCTDQuery eQuery = new eCTDQuery();

            List<string> dirs = eQuery.Get4DigitSequenceFolders(appPath);

            System.Xml.XmlDocument XmlDoc = XMLQuery.GetInitXmlDoc();

            // The same four dictionaries and XmlDoc are shared by all sequence folders, so
            // whatever GetMetadataXML records for one sequence is present while the next is read.
            // The per-call return value is ignored, and the accumulated XmlDoc is the result.
            System.Collections.Generic.Dictionary<string, System.Xml.XmlElement> metadataEleList = new Dictionary<string, XmlElement>();

            System.Collections.Generic.Dictionary<string, System.Xml.XmlElement> metadataLocList = new Dictionary<string, XmlElement>();

            System.Collections.Generic.Dictionary<string, System.Xml.XmlElement> mdLocElements = new Dictionary<string, XmlElement>();

            System.Collections.Generic.Dictionary<string, System.Xml.XmlElement> mdElements = new Dictionary<string, XmlElement>();
 
            // Folders are processed in the order Get4DigitSequenceFolders returns them; an
            // application with no sequence folders yields the initial document unchanged.
            for (int i = 0; i < dirs.Count; ++i)
            {
                String seqDir = dirs[i];
                String seqPath = PathOptions.Combine(appPath, seqDir);
                eCTDBackbone seqBackBone = new eCTDBackbone(seqPath);

                seqBackBone.GetMetadataXML(XmlDoc, mdLocElements, mdElements, metadataEleList, metadataLocList);
            }

            string result = XmlDoc.OuterXml;
            req.Response.SetStatusAsSuccess(result, string.Empty);
        }

    }
}
