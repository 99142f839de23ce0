/*
 * Applies table-of-contents edit commands from a RequestReader to a sequence's backbone XML:
 * editing, adding, moving, pasting and removing x_leaf elements and section nodes, then writing
 * the document back. Most commands first parse an XML path fragment from the request. They decide
 * between the ICH and the regional backbone from the name prefix of one of its children, find the
 * target by its ID attribute, change it in memory, and finish with SaveICHFile or SaveRegionalFile
 * on the shared ManageSeqTocOutline. Commands that create or resolve sections use a per-call
 * ManageSeqTocSection built over that same outline. Adding leaves can also copy an uploaded temp
 * file into the sequence or regional folder through CombineWithinFolder, and for ICH leaves can
 * create or extend a separate referenced XML file through UploadFile and UploadCxp.
 */
namespace Prototype.Business.Builder
{
    using Prototype.Business.Model.Lib;
    using Prototype.Business.Model.Logger;
    using Prototype.Business.Model.Transport;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    #region ManageSeqTocProcess

    /// <summary>
    /// ManageSeqTocProcess
    /// </summary>
    public class ManageSeqTocProcess : IDisposable
    {
        #region prop

        /// <summary>
        /// log
        /// </summary>
        private AuditLogger log = null;

        /// <summary>
        /// manageSeqTocOutline
        /// </summary>
        private ManageSeqTocOutline manageSeqTocOutline = null;

        /// <summary>
        /// requestReader
        /// </summary>
        private RequestReader requestReader = null;
        #endregion

        #region ManageSeqTocProcess()

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageSeqTocProcess" /> class.
        /// </summary>
        /// <param name="request">request</param>
        public ManageSeqTocProcess(RequestReader request)
        {
            // GetType() returns the runtime type, so the logger is named after whatever class was
            // actually constructed.
            this.log = new AuditLogger(this.GetType().ToString());
            // The outline is built once from the constructor's request. Every public method takes
            // its own request, but it still reads backbones, folder paths and the sequence number
            // through this one outline object.
            this.manageSeqTocOutline = new ManageSeqTocOutline(request);
            // Kept for the object's lifetime; Dispose does not clear it.
            this.requestReader = request;
        }
        #endregion

        #region EditLeaf

        /// <summary>
        /// EditLeaf
        /// </summary>
        /// <param name="request">request</param>
        public void EditLeaf(RequestReader request)
        {
            // Despite the variable name, the value is loaded as XML markup, so it must be a
            // well-formed document or LoadXml throws XmlException.
            string xPath = request.GetAttributeValue(StringTable.aip(-20702010));
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the request markup are
            // not fetched while parsing.
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xPath);
            XmlNode xNode = xDoc.DocumentElement;
            List<XmlNode> nodes = new List<XmlNode>();
            // Inserting each child at index 0 reverses the order. Children A, B, C of the root
            // give nodes = [C, B, A], so nodes[0] is the last child and nodes[Count - 1] is the
            // first.
            for (int i = 0; i < xNode.ChildNodes.Count; i++)
            {
                XmlNode nodeTmp = xNode.ChildNodes[i];
                nodes.Insert(0, nodeTmp);
            }
            // nodes[1] is the root's second-to-last child. The fragment needs at least two
            // children, and that child's name needs at least two characters, or an out-of-range
            // exception is thrown.
            string type = nodes[1].Name.Substring(0, 2);
            // A name starting with "r_" selects the regional backbone and folder; any other prefix
            // selects the ICH backbone and sequence folder.
            bool isRegional = TextOption.TextEquals(type, "r_");
            Dictionary<string, string> transportArray = new Dictionary<string, string>();
            // The request sends the leaf attributes as a count plus numbered name/value pairs. A
            // non-numeric count makes int.Parse throw FormatException.
            int count = int.Parse(request.GetAttributeValue(StringTable.aip(-20651438)));
            for (int i = 0; i < count; i++)
            {
                string att = request.GetAttributeValue(StringTable.aip(-20701317) + i.ToString());
                string val = request.GetAttributeValue(StringTable.aip(-20701331) + i.ToString());
                // Dictionary.Add throws ArgumentException if the request repeats an attribute
                // name.
                transportArray.Add(att, val);
            }

            // The request must include an ID pair, or the indexer throws KeyNotFoundException.
            // This also holds when the count is zero and the dictionary is empty.
            string leafID = transportArray["ID"];
            XmlNode node = null;
            XmlDocument xmlDocument = null;
            XmlNamespaceManager xN = null;
            if (isRegional)
            {
                // Only the regional accessor returns a namespace manager. For the ICH backbone xN
                // stays null and the ID query runs without namespace prefixes.
                xmlDocument = this.manageSeqTocOutline.GetRegionalBackboneWithLock(request, out xN);
            }
            else
            {
                xmlDocument = this.manageSeqTocOutline.GetIchBackboneWithLock(request);
            }

            // Matches the first element of any name whose ID equals leafID. If none matches, node
            // is null and the attribute loop below throws NullReferenceException.
            node = XMLQuery.XSelectSingleNode(xmlDocument, "//*[@ID='" + leafID + "']", xN);
            List<string> currentArrayList = new List<string>();
            // Attribute names are copied out before any change, so the removal pass below walks a
            // fixed list instead of the live collection it is shrinking.
            for (int i = 0; i < node.Attributes.Count; i++)
            {
                string attri = node.Attributes[i].Name;
                currentArrayList.Add(attri);
            }

            // newSaveArray holds the same keys as transportArray and is used below as the set of
            // attributes to keep.
            Dictionary<string, string> newSaveArray = new Dictionary<string, string>();
            List<string> ss = TextOption.GetStringKeys(transportArray);
            for (int i = 0; i < ss.Count; i++)
            {
                string att = ss[i];
                string val = transportArray[att];
                newSaveArray.Add(att, val);
                // x_title is written through SetEctdLeafTitle and not stored as a plain attribute;
                // every other pair overwrites or adds an attribute of the same name.
                if (TextOption.TextEquals(att, "x_title"))
                {
                    XMLQuery.SetEctdLeafTitle(node, val);
                }
                else
                {
                    XMLQuery.SetAttribute(node, att, val);
                }
            }

            // Any attribute on the node that the request did not send is removed, except x_title.
            // For example, if the node has ID, x_href and x_comment and the request sends ID and
            // x_href, x_comment is dropped. ID always survives because the request must carry it.
            for (int i = 0; i < currentArrayList.Count; i++)
            {
                string att = currentArrayList[i];
                bool criticalAtt = TextOption.TextEquals(att, "x_title");
                if (!criticalAtt)
                {
                    if (!newSaveArray.ContainsKey(att))
                    {
                        node.Attributes.RemoveNamedItem(att);
                    }
                }
            }

            // The whole backbone document is saved, not just the edited leaf.
            if (!isRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(xmlDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(xmlDocument);
            }

            // An empty temp path means no file was uploaded with this edit, and only the XML is
            // changed.
            string tmpPath = request.GetAttributeValue(StringTable.aip(-20701353));
            bool copyFile = !TextOption.IsEmpty(tmpPath);
            if (copyFile)
            {
                // When a temp file is given, the request must also carry x_href. It is resolved
                // inside the regional or sequence folder, and CombineWithinFolder throws
                // ArgumentException if it points outside that folder.
                string leafPath = transportArray["x_href"];
                string pathCombine = string.Empty;
                if (isRegional)
                {
                    pathCombine = CombineWithinFolder(this.manageSeqTocOutline.appInfo.RegionalFolderPath, leafPath);
                }
                else
                {
                    pathCombine = CombineWithinFolder(this.manageSeqTocOutline.appInfo.SequenceFolderPath, leafPath);
                }

                // An existing file at the target is deleted first, so the uploaded file replaces
                // it.
                bool copyFileOnTargetExists = FileSystemOptions.VerifyFileExists(pathCombine);
                if (copyFileOnTargetExists)
                {
                    FileSystemOptions.DeleteFile(pathCombine);
                }

                FileSystemOptions.CopyFile(tmpPath, pathCombine);
            }
        }
        #endregion

        #region DeleteLeaf

        /// <summary>
        /// DeleteLeaf
        /// </summary>
        /// <param name="request">request</param>
        public void DeleteLeaf(RequestReader request)
        {
            string xPath = request.GetAttributeValue(StringTable.aip(-20702010));
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xPath);
            XmlNode xNode = xDoc.DocumentElement;
            List<XmlNode> nodes = new List<XmlNode>();
            for (int i = 0; i < xNode.ChildNodes.Count; i++)
            {
                XmlNode nodeTmp = xNode.ChildNodes[i];
                nodes.Insert(0, nodeTmp);
            }

            // Same path parsing and ICH/regional choice as EditLeaf, with the same need for at
            // least two children.
            string type = nodes[1].Name.Substring(0, 2);
            bool isRegional = TextOption.TextEquals(type, "r_");
            // The element to delete is named by this separate ID attribute, not by the parsed path
            // fragment.
            string sectionId = request.GetAttributeValue(StringTable.aip(-20704775));
            XmlNode nodeRef = null;
            XmlDocument xmlDocument = null;
            XmlNamespaceManager namespaceManager = null;
            if (!isRegional)
            {
                xmlDocument = this.manageSeqTocOutline.GetIchBackboneWithLock(request);
            }
            else
            {
                xmlDocument = this.manageSeqTocOutline.GetRegionalBackboneWithLock(request, out namespaceManager);
            }

            // If no element carries the ID, nodeRef is null and the next line throws
            // NullReferenceException before anything is saved.
            nodeRef = XMLQuery.XSelectSingleNode(xmlDocument, "//*[@ID='" + sectionId + "']", namespaceManager);
            // Removing the element also removes every descendant, including nested leaves and
            // titles.
            nodeRef.ParentNode.RemoveChild(nodeRef);
            if (!isRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(xmlDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(xmlDocument);
            }
        }
        #endregion

        #region DeleteSection

        /// <summary>
        /// DeleteSection
        /// </summary>
        /// <param name="request">request</param>
        public void DeleteSection(RequestReader request)
        {
            // The section helper shares this object's outline, so the node it returns lives in the
            // same backbone document that is saved below.
            ManageSeqTocSection manageSeqTocSection = new ManageSeqTocSection(request, this.manageSeqTocOutline);
            // GetParentSection resolves the section node itself; the path fragment parsed next is
            // used only to choose between SaveICHFile and SaveRegionalFile.
            XmlNode node = manageSeqTocSection.GetParentSection(request);
            string xPath = request.GetAttributeValue(StringTable.aip(-20702010));
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xPath);
            XmlNode xNode = xDoc.DocumentElement;
            List<XmlNode> nodes = new List<XmlNode>();
            for (int i = 0; i < xNode.ChildNodes.Count; i++)
            {
                XmlNode nodeTmp = xNode.ChildNodes[i];
                nodes.Insert(0, nodeTmp);
            }

            string type = nodes[1].Name.Substring(0, 2);
            bool isRegional = TextOption.TextEquals(type, "r_");
            // The document is captured before the removal, while the node is still attached to its
            // owner.
            XmlDocument xmlDocument = node.OwnerDocument;
            node.ParentNode.RemoveChild(node);
            if (!isRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(xmlDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(xmlDocument);
            }
        }
        #endregion

        #region EditNodeExtension

        /// <summary>
        /// EditNodeExtension
        /// </summary>
        /// <param name="request">request</param>
        public void EditNodeExtension(RequestReader request)
        {
            ManageSeqTocSection manageSeqTocSection = new ManageSeqTocSection(request, this.manageSeqTocOutline);
            XmlNode node = manageSeqTocSection.GetParentSection(request);
            string xPath = request.GetAttributeValue(StringTable.aip(-20702010));
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xPath);
            XmlNode xNode = xDoc.DocumentElement;
            List<XmlNode> nodes = new List<XmlNode>();
            for (int i = 0; i < xNode.ChildNodes.Count; i++)
            {
                XmlNode nodeTmp = xNode.ChildNodes[i];
                nodes.Insert(0, nodeTmp);
            }

            string type = nodes[1].Name.Substring(0, 2);
            bool isRegional = TextOption.TextEquals(type, "r_");
            XmlDocument xmlDocument = node.OwnerDocument;
            // Only an x_content node gets a new title; for any other node name the document is
            // saved unchanged.
            bool editTitle = TextOption.TextEquals(node.Name, "x_content");
            if (editTitle)
            {
                // The title is taken to be the first child, which is how AddNodeExtension builds
                // x_content (x_title first). Setting InnerText replaces all of that child's
                // content with plain text.
                node.FirstChild.InnerText = request.GetAttributeValue(StringTable.aip(-20705259));
            }

            if (!isRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(xmlDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(xmlDocument);
            }
        }
        #endregion

        #region AddNodeExtension

        /// <summary>
        /// AddNodeExtension
        /// </summary>
        /// <param name="request">request</param>
        public void AddNodeExtension(RequestReader request)
        {
            ManageSeqTocSection manageSeqTocSection = new ManageSeqTocSection(request, this.manageSeqTocOutline);
            // Creates the target section if it is missing, so the new x_content always has a
            // parent.
            XmlNode node = manageSeqTocSection.AddParentSectionIfNotExists(request);
            // Default attributes for the leaf placed inside the new x_content. The x_title entry
            // becomes a child element with text "create" rather than an attribute, and ID gets a
            // fresh GUID.
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("x_type", string.Empty);
            attributes.Add("x_provenance", string.Empty);
            attributes.Add("x_keyword", string.Empty);
            attributes.Add("x_comment", string.Empty);
            attributes.Add("x_mode", "new");
            attributes.Add("command-id", string.Empty);
            attributes.Add("x_title", "create");
            attributes.Add("command-exec", "true");
            attributes.Add("ID", TextOption.Get34BitGUID());
            // Title text for the new x_content element.
            string ctTitle = request.GetAttributeValue(StringTable.aip(-20705259));
            string ctUrl = request.GetAttributeValue(StringTable.aip(-20705276));
            // When the backbone uses a schema namespace, the elements are recreated in the root's
            // namespace URI. Plain CreateElement(name) would place them in no namespace, so
            // namespaced queries would not find them.
            bool IsNamespaceSchema = XMLQuery.IsSchemaUsed(node.OwnerDocument);
            XmlElement contextNode = node.OwnerDocument.CreateElement("x_content");
            XmlElement titleNode = node.OwnerDocument.CreateElement("x_title");
            if (IsNamespaceSchema)
            {
                contextNode = node.OwnerDocument.CreateElement("x_content", node.OwnerDocument.DocumentElement.NamespaceURI);
                titleNode = node.OwnerDocument.CreateElement("x_title", node.OwnerDocument.DocumentElement.NamespaceURI);
            }

            titleNode.InnerText = ctTitle;
            contextNode.AppendChild(titleNode);
            // x_content goes under the section first, and the new leaf is appended inside
            // x_content further down.
            node.AppendChild(contextNode);
            List<string> attNames = TextOption.GetStringKeys(attributes);
            XmlElement newLeaf = node.OwnerDocument.CreateElement("x_leaf");
            XmlElement leafTitleNode = node.OwnerDocument.CreateElement("x_title");
            if (IsNamespaceSchema)
            {
                newLeaf = node.OwnerDocument.CreateElement("x_leaf", node.OwnerDocument.DocumentElement.NamespaceURI);
                leafTitleNode = node.OwnerDocument.CreateElement("x_title", node.OwnerDocument.DocumentElement.NamespaceURI);
            }

            // Every entry except x_title becomes an attribute; the title child is appended at the
            // point where x_title comes up in the key order.
            for (int i = 0; i < attNames.Count; i++)
            {
                string current = attNames[i];
                string val = attributes[current];
                if (TextOption.TextEquals(current, "x_title"))
                {
                    leafTitleNode.InnerText = val;
                    newLeaf.AppendChild(leafTitleNode);
                }
                else
                {
                    XMLQuery.SetAttribute(newLeaf, current, val);
                }
            }

            contextNode.AppendChild(newLeaf);
            // Unlike the path-based commands, this choice comes from the section helper's
            // IsRegional and not from an "r_" name prefix.
            if (!manageSeqTocSection.IsRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(node.OwnerDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(node.OwnerDocument);
            }
        }
        #endregion

        #region AddLeaf

        /// <summary>
        /// AddLeaf
        /// </summary>
        /// <param name="request">request</param>
        public void AddLeaf(RequestReader request)
        {
            ManageSeqTocSection manageSeqTocSection = new ManageSeqTocSection(request, this.manageSeqTocOutline);
            XmlNode node = manageSeqTocSection.AddParentSectionIfNotExists(request);
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            // Leaf attributes arrive as a count plus numbered name/value pairs, as in EditLeaf.
            int count = int.Parse(request.GetAttributeValue(StringTable.aip(-20651438)));
            for (int i = 0; i < count; i++)
            {
                string att = request.GetAttributeValue(StringTable.aip(-20701317) + i.ToString());
                string val = request.GetAttributeValue(StringTable.aip(-20701331) + i.ToString());
                bool isID = TextOption.TextEquals(att, "ID");
                if (isID)
                {
                    // Any client-supplied ID is replaced by a new GUID, so an added leaf never
                    // reuses an existing ID.
                    val = TextOption.Get34BitGUID();
                }

                attributes.Add(att, val);
            }

            List<string> attNames = TextOption.GetStringKeys(attributes);
            bool IsNamespaceSchema = XMLQuery.IsSchemaUsed(node.OwnerDocument);
            XmlElement newLeaf = node.OwnerDocument.CreateElement("x_leaf");
            XmlElement titleNode = node.OwnerDocument.CreateElement("x_title");
            if (IsNamespaceSchema)
            {
                newLeaf = node.OwnerDocument.CreateElement("x_leaf", node.OwnerDocument.DocumentElement.NamespaceURI);
                titleNode = node.OwnerDocument.CreateElement("x_title", node.OwnerDocument.DocumentElement.NamespaceURI);
            }

            for (int i = 0; i < attNames.Count; i++)
            {
                string att = attNames[i];
                string val = attributes[att];
                // Attributes starting with "tmp_" are not written onto the leaf. They stay in the
                // dictionary because UploadFile reads tmp_path from it.
                bool isTempAtt = att.StartsWith("tmp_");
                if (isTempAtt)
                {
                    continue;
                }

                bool title = TextOption.TextEquals(att, "x_title");
                if (title)
                {
                    titleNode.InnerText = val;
                    newLeaf.AppendChild(titleNode);
                }
                else
                {
                    XMLQuery.SetAttribute(newLeaf, att, val);
                }
            }

            // For ICH leaves UploadFile runs before the new leaf is appended, so its search over
            // the section's children sees only the leaves that were already there. The leaf is
            // appended and saved whatever UploadFile returns; a failure reaches the caller only
            // through request.Response.
            if (!manageSeqTocSection.IsRegional)
            {
                this.UploadFile(request, node, attributes, newLeaf);
                XMLQuery.AppendEctdLeafUnderSection(node, newLeaf);
                this.manageSeqTocOutline.SaveICHFile(node.OwnerDocument);
            }
            else
            {
                XMLQuery.AppendEctdLeafUnderSection(node, newLeaf);
                this.manageSeqTocOutline.SaveRegionalFile(node.OwnerDocument);
            }

            // When a temp file accompanies the leaf, it is copied to x_href under the regional or
            // sequence folder. Unlike EditLeaf, no existing target file is deleted first.
            string tmpPath = request.GetAttributeValue(StringTable.aip(-20701353));
            bool copyFile = !TextOption.IsEmpty(tmpPath);
            if (copyFile)
            {
                string leafPath = attributes["x_href"];
                string pathCombine = string.Empty;
                if (manageSeqTocSection.IsRegional)
                {
                    pathCombine = CombineWithinFolder(this.manageSeqTocOutline.appInfo.RegionalFolderPath, leafPath);
                }
                else
                {
                    pathCombine = CombineWithinFolder(this.manageSeqTocOutline.appInfo.SequenceFolderPath, leafPath);
                }

                FileSystemOptions.CopyFile(tmpPath, pathCombine);
            }
        }

        /// <summary>
        /// UploadFile
        /// </summary>
        /// <param name="request">Request</param>
        /// <param name="node">node</param>
        /// <param name="transport">transport</param>
        /// <param name="elem">xml</param>
        /// <returns>true / false</returns>
        private bool UploadFile(RequestReader request, XmlNode node, Dictionary<string, string> transport, XmlNode elem)
        {
            bool status;
            // A leaf without x_href has no referenced file, so nothing is uploaded and the call
            // counts as success.
            if (!transport.ContainsKey("x_href"))
            {
                status = true;
            }
            else
            {
                // Prepares the sequence folder's template folder layout before any referenced file
                // is read or written there.
                TemplateXmlBuilder.CopyTemplateFolders(this.manageSeqTocOutline.appInfo.SequenceFolderPath, "internal.log");
                string href = transport["x_href"];
                // tmp_path, x_type, is_ref_provenance and is_build_provenance must all be present,
                // or the indexer throws KeyNotFoundException. bool.Parse accepts "true"/"false" in
                // any letter case and throws FormatException for anything else.
                string tmpPath = transport["tmp_path"];
                string x_type = transport["x_type"];
                bool refProv = bool.Parse(transport["is_ref_provenance"]);
                bool buildProv = bool.Parse(transport["is_build_provenance"]);
                // The referenced file's path is tmp_path resolved inside the sequence folder. The
                // same tmp_path value is matched against existing leaf hrefs below.
                string filePath = CombineWithinFolder(this.manageSeqTocOutline.appInfo.SequenceFolderPath, tmpPath);
                XmlNode findNode = null;
                // Only direct children of the section are searched, and the first x_leaf whose
                // href equals tmp_path is taken.
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode checkElem = node.ChildNodes[i];
                    bool evaluateLeaf = TextOption.TextEquals(checkElem.Name, "x_leaf");
                    if (evaluateLeaf)
                    {
                        string leafHref = XMLQuery.GetEctdLeafHref(checkElem);
                        bool pathEquals = PathOptions.PathEquals(leafHref, tmpPath);
                        if (pathEquals)
                        {
                            findNode = checkElem;
                            break;
                        }
                    }
                }

                // Three modes. Reference mode requires that no matching leaf exists yet. Build
                // mode extends the existing file or creates a new one. Otherwise a matching leaf
                // and its file must already exist.
                if (refProv)
                {
                    bool isFoundI = findNode != null;
                    if (isFoundI)
                    {
                        // The failure is reported through the response's status, and the method
                        // returns false without touching the section or any file.
                        request.Response.SetStatusAsFailure("Err1", "(!)refExistsInTocSequence", "Reference '" + href + "' already exists in this document.");
                        return false;
                    }
                    else
                    {
                        string id = transport["filename"];
                        // A new referenced document is built from the template, using the filename
                        // entry as its identifier; it is written to disk by UploadCxp.
                        XmlDocument cpxTocDoc = TemplateXmlBuilder.CreateDocumentFromTemplate(tmpPath, href, id);
                        XmlNode addNode = TemplateXmlBuilder.CreateLeafElement(elem.OwnerDocument, tmpPath, id, transport);
                        this.UploadCxp(cpxTocDoc, filePath, transport, elem);
                        // The template-built leaf is appended to the section directly, ahead of
                        // the leaf the caller appends afterwards.
                        node.AppendChild(addNode);
                    }
                }
                else
                {
                    if (buildProv)
                    {
                        bool foundRef = findNode != null;
                        if (foundRef)
                        {
                            // A matching leaf alone is not enough; its file must also exist in the
                            // sequence folder before it can be extended.
                            if (!FileSystemOptions.VerifyFileExists(filePath))
                            {
                                request.Response.SetStatusAsFailure("Err3", "(!)fileDoesNotExistsInFolder", "File '" + filePath + "' does not exists in folder.");
                                return false;
                            }
                            else
                            {
                                this.UploadCxp(filePath, transport, elem);
                            }
                        }
                        else
                        {
                            // No matching leaf in build mode: same creation path as reference
                            // mode.
                            string cxpLink = transport["filename"];
                            XmlDocument cpxTocDoc = TemplateXmlBuilder.CreateDocumentFromTemplate(tmpPath, href, cxpLink);
                            XmlNode addNode = TemplateXmlBuilder.CreateLeafElement(elem.OwnerDocument, tmpPath, cxpLink, transport);
                            this.UploadCxp(cpxTocDoc, filePath, transport, elem);
                            node.AppendChild(addNode);
                        }
                    }
                    else
                    {
                        // In the default mode a missing reference is an error, because this mode
                        // only extends what is already there.
                        if (findNode == null)
                        {
                            request.Response.SetStatusAsFailure("Err2", "(!)refDoesNotExists", "Reference '" + href + "' does not exists.");
                            return false;
                        }
                        else
                        {
                            if (!FileSystemOptions.VerifyFileExists(filePath))
                            {
                                request.Response.SetStatusAsFailure("Err3", "(!)fileDoesNotExistsInFolder", "File '" + filePath + "' does not exists in folder.");
                                return false;
                            }
                            else
                            {
                                this.UploadCxp(filePath, transport, elem);
                            }
                        }
                    }
                }

                // Reached only by the non-failing branches, so false always comes with a failure
                // status already set on the response.
                status = true;
            }

            return status;
        }

        /// <summary>
        /// UploadCxp
        /// </summary>
        /// <param name="filePath">filePath</param>
        /// <param name="transport">transport</param>
        /// <param name="elem">elem</param>
        private void UploadCxp(string filePath, Dictionary<string, string> transport, XmlNode elem)
        {
            // The x_type value becomes the x_mode attribute of the x_child element.
            string filename = transport["x_type"];
            bool isCxp = transport.ContainsKey("cpx_path");
            XmlDocument docHandler = new XmlDocument();
            docHandler.XmlResolver = null;
            // Loads the existing referenced file from disk; a missing or malformed file throws
            // here.
            docHandler.Load(filePath);
            XmlElement refNodeAdd = docHandler.CreateElement("x_leaf");
            // The href is "m" + sequence number + "/" + the new leaf's ID; for sequence number
            // 0003 and ID abc this gives "m0003/abc".
            string leafPath = "m" + this.manageSeqTocOutline.appInfo.Submission.SeqNum + "/" + XMLQuery.GetAttribute(elem, "ID");
            XMLQuery.SetEctdLeafHref(refNodeAdd, leafPath);
            XmlElement subNode;
            // The x_value child is added only when the transport carries cpx_path; x_child is
            // always added.
            if (isCxp)
            {
                string cxp_path = transport["cpx_path"];
                XmlElement subRefNode = docHandler.CreateElement("x_value");
                subRefNode.SetAttribute("x_mode", "new");
                subRefNode.SetAttribute("command-id", "create");
                subRefNode.InnerText = cxp_path;
                refNodeAdd.AppendChild(subRefNode);
            }

            subNode = docHandler.CreateElement("x_child");
            subNode.SetAttribute("x_mode", filename);
            subNode.SetAttribute("command-id", "create");
            refNodeAdd.AppendChild(subNode);
            // The entry goes under the root's second child node, so the root must have at least
            // two child nodes. Comments count as nodes; whitespace is kept only if the document
            // was loaded with PreserveWhitespace.
            docHandler.DocumentElement.ChildNodes[1].AppendChild(refNodeAdd);
            // Overwrites the same file in place.
            docHandler.Save(filePath);
        }

        /// <summary>
        /// UploadCxp
        /// </summary>
        /// <param name="cpxTocDoc">cpxTocDoc</param>
        /// <param name="filePath">File path</param>
        /// <param name="transport">transport</param>
        /// <param name="elem">Element</param>
        private void UploadCxp(XmlDocument cpxTocDoc, string filePath, Dictionary<string, string> transport, XmlNode elem)
        {
            string filename = transport["x_type"];
            bool isCxp = transport.ContainsKey("cpx_path");
            // Same entry layout as the file-based overload, but it goes into the in-memory
            // template document instead of a loaded file.
            XmlElement refNodeAdd = cpxTocDoc.CreateElement("x_leaf");
            string leafPath = "m" + this.manageSeqTocOutline.appInfo.Submission.SeqNum + "/" + XMLQuery.GetAttribute(elem, "ID");
            XMLQuery.SetEctdLeafHref(refNodeAdd, leafPath);
            XmlElement subNode;
            if (isCxp)
            {
                string cxp_path = transport["cpx_path"];
                XmlElement subRefNode = cpxTocDoc.CreateElement("x_value");
                subRefNode.SetAttribute("x_mode", "new");
                subRefNode.SetAttribute("command-id", "create");
                subRefNode.InnerText = cxp_path;
                refNodeAdd.AppendChild(subRefNode);
            }

            subNode = cpxTocDoc.CreateElement("x_child");
            subNode.SetAttribute("x_mode", filename);
            subNode.SetAttribute("command-id", "create");
            refNodeAdd.AppendChild(subNode);
            cpxTocDoc.DocumentElement.ChildNodes[1].AppendChild(refNodeAdd);
            // The target folder of a newly created file may not exist yet; without creating it,
            // Save would fail.
            string folderName = PathOptions.GetFolderPath(filePath);
            bool buildFolderPath = !FileSystemOptions.VerifyFolderExists(folderName);
            if (buildFolderPath)
            {
                FileSystemOptions.CreateFolder(folderName);
            }

            cpxTocDoc.Save(filePath);
        }
        #endregion

        #region AddMultipleLeaf

        /// <summary>
        /// AddMultipleLeaf
        /// </summary>
        /// <param name="request">request</param>
        public void AddMultipleLeaf(RequestReader request)
        {
            ManageSeqTocSection manageSeqTocSection = new ManageSeqTocSection(request, this.manageSeqTocOutline);
            XmlNode node = manageSeqTocSection.AddParentSectionIfNotExists(request);
            // Number of leaves in this request.
            int XCount = int.Parse(request.GetAttributeValue(StringTable.aip(-20701246)));
            // Number of shared entries. These form one transport dictionary that is passed to
            // UploadFile for every leaf.
            int mainCount = int.Parse(request.GetAttributeValue(StringTable.aip(-20701287)));
            Dictionary<string, string> transport = new Dictionary<string, string>();
            for (int i = 0; i < mainCount; i++)
            {
                string att = request.GetAttributeValue(StringTable.aip(-20701254) + i.ToString());
                string val = request.GetAttributeValue(StringTable.aip(-20701271) + i.ToString());
                transport.Add(att, val);
            }

            for (int j = 0; j < XCount; j++)
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                // Per-leaf keys are prefixed with the leaf index j, so leaf 0 and leaf 1 read
                // differently named count and pair attributes.
                int count = int.Parse(request.GetAttributeValue(j.ToString() + StringTable.aip(-20701209)));
                for (int i = 0; i < count; i++)
                {
                    string att = request.GetAttributeValue(j.ToString() + StringTable.aip(-20701303) + i.ToString());
                    string val = request.GetAttributeValue(j.ToString() + StringTable.aip(-20701188) + i.ToString());
                    bool isID = TextOption.TextEquals(att, "ID");
                    if (isID)
                    {
                        // As in AddLeaf, every ID is replaced by a fresh GUID.
                        val = TextOption.Get34BitGUID();
                    }

                    attributes.Add(att, val);
                }

                List<string> attNames = TextOption.GetStringKeys(attributes);
                bool IsNamespaceSchema = XMLQuery.IsSchemaUsed(node.OwnerDocument);
                XmlElement newLeaf = node.OwnerDocument.CreateElement("x_leaf");
                XmlElement titleNode = node.OwnerDocument.CreateElement("x_title");
                if (IsNamespaceSchema)
                {
                    newLeaf = node.OwnerDocument.CreateElement("x_leaf", node.OwnerDocument.DocumentElement.NamespaceURI);
                    titleNode = node.OwnerDocument.CreateElement("x_title", node.OwnerDocument.DocumentElement.NamespaceURI);
                }

                for (int i = 0; i < attNames.Count; i++)
                {
                    string att = attNames[i];
                    string val = attributes[att];
                    bool title = TextOption.TextEquals(att, "x_title");
                    if (title)
                    {
                        titleNode.InnerText = val;
                        newLeaf.AppendChild(titleNode);
                    }
                    else
                    {
                        XMLQuery.SetAttribute(newLeaf, att, val);
                    }
                }

                // Each leaf is appended as soon as it is built, so later UploadFile calls in this
                // loop see earlier leaves among the section's children.
                XMLQuery.AppendEctdLeafUnderSection(node, newLeaf);
                // Each leaf has its own optional temp file; leaves without one get no copy and no
                // UploadFile call.
                string tmpPath = request.GetAttributeValue(j.ToString() + StringTable.aip(-20701226));
                bool copyFile = !TextOption.IsEmpty(tmpPath);
                if (copyFile)
                {
                    string leafPath = attributes["x_href"];
                    string pathCombine = string.Empty;
                    if (manageSeqTocSection.IsRegional)
                    {
                        pathCombine = CombineWithinFolder(this.manageSeqTocOutline.appInfo.RegionalFolderPath, leafPath);
                    }
                    else
                    {
                        // For ICH leaves UploadFile runs with the shared transport and the current
                        // leaf, and its result is not checked.
                        this.UploadFile(request, node, transport, newLeaf);
                        pathCombine = CombineWithinFolder(this.manageSeqTocOutline.appInfo.SequenceFolderPath, leafPath);
                    }

                    FileSystemOptions.CopyFile(tmpPath, pathCombine);
                }
            }

            // The backbone is saved once after all leaves. If an exception stops the loop, nothing
            // is saved, but files already copied stay on disk.
            if (!manageSeqTocSection.IsRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(node.OwnerDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(node.OwnerDocument);
            }
        }
        #endregion

        #region IncludeSectionOrLeafFromTemplate

        /// <summary>
        /// IncludeSectionOrLeafFromTemplate
        /// </summary>
        /// <param name="request">request</param>
        public void IncludeSectionOrLeafFromTemplate(RequestReader request)
        {
            ManageSeqTocSection manageSeqTocSection = new ManageSeqTocSection(request, this.manageSeqTocOutline);
            string xPath = request.GetAttributeValue(StringTable.aip(-20702010));
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xPath);
            XmlNode xNode = xDoc.DocumentElement;
            List<XmlNode> nodes = new List<XmlNode>();
            for (int i = 0; i < xNode.ChildNodes.Count; i++)
            {
                XmlNode nodeTmp = xNode.ChildNodes[i];
                nodes.Insert(0, nodeTmp);
            }

            string type = nodes[1].Name.Substring(0, 2);
            bool isRegional = TextOption.TextEquals(type, "r_");
            // The submission template text is parsed as XML and handed to the section helper
            // together with the matching dictionary.
            string xmlPathTemplate = this.manageSeqTocOutline.GetSubmissionTemplate(request);
            XmlDocument xmlDocTemplate = new XmlDocument();
            xmlDocTemplate.LoadXml(xmlPathTemplate);
            XmlNamespaceManager xN = null;
            if (!isRegional)
            {
                XmlDocument ichDictionary = this.manageSeqTocOutline.GetICHDictionary(request);
                XmlDocument xmlDocument = this.manageSeqTocOutline.GetIchBackboneWithLock(request);
                // The reversed nodes list is passed on as it is, with the root's last child first.
                // This method itself makes no Save call.
                manageSeqTocSection.IncludeICHSectionsWithTemplate(xmlDocument, nodes, xmlDocTemplate, ichDictionary);
            }
            else
            {
                XmlDocument regionalDictionary = this.manageSeqTocOutline.GetRegionalDictionary(request);
                XmlDocument xmlDocument = this.manageSeqTocOutline.GetRegionalBackboneWithLock(request, out xN);
                manageSeqTocSection.IncludeRegionalSectionsWithTemplate(xmlDocument, nodes, xmlDocTemplate, regionalDictionary);
            }
        }
        #endregion

        #region UpdateIndex

        /// <summary>
        /// UpdateIndex
        /// </summary>
        /// <param name="request">request</param>
        public void UpdateIndex(RequestReader request)
        {
            string xPath = request.GetAttributeValue(StringTable.aip(-20702010));
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xPath);
            XmlNode xNode = xDoc.DocumentElement;
            List<XmlNode> nodes = new List<XmlNode>();
            for (int i = 0; i < xNode.ChildNodes.Count; i++)
            {
                XmlNode nodeTmp = xNode.ChildNodes[i];
                nodes.Insert(0, nodeTmp);
            }

            // The element being moved is named by the root's first child, the last entry of the
            // reversed list.
            XmlNode parentNode = nodes[nodes.Count - 1];
            string type = nodes[1].Name.Substring(0, 2);
            bool isRegional = TextOption.TextEquals(type, "r_");
            // The request flag is compared with true.ToString(), which is "True".
            bool isUp = TextOption.TextEquals(request.GetAttributeValue(StringTable.aip(-20705177)), true.ToString());
            string sourceId = request.GetAttributeValue(StringTable.aip(-20705200));
            string targetId = request.GetAttributeValue(StringTable.aip(-20705216));
            XmlNode leafRef = null;
            XmlNamespaceManager xN = null;
            XmlDocument xmlDocument = null;
            if (!isRegional)
            {
                xmlDocument = this.manageSeqTocOutline.GetIchBackboneWithLock(request);
            }
            else
            {
                xmlDocument = this.manageSeqTocOutline.GetRegionalBackboneWithLock(request, out xN);
            }

            XmlDocument replaceLeafXDoc = new XmlDocument();
            replaceLeafXDoc.XmlResolver = null;
            // The target is sent as XML markup, and its root element's ID names the sibling to
            // move next to.
            replaceLeafXDoc.LoadXml(targetId);
            XmlNode replaceLeaf = replaceLeafXDoc.DocumentElement;
            string nodeIdOne = XMLQuery.GetAttribute(parentNode, "ID");
            string nodeIdtwo = XMLQuery.GetAttribute(replaceLeaf, "ID");
            XmlNode targetNode = null;
            leafRef = XMLQuery.XSelectSingleNode(xmlDocument, "//*[@ID='" + nodeIdOne + "']", xN);
            targetNode = XMLQuery.XSelectSingleNode(xmlDocument, "//*[@ID='" + nodeIdtwo + "']", xN);
            XmlNode outlineTocParent = targetNode.ParentNode;
            // A move happens only when both elements share the same parent; otherwise the order is
            // left unchanged, but the document is still saved.
            bool atTocParent = outlineTocParent.Equals(leafRef.ParentNode);
            if (atTocParent)
            {
                // The element is detached first, because InsertAfter and InsertBefore need a node
                // that is not already in the parent.
                outlineTocParent.RemoveChild(leafRef);
                if (isUp)
                {
                    // With siblings A, B, C, moving A with target C: up gives B, C, A, and down
                    // gives B, A, C.
                    outlineTocParent.InsertAfter(leafRef, targetNode);
                }
                else
                {
                    outlineTocParent.InsertBefore(leafRef, targetNode);
                }
            }

            if (!isRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(xmlDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(xmlDocument);
            }
        }
        #endregion

        #region PasteHrefOnLeaf

        /// <summary>
        /// PasteHrefOnLeaf
        /// </summary>
        /// <param name="request">Request</param>
        public void PasteHrefOnLeaf(RequestReader request)
        {
            string xPath = request.GetAttributeValue(StringTable.aip(-20702010));
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xPath);
            XmlNode xNode = xDoc.DocumentElement;
            List<XmlNode> nodes = new List<XmlNode>();
            for (int i = 0; i < xNode.ChildNodes.Count; i++)
            {
                XmlNode nodeTmp = xNode.ChildNodes[i];
                nodes.Insert(0, nodeTmp);
            }

            // The target leaf is the root's first child, the last entry of the reversed list.
            XmlNode parentNode = nodes[nodes.Count - 1];
            string type = nodes[1].Name.Substring(0, 2);
            bool isRegional = TextOption.TextEquals(type, "r_");
            string tempName = request.GetAttributeValue("TemplateName");
            string tempId = request.GetAttributeValue("TemplateId");
            string originType = request.GetAttributeValue("OriginType");
            string originNode = request.GetAttributeValue("OriginNode");
            string originXPath = request.GetAttributeValue("Property");
            XmlNode nodeRef = null;
            XmlNamespaceManager xN = null;
            XmlDocument xmlDocument = null;
            if (!isRegional)
            {
                xmlDocument = this.manageSeqTocOutline.GetIchBackboneWithLock(request);
            }
            else
            {
                xmlDocument = this.manageSeqTocOutline.GetRegionalBackboneWithLock(request, out xN);
            }

            XmlDocument xpathLeafSource = new XmlDocument();
            xpathLeafSource.XmlResolver = null;
            // Property carries the copied source leaf as XML markup; only its href is used here.
            xpathLeafSource.LoadXml(originXPath);
            XmlNode leafSource = xpathLeafSource.DocumentElement;
            string hrefSourceLeaf = XMLQuery.GetEctdLeafHref(leafSource);
            string nodeId = XMLQuery.GetAttribute(parentNode, "ID");
            nodeRef = XMLQuery.XSelectSingleNode(xmlDocument, "//*[@ID='" + nodeId + "']", xN);
            // Only x_href changes on the target; its title, ID and other attributes stay as they
            // were.
            XMLQuery.SetAttribute((XmlElement)nodeRef, "x_href", hrefSourceLeaf);
            if (!isRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(xmlDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(xmlDocument);
            }
        }
        #endregion

        #region PasteLeafOnLeaf

        /// <summary>
        /// PasteLeafOnLeaf
        /// </summary>
        /// <param name="request">Request</param>
        public void PasteLeafOnLeaf(RequestReader request)
        {
            string xPath = request.GetAttributeValue(StringTable.aip(-20702010));
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xPath);
            XmlNode xNode = xDoc.DocumentElement;
            List<XmlNode> nodes = new List<XmlNode>();
            for (int i = 0; i < xNode.ChildNodes.Count; i++)
            {
                XmlNode nodeTmp = xNode.ChildNodes[i];
                nodes.Insert(0, nodeTmp);
            }

            XmlNode parentNode = nodes[nodes.Count - 1];
            string type = nodes[1].Name.Substring(0, 2);
            bool isRegional = TextOption.TextEquals(type, "r_");
            string tempName = request.GetAttributeValue("TemplateName");
            string tempId = request.GetAttributeValue("TemplateId");
            string originType = request.GetAttributeValue("OriginType");
            string originNode = request.GetAttributeValue("OriginNode");
            string originXPath = request.GetAttributeValue("Property");
            XmlNode nodeRef = null;
            XmlNamespaceManager xN = null;
            XmlDocument xmlDocument = null;
            if (!isRegional)
            {
                xmlDocument = this.manageSeqTocOutline.GetIchBackboneWithLock(request);
            }
            else
            {
                xmlDocument = this.manageSeqTocOutline.GetRegionalBackboneWithLock(request, out xN);
            }

            XmlDocument xpathLeafSource = new XmlDocument();
            xpathLeafSource.XmlResolver = null;
            xpathLeafSource.LoadXml(originXPath);
            XmlNode leafSource = xpathLeafSource.DocumentElement;
            // The source title is read from an x_title attribute of the copied markup, not from a
            // child element.
            string lSourceTitle = XMLQuery.GetAttribute(leafSource, "x_title");
            string nodeId = XMLQuery.GetAttribute(parentNode, "ID");
            nodeRef = XMLQuery.XSelectSingleNode(xmlDocument, "//*[@ID='" + nodeId + "']", xN);
            XMLQuery.SetEctdLeafTitle(nodeRef, lSourceTitle);
            List<string> attributesArray = new List<string>();
            for (int i = 0; i < nodeRef.Attributes.Count; i++)
            {
                string att = nodeRef.Attributes[i].Name;
                bool criticalAtt = TextOption.TextEquals(att, "ID");
                if (criticalAtt)
                {
                    continue;
                }

                attributesArray.Add(att);
            }

            // Source attributes overwrite same-named ones on the target. Target attributes missing
            // from the source stay, and the target keeps its own ID. tmp_ attributes are never
            // copied.
            for (int i = 0; i < leafSource.Attributes.Count; i++)
            {
                string att = leafSource.Attributes[i].Name;
                bool criticalAtt = TextOption.TextEquals(att, "ID") || TextOption.TextEquals(att, "x_title");
                if (criticalAtt)
                {
                    continue;
                }

                bool isTempAtt = att.StartsWith("tmp_");
                if (isTempAtt)
                {
                    continue;
                }

                string lXmlVal = leafSource.Attributes[i].Value;
                XMLQuery.SetAttribute((XmlElement)nodeRef, att, lXmlVal);
            }

            if (!isRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(xmlDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(xmlDocument);
            }
        }
        #endregion

        #region PasteLeafOnSection

        /// <summary>
        /// PasteLeafOnSection
        /// </summary>
        /// <param name="request">Request</param>
        public void PasteLeafOnSection(RequestReader request)
        {
            ManageSeqTocSection manageSeqTocSection = new ManageSeqTocSection(request, this.manageSeqTocOutline);
            // The destination section is created if missing, so the pasted leaf always has a
            // parent.
            XmlNode node = manageSeqTocSection.AddParentSectionIfNotExists(request);
            string tempName = request.GetAttributeValue("TemplateName");
            string tempId = request.GetAttributeValue("TemplateId");
            string originType = request.GetAttributeValue("OriginType");
            string originNode = request.GetAttributeValue("OriginNode");
            string originXPath = request.GetAttributeValue("Property");
            XmlDocument xLeafSource = new XmlDocument();
            xLeafSource.XmlResolver = null;
            xLeafSource.LoadXml(originXPath);
            XmlNode leafSource = xLeafSource.DocumentElement;
            // The title comes from the source markup's x_title attribute and becomes the new
            // leaf's title child.
            string lSourceTitle = XMLQuery.GetAttribute(leafSource, "x_title");
            XmlElement newLeaf = XMLQuery.XCreateElement(node.OwnerDocument, "x_leaf");
            XmlElement titleNode = XMLQuery.XCreateElement(node.OwnerDocument, "x_title");
            titleNode.InnerText = lSourceTitle;
            newLeaf.AppendChild(titleNode);
            // The pasted copy gets a new GUID, so it never shares an ID with its source.
            newLeaf.SetAttribute("ID", TextOption.Get34BitGUID());
            for (int i = 0; i < leafSource.Attributes.Count; i++)
            {
                string att = leafSource.Attributes[i].Name;
                bool criticalAtt = TextOption.TextEquals(att, "ID") || TextOption.TextEquals(att, "x_title");
                if (criticalAtt)
                {
                    continue;
                }

                bool isTempAtt = att.StartsWith("tmp_");
                if (isTempAtt)
                {
                    continue;
                }

                string lXmlVal = leafSource.Attributes[i].Value;
                bool titleAtt = TextOption.TextEquals(att, "x_title");
                if (titleAtt)
                {
                    continue;
                }

                XMLQuery.SetAttribute(newLeaf, att, lXmlVal);
            }

            XMLQuery.AppendEctdLeafUnderSection(node, newLeaf);
            if (!manageSeqTocSection.IsRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(node.OwnerDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(node.OwnerDocument);
            }
        }
        #endregion

        #region SetToDeleteOperation
        
        /// <summary>
        /// SetToDeleteOperation
        /// </summary>
        /// <param name="request">request</param>
        public void SetToDeleteOperation(RequestReader request)
        {
            ManageSeqTocSection manageSeqTocSection = new ManageSeqTocSection(request, this.manageSeqTocOutline);
            XmlNode node = manageSeqTocSection.AddParentSectionIfNotExists(request);
            // Property holds the source leaf as XML markup, while OriginSectionXPath is stored
            // verbatim as x_target on the new leaf.
            string originName = request.GetAttributeValue("Property");
            string originXPath = request.GetAttributeValue("OriginSectionXPath");
            XmlDocument xLeafSource = new XmlDocument();
            xLeafSource.XmlResolver = null;
            xLeafSource.LoadXml(originName);
            XmlNode leafSource = xLeafSource.DocumentElement;
            string lSourceTitle = XMLQuery.GetAttribute(leafSource, "x_title");
            XmlElement newLeaf = XMLQuery.XCreateElement(node.OwnerDocument, "x_leaf");
            XmlElement titleNode = XMLQuery.XCreateElement(node.OwnerDocument, "x_title");
            titleNode.InnerText = lSourceTitle;
            newLeaf.AppendChild(titleNode);
            newLeaf.SetAttribute("ID", TextOption.Get34BitGUID());
            for (int i = 0; i < leafSource.Attributes.Count; i++)
            {
                string att = leafSource.Attributes[i].Name;
                // Besides ID and x_title, x_href is also left out, so the marker leaf carries no
                // file reference.
                bool criticalAtt = TextOption.TextEquals(att, "ID") || TextOption.TextEquals(att, "x_title") || TextOption.TextEquals(att, "x_href");
                if (criticalAtt)
                {
                    continue;
                }

                bool isTempAtt = att.StartsWith("tmp_");
                if (isTempAtt)
                {
                    continue;
                }

                string lXmlVal = leafSource.Attributes[i].Value;
                bool titleAtt = TextOption.TextEquals(att, "x_title");
                if (titleAtt)
                {
                    continue;
                }

                XMLQuery.SetAttribute(newLeaf, att, lXmlVal);
            }

            // command-exec and x_target are set after the copy loop, so values from the source
            // cannot override them.
            newLeaf.SetAttribute("command-exec", "true");
            newLeaf.SetAttribute("x_target", originXPath);
            XMLQuery.AppendEctdLeafUnderSection(node, newLeaf);
            if (!manageSeqTocSection.IsRegional)
            {
                this.manageSeqTocOutline.SaveICHFile(node.OwnerDocument);
            }
            else
            {
                this.manageSeqTocOutline.SaveRegionalFile(node.OwnerDocument);
            }
        }
        #endregion

        #region InlcudeSequenceView

        /// <summary>
        /// InlcudeSequenceView
        /// </summary>
        /// <param name="request">request</param>
        public void InlcudeSequenceView(RequestReader request)
        {
            string baseFolderPath = this.manageSeqTocOutline.appInfo.SequenceFolderPath;
            Prototype.Business.Controller.SequenceBasicDbInfo sequenceDataBase = new Prototype.Business.Controller.SequenceBasicDbInfo(request);
            bool checkErrorThrows = sequenceDataBase.IsError;
            // When the database info reports an error, the method returns without setting
            // backboneView on the response.
            if (checkErrorThrows)
            {
                return;
            }

            DatastoreManager datastoreManager = new DatastoreManager(request, sequenceDataBase);
            BackboneProcessor backboneProcessor = new BackboneProcessor(baseFolderPath, datastoreManager);
            string backboneXml = backboneProcessor.GetBackboneXml();
            // The generated backbone XML is returned to the caller as the backboneView response
            // property.
            request.Response.SetProperty("backboneView", backboneXml);
        }
        #endregion

        #region CombineWithinFolder

        /// <summary>
        /// Combines a relative path with a folder and ensures the result stays inside that folder.
        /// </summary>
        /// <param name="baseFolder">baseFolder</param>
        /// <param name="relativePath">relativePath</param>
        /// <returns>combined path</returns>
        private static string CombineWithinFolder(string baseFolder, string relativePath)
        {
            // The combined path is returned below; the full paths are used only for the
            // containment check.
            string combined = PathOptions.Combine(baseFolder, relativePath);
            // An empty base folder stands for the current directory.
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            string full = System.IO.Path.GetFullPath(string.IsNullOrEmpty(combined) ? "." : combined);
            // Adding one trailing separator stops a sibling folder from passing: root C:\seq\ does
            // not match C:\seq2\file.pdf.
            root = root.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // The check is case-insensitive. "..\other\f.pdf" under C:\data\seq resolves to
            // C:\data\other\f.pdf and throws. A relative path of "." resolves to C:\data\seq
            // itself, which lacks the trailing separator and also throws.
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Path '" + relativePath + "' is outside of the target folder.");
            }

            // Returns the combined path as built, not the normalized full path.
            return combined;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Drops the references without disposing them. Any later call that reaches
            // manageSeqTocOutline throws NullReferenceException.
            this.log = null;
            this.manageSeqTocOutline = null;
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    #endregion
}
