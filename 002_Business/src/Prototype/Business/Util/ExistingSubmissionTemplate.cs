/*
 * Builds the XML for an existing eCTD submission by filling ICH and regional default documents
 * with the submission's product, substance, indication, excipient and manufacturer data. The
 * public GetSubmissionTemplate stores the caller's request and creates its own template-editor
 * request. TemplateManager then loads the ICH and regional default and template documents, and the
 * template documents' XML is kept in the two public fields. Proxy folders and leaves in the
 * default documents are cloned once per data value, placeholder tokens in their attributes, titles
 * and hrefs are replaced, and the proxies are removed. The ICH side is fed from datastore records,
 * and the regional side from proxy files in the submission's regional folder, chosen by region.
 * Finally every leaf gets a new UUID, regional module content is merged into the ICH document, and
 * the ICH XML is returned starting at its root element.
 */
namespace Prototype.Business.Util
{
    /* Imports */
    using Prototype.Business.Model.Lib;
    using Prototype.Business.Model.Logger;
    using Prototype.Business.Model.Transport;
    using Prototype.Data.SysUser;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Holds per-call state. originalRequest is set by the public GetSubmissionTemplate and read by
    /// LoadFolderData, and the two public fields are only filled by a call to that method.
    /// </summary>
    public class ExistingSubmissionTemplate
    {
        /// <summary>
        /// Used only in the outer catch of the private GetSubmissionTemplate, together with the
        /// method name and the session user name.
        /// </summary>
        private AuditLogger logger = null;
        /// <summary>
        /// Set at the start of the public GetSubmissionTemplate. LoadFolderData reads its
        /// DatastoreDB, so reaching that method without this field set fails with a null reference.
        /// </summary>
        private RequestReader originalRequest = null;

        /// <summary>
        /// Both fields hold the OuterXml of the ICH and regional template documents. They stay null
        /// until GetSubmissionTemplate gets that far, and they keep their values even if later
        /// steps of the same call fail.
        /// </summary>
        public string ichTemplateXMLForClient = null;
        public string regTemplateXMLForClient = null;
        public ExistingSubmissionTemplate()
        {
            // The logger is named after the runtime type, so a subclass logs under its own name.
            logger = new AuditLogger(this.GetType().ToString());
        }

        /// <summary>
        /// Returns an empty string when the private overload fails, because its strXML stays empty.
        /// The failure status goes to the internally created request's Response, not to
        /// originalRequest.
        /// </summary>
        public string GetSubmissionTemplate(PBSubmissionRecord submission, RequestReader originalRequest)
        {
            this.originalRequest = originalRequest;
            // A fresh template editor request is generated and parsed so that TemplateManager and
            // failure reporting work on it. The caller's request is only used for its DatastoreDB.
            RequestGenerator request = new RequestGenerator(PrototypeModules.TemplateEditor, PrototypeAction.ExistingSubmissionTemplate, StringOption.SESSION_ID);
            RequestReader requestReader = new RequestReader(request.GetRequestXML());
            string strXMLDoc = GetSubmissionTemplate(requestReader, submission);



            // IndexOf gives -1 for an empty result and 0 when the text already begins with the
            // tag. Both skip the trim, so only a leading prefix such as an XML declaration is ever
            // cut off.
            int index = strXMLDoc.IndexOf("<ichTemplate");
            if (index > 0)
            {
                // Substring(index) already starts at the tag, so the tag appears once. For
                // "<?xml ...?><ichTemplate ...>", the result starts at
                // "<ichTemplate".
                strXMLDoc = strXMLDoc.Substring(index);
            }


            return strXMLDoc;
        }

        /// <summary>
        /// Generates the submission with the existing ICH / Regional template
        /// </summary>
        private string GetSubmissionTemplate(RequestReader request, PBSubmissionRecord submission)
        {
            // Any exception in the try below leaves strXML empty, including those thrown by
            // LoadFolderData and LoadRegionalFolderData. The catch logs it and marks the response
            // as failed.
            string strXML = string.Empty;
            TemplateManager templateManager = new TemplateManager(request);
            string appID = submission.Application.AppID;
            try
            {
                // The ICH and regional DTD values, together with the application region for the
                // regional pair, decide which documents TemplateManager returns.
                string ichDTD = submission.Submission.IchDTD;
                string regDTD = submission.Submission.RegDTD;
                string stfDTD = submission.Submission.StfDTD;

                string IchTemplateVersion;
                string RegionalTemplateVersion;
                string regionalIndex;
                // The default documents are edited in place and become the output. The template
                // documents are only serialized for the client.
                XmlDocument ichDoc = templateManager.GetICHDefaultDocument(ichDTD, out IchTemplateVersion);
                XmlDocument ichTemplateDoc = templateManager.GetICHTemplateDocument(ichDTD);
                XmlDocument regDoc = templateManager.GetRegionalDefaultDocument(submission.Application.Region, regDTD,
                    out RegionalTemplateVersion, out regionalIndex);
                XmlDocument regTemplateDoc = templateManager.GetRegionalTemplateDocument(submission.Application.Region,
                    regDTD);
                ichTemplateXMLForClient = ichTemplateDoc.OuterXml;
                regTemplateXMLForClient = regTemplateDoc.OuterXml;

                // Folder data is filled before the leaf loops, so leaves cloned during filling
                // also receive UUIDs and labels. The regional branch taken depends on the
                // application region.
                LoadFolderData(ichDoc, ichTemplateDoc, request, submission);
                LoadRegionalFolderData(regDoc, regTemplateDoc, request, submission);

                // Every leaf gets a new value from TextOption.Get34BitGUID as its UUID, so leaves
                // cloned from one proxy end up with different UUIDs. A leaf with a child is
                // treated as a placeholder: its title is copied into the label attribute and then
                // its first child is removed.
                XmlNodeList ichLeafNodes = ichDoc.SelectNodes(XmlPath.Leaf);
                for (int i = 0;i < ichLeafNodes.Count; i++)
                {
                    XmlNode leaf = ichLeafNodes[i];
                    XMLQuery.SetAttribute(leaf, XmlPath.UUID, TextOption.Get34BitGUID());
                    
                    //Is Leaf Place Holder
                    if (leaf.FirstChild != null)
                    {
                        string title = XMLQuery.GetEctdLeafTitle(leaf);
                        XMLQuery.SetAttribute(leaf, XmlPath.Label, title);
                        leaf.RemoveChild(leaf.FirstChild);
                    }
                }

                // The regional document's leaves get the same treatment; the ichLeafNodes variable
                // is reused for them.
                ichLeafNodes = XMLQuery.XSelectNodes(regDoc, XmlPath.Leaf);
                for (int i = 0; i < ichLeafNodes.Count; i++)
                {
                    XmlNode leaf = ichLeafNodes[i];
                    XMLQuery.SetAttribute(leaf, XmlPath.UUID, TextOption.Get34BitGUID());



                   //Is Leaf Place Holder
                    if (leaf.FirstChild != null)
                    {
                        string title = XMLQuery.GetEctdLeafTitle(leaf);
                        XMLQuery.SetAttribute(leaf, XmlPath.Label, title);
                        leaf.RemoveChild(leaf.FirstChild);
                    }
                }
                // When the regional root has exactly two children, the children of the second one
                // are merged into the ICH document's module element. If that element holds just
                // one child, that child is dropped first, so it is replaced rather than kept
                // beside the regional content.
                if (regDoc.DocumentElement.ChildNodes.Count == 2)
                {
                    XmlNode regionalMod = XMLQuery.GetSingleChild(ichDoc.DocumentElement, XmlPath.Module);
                    if (regionalMod.ChildNodes.Count == 1)
                    {
                        regionalMod.RemoveChild(regionalMod.FirstChild);
                    }
                    XmlNode mod = regDoc.DocumentElement.ChildNodes[1];
                    for (int i = 0; i < mod.ChildNodes.Count; i++)
                    {
                        XmlNode node = mod.ChildNodes[i];
                        // ImportNode makes a deep copy owned by ichDoc, whereas appending a node
                        // from regDoc directly would throw. Because it copies, mod.ChildNodes does
                        // not shrink and the index loop visits each child once.
                        node = ichDoc.ImportNode(node, true);
                        regionalMod.AppendChild(node);
                    }
                }

                // Serialized only after all edits. On failure this line is skipped and the method
                // returns an empty string.
                strXML = ichDoc.OuterXml;
            }
            catch (Exception e)
            {
                logger.Error(System.Reflection.MethodInfo.GetCurrentMethod().Name, request.session.UserName, e.ToString());
                // The status text is IchModuleLoadingError followed by the full exception text.
                request.Response.SetStatusAsFailure(ResponseKey.StatusXpath, ResponseKey.IchModuleLoadingError + e.ToString(), string.Empty);
            }
            return strXML;
        }

        private void LoadFolderData(XmlDocument ichDoc, XmlDocument template, RequestReader request, PBSubmissionRecord submission)
        {
            // The four record lists are loaded before the try block. A datastore failure is
            // therefore not handled by this method's catch but by the one in
            // GetSubmissionTemplate, which also logs it.
            DSSeqMetadataProduct ds = new DSSeqMetadataProduct(this.originalRequest.DatastoreDB);
            List<DSSeqMetadataProduct> productRecords = ds.LoadAllRecords(submission.Submission.SeqID);
            DSSeqMetadataSubstance subEx = new DSSeqMetadataSubstance(this.originalRequest.DatastoreDB);
            List<DSSeqMetadataSubstance> subRecords = subEx.LoadAllRecords(submission.Submission.SeqID);

            DSSeqMetadataIndication indEx = new DSSeqMetadataIndication(this.originalRequest.DatastoreDB);
            List<DSSeqMetadataIndication> indRecords = indEx.LoadAllRecords(submission.Submission.SeqID);

            DSSeqMetadataExcipient folderMapRecordEx = new DSSeqMetadataExcipient(this.originalRequest.DatastoreDB);
            List<DSSeqMetadataExcipient> folderMapRecords = folderMapRecordEx.LoadAllRecords(submission.Submission.SeqID);

            try
            {
                // mmmanNames keeps the first spelling seen of each manufacturer. The three
                // dictionaries are keyed by the lowercased, trimmed name: prods collects product
                // names, subs dosage forms and excpt substance names. For example, records with
                // manufacturer "Acme " and "acme" share the key "acme", and "Acme " is the
                // spelling listed.
                List<string> mmmanNames = new List<string>();
                Dictionary<string, List<string>> prods = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> subs = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> excpt = new Dictionary<string, List<string>>();

                for (int i = 0;i < productRecords.Count; i++)
                {
                    DSSeqMetadataProduct record = productRecords[i];
                    string prod = record.Product;
                    string dosageForm = record.DosageForm;
                    string manufacturer = record.Manufacturer;
                    // A null manufacturer throws here, and the catch below sets the failure
                    // status.
                    string mfn = manufacturer.ToLower().Trim();
                    List<string> prodList = null;
                    List<string> dosageFormList = null;
                    List<string> folderNameList = null;

                    // All three dictionaries are always added to together, so a key found in prods
                    // is also present in subs and excpt.
                    if (prods.ContainsKey(mfn))
                    {
                        prodList = prods[mfn];
                        dosageFormList = subs[mfn];
                        folderNameList = excpt[mfn];
                    }
                    else
                    {
                        prodList = new List<string>();
                        dosageFormList = new List<string>();
                        folderNameList = new List<string>();
                        prods.Add(mfn, prodList);
                        subs.Add(mfn, dosageFormList);
                        excpt.Add(mfn, folderNameList);
                        mmmanNames.Add(manufacturer);
                    }

                    prodList.Add(prod);
                    dosageFormList.Add(dosageForm);
                }

                // Substance records use the same keys. A manufacturer that only supplies
                // substances gets empty product and dosage form lists but is still listed once.
                for (int i = 0; i < subRecords.Count; i++)
                {
                    string sub = subRecords[i].Substance;
                    string manufacturer = subRecords[i].Manufacturer;
                    string mfn = manufacturer.ToLower().Trim();
                    List<string> prodList = null;
                    List<string> dosageFormList = null;
                    List<string> folderNameList = null;

                    if (prods.ContainsKey(mfn))
                    {
                        prodList = prods[mfn];
                        dosageFormList = subs[mfn];
                        folderNameList = excpt[mfn];
                    }
                    else
                    {
                        prodList = new List<string>();
                        dosageFormList = new List<string>();
                        folderNameList = new List<string>();
                        prods.Add(mfn, prodList);
                        subs.Add(mfn, dosageFormList);
                        excpt.Add(mfn, folderNameList);
                        mmmanNames.Add(manufacturer);
                    }

                    folderNameList.Add(sub);
                }

                // Each proxy is a template element in the default document. A missing one comes
                // back null, and its first use below throws into the catch.
                XmlNode subsProxy = ichDoc.SelectSingleNode(XmlPath.SubsProxy);
                XmlNode subsDataProxy = ichDoc.SelectSingleNode(XmlPath.SubsDataProxy);
                XmlNode indsProxy = ichDoc.SelectSingleNode(XmlPath.IndsProxy);
                XmlNode indsDataProxy = ichDoc.SelectSingleNode(XmlPath.IndsDataProxy);
                XmlNode prodsProxy = ichDoc.SelectSingleNode(XmlPath.ProductsProxy);
                XmlNode prodsDataProxy = ichDoc.SelectSingleNode(XmlPath.ProductsDataProxy);
                XmlNode mansProxy = ichDoc.SelectSingleNode(XmlPath.ManufacturerProxy);
                XmlNode mansDataProxy = ichDoc.SelectSingleNode(XmlPath.ManufacturerDataProxy);
                XmlNode excpsProxy = ichDoc.SelectSingleNode(XmlPath.ExcipientsProxy);

                // The following siblings are captured before any copy is made. Every copy is then
                // inserted before the same node, so copies appear after the proxy in record order:
                // records A and B give proxy, A, B, next.
                XmlNode prodNext = prodsProxy.NextSibling;
                XmlNode prodDataNext = prodsDataProxy.NextSibling;

                /*Copy Products*/
                for (int i = 0; i < productRecords.Count; i++)
                {
                    DSSeqMetadataProduct record = productRecords[i];
                    string prod = record.Product;
                    string dosageForm = record.DosageForm;
                    string manufacturer = record.Manufacturer;
                    string folder = record.FolderName;
                    string excipientList = record.ExcpList;

                    // An empty or whitespace excipient list skips matching, but the copied
                    // product's excipient proxy is still removed below.
                    bool hasExKeys = excipientList.Trim().Length > 0;
                    // The list and each key are lowercased and wrapped in ",,," so only whole
                    // entries match. For example, "Lactose,,,Starch" becomes
                    // ",,,lactose,,,starch,,,", which contains ",,,starch,,," but not ",,,sta,,,".
                    excipientList = ",,," + excipientList.ToLower().Trim() + ",,,";

                    // The product is copied into both the proxy area and the data proxy area. Only
                    // the data copy is kept in a variable, because its own excipient proxy is
                    // filled next.
                    CopyProductOrSubstanceFolder(prodsProxy, prod, dosageForm, manufacturer, folder, prodNext);
                    XmlNode prodNode = CopyProductOrSubstanceFolder(prodsDataProxy, prod, dosageForm, manufacturer, folder, prodDataNext);
                    // The excipient proxy inside this product copy is cloned for each matching map
                    // record and then removed, so products without matches end with no excipient
                    // folder. If the copy has no such node, excpsFolder is null and the removal
                    // throws into the catch.
                    XmlNode excpsFolder = prodNode.SelectSingleNode(XmlPath.ExcipientProxy);
                    if (hasExKeys)
                    {
                        // Captured once, so matching excipient folders keep folderMapRecords order
                        // after the proxy.
                        XmlNode nextNode = excpsFolder.NextSibling;
                        for (int j = 0; j < folderMapRecords.Count; j++)
                        {
                            string excipient = folderMapRecords[j].Excipient;
                            string excpFolder = folderMapRecords[j].FolderName;
                            string excpKey = ",,," + excipient.ToLower().Trim() + ",,,";
                            if (excipientList.Contains(excpKey))
                            {
                                CopyExcipientFolder(excpsFolder, excipient, excpFolder, nextNode);
                            }
                        }
                    }
                    excpsFolder.ParentNode.RemoveChild(excpsFolder);
                }

                //Copy Substances
                for (int i = 0; i < subRecords.Count; i++)
                {
                    string prod = subRecords[i].Substance;
                    string manufacturer = subRecords[i].Manufacturer;
                    string folder = subRecords[i].FolderName;
                    // Substance copies use the five-argument overload and are inserted before
                    // prodsProxy. That node must share a parent with the substance proxies or
                    // InsertBefore throws. The copies end up in record order just before the
                    // products proxy.
                    CopyProductOrSubstanceFolder(subsProxy, prod, manufacturer, folder, prodsProxy);
                    CopyProductOrSubstanceFolder(subsDataProxy, prod, manufacturer, folder, prodsDataProxy);
                }

                // Indication copies follow the product pattern: each is placed before the proxy's
                // original next sibling, in record order.
                XmlNode indsNext = indsProxy.NextSibling;
                XmlNode indsDataNext = indsDataProxy.NextSibling;

                for (int i = 0; i < indRecords.Count; i++)
                {
                    string ind = indRecords[i].Indication;
                    string folder = indRecords[i].FolderName;
                    CopyIndicationOrExcipientFolder(indsProxy, ind, folder, indsNext);
                    CopyIndicationOrExcipientFolder(indsDataProxy, ind, folder, indsDataNext);
                }

                // Sorting happens before insertion, so manufacturer folders appear in the default
                // string sort order of their first-seen spellings.
                mmmanNames.Sort();
                XmlNode manNext = mansProxy.NextSibling;
                XmlNode manDataNext = mansDataProxy.NextSibling;

                for (int i = 0; i < mmmanNames.Count; i++)
                {
                    string man = mmmanNames[i];
                    // Recomputing the lowercased, trimmed key reproduces the keys built in the
                    // grouping loops, so the three dictionary lookups always find an entry.
                    string manKey = man.ToLower().Trim();
                    List<string> prodList = prods[manKey];
                    List<string> dosageFormList = subs[manKey];
                    List<string> folderFormList = excpt[manKey];

                    // Each manufacturer's product, dosage form and substance lists become one
                    // string each via TextOption.GetAllText with "," as separator. These strings
                    // are stored as attributes on the manufacturer folder.
                    string allProd = TextOption.GetAllText(prodList, ",", true);
                    string allAdd = TextOption.GetAllText(dosageFormList, ",", true);
                    string allFolderNames = TextOption.GetAllText(folderFormList, ",", true);
                    // Lowercased but not trimmed. CopyManufacturerFolder uses it only in hrefs,
                    // while the attribute keeps man as spelled.
                    string manLower = man.ToLower();
                    CopyManufacturerFolder(mansProxy, man, manLower, allProd, allAdd, allFolderNames, manNext);
                    CopyManufacturerFolder(mansDataProxy, man, manLower, allProd, allAdd, allFolderNames, manDataNext);
                }

                // Every excipient map record is also added as a standalone folder via the
                // three-argument overload. That overload appends to the end of the proxy's parent,
                // so these folders follow anything already there.
                for (int i = 0; i < folderMapRecords.Count; i++)
                {
                    string excipient = folderMapRecords[i].Excipient;
                    string folder = folderMapRecords[i].FolderName;
                    CopyExcipientFolder(excpsProxy, excipient, folder);
                }

                /*remove proxys*/
                indsProxy.ParentNode.RemoveChild(indsProxy);
                indsDataProxy.ParentNode.RemoveChild(indsDataProxy);
                subsProxy.ParentNode.RemoveChild(subsProxy);
                subsDataProxy.ParentNode.RemoveChild(subsDataProxy);
                prodsProxy.ParentNode.RemoveChild(prodsProxy);
                prodsDataProxy.ParentNode.RemoveChild(prodsDataProxy);
                mansProxy.ParentNode.RemoveChild(mansProxy);
                mansDataProxy.ParentNode.RemoveChild(mansDataProxy);
                XmlNode excpProxyParent = excpsProxy.ParentNode;
                excpProxyParent.RemoveChild(excpsProxy);
            }
            catch (System.Exception)
            {
                // This catch covers only the grouping and copying steps. It sets the same failure
                // status without exception text and without logging, and leaves the ICH document
                // partly edited; GetSubmissionTemplate then goes on with the regional data.
                request.Response.SetStatusAsFailure(ResponseKey.StatusXpath, ResponseKey.IchModuleLoadingError, string.Empty);
            }
        }

        /// <summary>
        /// Substance variant: sets Substance and Manufacturer on a deep clone, then rewrites its
        /// child leaves. A title changes only if it holds the substance token, and then its
        /// manufacturer token is replaced too. An href holding the substance token, SubPathAppender
        /// and the manufacturer token in sequence has that whole span replaced by folderName.
        /// </summary>
        private void CopyProductOrSubstanceFolder(XmlNode sourceFolder, string prod, string manufacturer,
            string folderName, XmlNode nextSibling)
        {
            XmlNode node = sourceFolder.CloneNode(true);
            XmlElement element = (XmlElement)node;
            element.SetAttribute(XmlPath.Substance, prod);
            element.SetAttribute(XmlPath.Manufacturer, manufacturer);

            string SUB = XmlPath.FolderProxySub;
            string MAN = XmlPath.FolderProxyMan;
            string subPath = SUB + XmlPath.SubPathAppender + MAN;

            XmlNodeList folders = node.SelectNodes(XmlPath.ChildLeaf);
            for (int i = 0;i < folders.Count; i++)
            {

                XmlNode folder = folders[i];
                string folderTitle = XMLQuery.GetEctdLeafTitle(folder);
                string folderHref = XMLQuery.GetEctdLeafHref(folder);

                if (folderTitle.Contains(SUB))
                {
                    folderTitle = folderTitle.Replace(SUB, prod);
                    folderTitle = folderTitle.Replace(MAN, manufacturer);
                    XMLQuery.SetEctdLeafTitle(folder, folderTitle);
                }

                if (folderHref.Contains(subPath))
                {
                    folderHref = folderHref.Replace(subPath, folderName);
                    XMLQuery.SetAttribute(folder, XmlPath.XLinkHref, folderHref);
                }
            }
            // InsertBefore with a null nextSibling appends at the end of the parent; a nextSibling
            // under a different parent makes it throw.
            sourceFolder.ParentNode.InsertBefore(node, nextSibling);
        }

        /// <summary>
        /// Used for indications. The clone gets the Indication attribute, and in each child leaf
        /// the FolderProxyInd token becomes key in titles and folderName in hrefs, so the displayed
        /// name and the stored folder name can differ.
        /// </summary>
        private void CopyIndicationOrExcipientFolder(XmlNode proxyParentFolder, string key, string folderName, XmlNode nextFolder)
        {
            XmlNode newManFolder = proxyParentFolder.CloneNode(true);
            XmlElement manFolder = (XmlElement)newManFolder;
            manFolder.SetAttribute(XmlPath.Indication, key);
            string INDNUUID = XmlPath.FolderProxyInd;

            XmlNodeList folders = newManFolder.SelectNodes(XmlPath.ChildLeaf);
            for (int i = 0; i < folders.Count; i++)
            {
                XmlNode folder = folders[i];
                string folderTitle = XMLQuery.GetEctdLeafTitle(folder);
                string folderHref = XMLQuery.GetEctdLeafHref(folder);

                if (folderTitle.Contains(INDNUUID))
                {
                    folderTitle = folderTitle.Replace(INDNUUID, key);
                    XMLQuery.SetEctdLeafTitle(folder, folderTitle);
                }
                if (folderHref.Contains(INDNUUID))
                {
                    folderHref = folderHref.Replace(INDNUUID, folderName);
                    XMLQuery.SetAttribute(folder, XmlPath.XLinkHref, folderHref);
                }
            }
            proxyParentFolder.ParentNode.InsertBefore(newManFolder, nextFolder);
        }

        /// <summary>
        /// Product variant: returns the inserted clone so the caller can fill its excipient proxy.
        /// Titles containing the product token also have their dosage form and manufacturer tokens
        /// replaced.
        /// </summary>
        private XmlNode CopyProductOrSubstanceFolder(XmlNode sourceFolder, string prod, string dosageForm,
            string manufacturer, string folderName, XmlNode nextSibling)
        {
            XmlNode node = sourceFolder.CloneNode(true);
            XmlElement element = (XmlElement)node;
            element.SetAttribute(XmlPath.Product, prod);
            element.SetAttribute(XmlPath.DosageForm, dosageForm);
            element.SetAttribute(XmlPath.Manufacturer, manufacturer);

            string PROD = XmlPath.FolderProxyProd;
            string ADD = XmlPath.FolderProxyForm;
            string MAN = XmlPath.FolderProxyMan;

            // exchPath joins the product, form and manufacturer tokens with SubPathAppender, and
            // PRODUCT_PATH is its first two parts. Any href holding exchPath also holds
            // PRODUCT_PATH, so the check below covers both.
            string exchPath = PROD + XmlPath.SubPathAppender + ADD
                + XmlPath.SubPathAppender + MAN;

            string PRODUCT_PATH = PROD + XmlPath.SubPathAppender + ADD;
            

            XmlNodeList folders = node.SelectNodes(XmlPath.ChildLeaf);
            for (int i = 0;i < folders.Count; i++)
            {

                XmlNode folder = folders[i];
                string folderTitle = XMLQuery.GetEctdLeafTitle(folder);
                string folderHref = XMLQuery.GetEctdLeafHref(folder);

                if (folderTitle.Contains(PROD))
                {
                    folderTitle = folderTitle.Replace(PROD, prod);
                    folderTitle = folderTitle.Replace(ADD, dosageForm);
                    folderTitle = folderTitle.Replace(MAN, manufacturer);
                    XMLQuery.SetEctdLeafTitle(folder, folderTitle);                   
                }

                if (folderHref.Contains(PRODUCT_PATH))
                {
                    // The longer path must be replaced first. Replacing PRODUCT_PATH first would
                    // break up exchPath and leave the manufacturer segment behind. With this
                    // order, both the three-part span and the two-part span collapse to
                    // folderName.
                    folderHref = folderHref.Replace(exchPath, folderName);
                    folderHref = folderHref.Replace(PRODUCT_PATH, folderName);
                    XMLQuery.SetAttribute(folder, XmlPath.XLinkHref, folderHref);
                }                
            }
            sourceFolder.ParentNode.InsertBefore(node, nextSibling);

            return node;
        }

        /// <summary>
        /// Per-product excipient copy: sets the Excipient attribute, then in child leaves replaces
        /// FolderProxyName with key in titles and with folderName in hrefs. The clone is inserted
        /// before nextSibling.
        /// </summary>
        private void CopyExcipientFolder(XmlNode parentFolder, string key, string folderName, XmlNode nextSibling)
        {
            XmlNode node = parentFolder.CloneNode(true);
            XmlElement element = (XmlElement)node;
            element.SetAttribute(XmlPath.Excipient, key);
            string INDNUUID = XmlPath.FolderProxyName;

            XmlNodeList folders = node.SelectNodes(XmlPath.ChildLeaf);
            for (int i = 0; i < folders.Count; i++)
            {

                XmlNode folder = folders[i];
                string folderTitle = XMLQuery.GetEctdLeafTitle(folder);
                string folderHref = XMLQuery.GetEctdLeafHref(folder);
                if (folderTitle.Contains(INDNUUID))
                {
                    folderTitle = folderTitle.Replace(INDNUUID, key);
                    XMLQuery.SetEctdLeafTitle(folder, folderTitle);
                }
                if (folderHref.Contains(INDNUUID))
                {
                    folderHref = folderHref.Replace(INDNUUID, folderName);
                    XMLQuery.SetAttribute(folder, XmlPath.XLinkHref, folderHref);
                }
            }

            parentFolder.ParentNode.InsertBefore(node, nextSibling);
        }

        /// <summary>
        /// Standalone excipient copy. Unlike the four-argument overload, it edits the title and
        /// href of the cloned node itself rather than its child leaves. It sets no Excipient
        /// attribute and appends to the end of the parent.
        /// </summary>
        private void CopyExcipientFolder(XmlNode parentFolder, string key, string folderName)
        {
            XmlNode node = parentFolder.CloneNode(true);
            string INDNUUID = XmlPath.FolderProxyName;
            string folderTitle = XMLQuery.GetEctdLeafTitle(node);
            string folderHref = XMLQuery.GetEctdLeafHref(node);

            if (folderTitle.Contains(INDNUUID))
            {
                folderTitle = folderTitle.Replace(INDNUUID, key);
                XMLQuery.SetEctdLeafTitle(node, folderTitle);
            }
            if (folderHref.Contains(INDNUUID))
            {
                folderHref = folderHref.Replace(INDNUUID, folderName);
                XMLQuery.SetAttribute(node, XmlPath.XLinkHref, folderHref);
            }

            parentFolder.ParentNode.AppendChild(node);
        }

        /// <summary>
        /// key is the manufacturer as spelled and manufacturer is its lowercased form. Product,
        /// DosageForm and Substance inherited from the proxy are removed first, so null arguments
        /// leave them absent instead of keeping proxy values. Only hrefs are rewritten: "Acme Labs"
        /// gives the attribute "Acme Labs" and the href segment "acme labs".
        /// </summary>
        private void CopyManufacturerFolder(XmlNode parentFolder, string key, string manufacturer,
            string products, string dosageForms, string folderNames, XmlNode nextSibling)
        {
            XmlNode newManFolder = parentFolder.CloneNode(true);
            XmlElement manFolder = (XmlElement)newManFolder;

            XMLQuery.RemoveAttribute(manFolder, XmlPath.Product);
            XMLQuery.RemoveAttribute(manFolder, XmlPath.DosageForm);
            XMLQuery.RemoveAttribute(manFolder, XmlPath.Substance);

            manFolder.SetAttribute(XmlPath.Manufacturer, key);
            if (products != null)
            {
                manFolder.SetAttribute(XmlPath.Product, products);
            }
            if (dosageForms != null)
            {
                manFolder.SetAttribute(XmlPath.DosageForm, dosageForms);
            }
            if (folderNames != null)
            {
                manFolder.SetAttribute(XmlPath.Substance, folderNames);
            }

            string MAN = XmlPath.FolderProxyMan;

            XmlNodeList folder = newManFolder.SelectNodes(XmlPath.ChildLeaf);
            for (int i = 0;i < folder.Count; i++)
            {
                XmlNode node = folder[i];
                string href = XMLQuery.GetEctdLeafHref(node);

                if (href.Contains(MAN))
                {
                    href = href.Replace(MAN, manufacturer);
                    XMLQuery.SetAttribute(node, XmlPath.XLinkHref, href);
                }

            }

            parentFolder.ParentNode.InsertBefore(newManFolder, nextSibling);
        }

        /// <summary>
        /// Picks how the regional document is filled by comparing the application region with four
        /// XmlPath values; a region matching none leaves the document unchanged. Every branch
        /// except the first reads a proxy XML file from the submission's regional folder.
        /// </summary>
        private void LoadRegionalFolderData(XmlDocument ichDoc, XmlDocument template, RequestReader request, PBSubmissionRecord submission)
        {
            string region = submission.Application.Region;
            if (TextOption.TextEquals(region, XmlPath.SimpleRegion))
            {
                SetDocPath(ichDoc);
            }
            else if (TextOption.TextEquals(region, XmlPath.IchProxyRegion))
            {
                LoadFolderData(ichDoc, submission.RegionalFolderPath);
            }
            else if (TextOption.TextEquals(region, XmlPath.RegionalProxyRegion))
            {
                LoadRegionalFolderData(ichDoc, submission.RegionalFolderPath);
            }
            else if (TextOption.TextEquals(region, XmlPath.ManufacturerProxyRegion))
            {
                // The proxy file's leaves, then its folders, supply manufacturer names. Duplicates
                // are dropped by lowercased, trimmed key, keeping the first spelling and the order
                // found.
                string proxyFile = PathOptions.Combine(submission.RegionalFolderPath, XmlPath.ManufacturerProxyFile);
                XmlDocument proxyDoc = new XmlDocument();
                // XmlDocument.Load throws on a missing or malformed file, and the exception
                // reaches the catch in GetSubmissionTemplate.
                proxyDoc.Load(proxyFile);

                XmlNodeList proxyNodes = XMLQuery.XSelectNodes(proxyDoc, XmlPath.ManufacturerProxyLeaf);
                List<string> mmmanNames = new List<string>();
                Dictionary<string, string> manufacturers = new Dictionary<string, string>();

                for (int i = 0; i < proxyNodes.Count; i++)
                {
                    string man = XMLQuery.GetAttribute(proxyNodes[i], XmlPath.XMLDatasheetManufacturerAttribute);
                    string amn = man.ToLower().Trim();
                    if (!manufacturers.ContainsKey(amn))
                    {
                        manufacturers.Add(amn, man);
                        mmmanNames.Add(man);
                    }
                }

                proxyNodes = XMLQuery.XSelectNodes(proxyDoc, XmlPath.ManufacturerProxyFolder);
                for (int i = 0; i < proxyNodes.Count; i++)
                {
                    string man = XMLQuery.GetAttribute(proxyNodes[i], XmlPath.XMLDatasheetManufacturerAttribute);
                    string amn = man.ToLower().Trim();
                    if (!manufacturers.ContainsKey(amn))
                    {
                        manufacturers.Add(amn, man);
                        mmmanNames.Add(man);
                    }
                }

                // One clone of the manufacturer proxy folder is appended per name, so the new
                // folders follow the proxy's other siblings; the proxy is removed afterwards. With
                // no names, only the removal happens.
                XmlNode manProxy = XMLQuery.XSelectSingleNode(ichDoc, XmlPath.ManufacturerProxyFolder);
                for (int i = 0; i < mmmanNames.Count; i++)
                {
                    XmlNode newMan = manProxy.CloneNode(true);
                    string man = mmmanNames[i];
                    string manKey = man.ToLower().Trim();
                    XMLQuery.SetAttribute(newMan, XmlPath.XMLDatasheetManufacturerAttribute, man);
                    SetManufacturerLeafPaths(newMan, man, manKey);
                    manProxy.ParentNode.AppendChild(newMan);
                }
                manProxy.ParentNode.RemoveChild(manProxy);
            }
        }

        /// <summary>
        /// In each child leaf href, FolderParentProdReg becomes the lowercased, trimmed
        /// manufacturer key and LeafUtilPathFull is replaced by XmlPath.Empty.
        /// </summary>
        private void SetManufacturerLeafPaths(XmlNode manufacturerFolder, string manufacturer, string manufacturerKey)
        {
            XmlNodeList leaves = XMLQuery.XSelectNodes(manufacturerFolder, XmlPath.ChildLeaf);

            if (leaves != null)
            {
                for (int i = 0; i < leaves.Count; i++)
                {
                    XmlNode node = leaves[i];
                    string href = XMLQuery.GetEctdLeafHref(node);
                    href = href.Replace(XmlPath.FolderParentProdReg, manufacturerKey);
                    href = href.Replace(XmlPath.LeafUtilPathFull, XmlPath.Empty);
                    XMLQuery.SetEctdLeafHref(node, href);
                }
            }
        }

        /// <summary>
        /// Sets the path of XML doc
        /// </summary>
        /// <param name="doc">XMLDoc</param>
        private void SetDocPath(XmlDocument doc)
        {
            // Used for the simple region: strips LeafUtilPathFull and ToBackupPathShort from every
            // leaf href, with no proxy expansion.
            XmlNodeList ichProxys = XMLQuery.XSelectNodes(doc, XmlPath.Leaf);

            for (int i = 0;i < ichProxys.Count; i++)
            {
                XmlNode node = ichProxys[i];
                string href = XMLQuery.GetEctdLeafHref(node);
                href = href.Replace(XmlPath.LeafUtilPathFull, XmlPath.Empty);
                href = href.Replace(XmlPath.ToBackupPathShort, string.Empty);
                XMLQuery.SetEctdLeafHref(node, href);
            }
        }

        /// <summary>
        /// Fills the document from the ICH proxy file in folderPath. Manufacturer names come from
        /// the file's leaves, deduplicated ignoring case and surrounding spaces. Manufacturer proxy
        /// folders are expanded first; then every leaf href is cleaned and its manufacturer and
        /// potency tokens are resolved from the parent's attributes.
        /// </summary>
        private void LoadFolderData(XmlDocument ichDoc, string folderPath)
        {
            string ichProxyFile = PathOptions.Combine(folderPath, XmlPath.ICHProxyFile);

            XmlDocument proxyDoc = new XmlDocument();
            proxyDoc.Load(ichProxyFile);

            Dictionary<string, string> manufacturers = new Dictionary<string, string>();
            List<string> mmmanNames = new List<string>();
            XmlNodeList ichProxys = XMLQuery.XSelectNodes(proxyDoc, XmlPath.ICHProxyLeaf);
            for (int i = 0;i < ichProxys.Count; i++)
            {
                string man = XMLQuery.GetAttribute(ichProxys[i], XmlPath.ManufacturerAttribute);
                string amn = man.ToLower().Trim();
                if (!manufacturers.ContainsKey(amn))
                {
                    manufacturers.Add(amn, man);
                    mmmanNames.Add(man);
                }
            }

            LoadFolderData(ichDoc, mmmanNames);

            string UUID = XmlPath.FolderParentString;
            string MAN = XmlPath.FolderParentPotencyString;

            List<XmlNode> manufacturerProxys = new List<XmlNode>();
            ichProxys = XMLQuery.XSelectNodes(ichDoc, XmlPath.Leaf);
            Dictionary<string, string> ichLeafFolders = new Dictionary<string, string>();
            List<string> ichFolders = new List<string>();


            for (int i = 0;i < ichProxys.Count; i++)
            {
                XmlNode node = ichProxys[i];
                string href = XMLQuery.GetEctdLeafHref(node);

                href = href.Replace(XmlPath.LeafUtilPathFull, XmlPath.Empty);
                href = href.Replace(XmlPath.ToBackupPathShort, string.Empty);
                // A leaf whose parent has a manufacturer attribute gets that value as spelled. A
                // leaf without it is queued to be copied once per manufacturer below.
                if (href.Contains(UUID))
                {
                    string man = XMLQuery.GetAttribute(node.ParentNode, XmlPath.ManufacturerAttribute);
                    if (!TextOption.IsEmpty(man))
                    {
                        href = href.Replace(UUID, man);
                    }
                    else
                    {
                        manufacturerProxys.Add(node);
                    }
                }
                // Potency values are gathered in first-seen order with case-insensitive
                // deduplication. They later expand the leaves whose parent has no potency.
                if (href.Contains(MAN))
                {
                    string pot = XMLQuery.GetAttribute(node.ParentNode, XmlPath.PotencyAttribute);
                    if (!TextOption.IsEmpty(pot))
                    {
                        href = href.Replace(MAN, pot);
                        string potKey = pot.ToLower().Trim();
                        if (!ichLeafFolders.ContainsKey(potKey))
                        {
                            ichLeafFolders.Add(potKey, pot);
                            ichFolders.Add(pot);
                        }
                    }
                }


                // Queued leaves are written back here too, so their clones below start from the
                // cleaned href.
                XMLQuery.SetEctdLeafHref(node, href);
            }

            // Each queued leaf is replaced by one clone per manufacturer name, lowercased and
            // trimmed in the href, inserted before it in name order. For names "Acme" and "Beta",
            // one queued leaf becomes two leaves with "acme" and "beta". An empty name list just
            // removes the leaf.
            if (manufacturerProxys.Count > 0)
            {
                for (int i = 0;i < manufacturerProxys.Count; i++)
                {
                    XmlNode manPro = manufacturerProxys[i];
                    XmlNode parent = manPro.ParentNode;
                    for (int j = 0;j < mmmanNames.Count; j++)
                    {
                        string man = mmmanNames[j];
                        XmlNode newMan = manPro.CloneNode(true);
                        string href = XMLQuery.GetEctdLeafHref(newMan);
                        href = href.Replace(UUID, man.ToLower().Trim());
                        XMLQuery.SetEctdLeafHref(newMan, href);
                        parent.InsertBefore(newMan, manPro);
                    }
                    parent.RemoveChild(manPro);
                }
                manufacturerProxys.Clear();

                // After manufacturer expansion, leaves are rescanned for a remaining potency token
                // under a parent without potency. Each match is replaced by one clone per
                // collected potency value, lowercased and trimmed, and with none collected such
                // leaves are removed. This pass runs only when the manufacturer pass found queued
                // leaves.
                ichProxys = XMLQuery.XSelectNodes(ichDoc, XmlPath.Leaf);
                for (int i = 0;i < ichProxys.Count; i++)
                {
                    XmlNode node = ichProxys[i];
                    string href = XMLQuery.GetEctdLeafHref(node);
                    if (href.Contains(MAN))
                    {
                        string pot = XMLQuery.GetAttribute(node.ParentNode, XmlPath.PotencyAttribute);
                        if (TextOption.IsEmpty(pot))
                        {
                            manufacturerProxys.Add(node);
                        }
                    }
                }

                if (manufacturerProxys.Count > 0)
                {
                    for (int i = 0;i < manufacturerProxys.Count; i++)
                    {
                        XmlNode manPro = manufacturerProxys[i];
                        XmlNode parent = manPro.ParentNode;
                        for (int j = 0;j < ichFolders.Count; j++)
                        {
                            string fd = ichFolders[j];
                            XmlNode newMan = manPro.CloneNode(true);
                            string href = XMLQuery.GetEctdLeafHref(newMan);
                            href = href.Replace(MAN, fd.ToLower().Trim());
                            XMLQuery.SetEctdLeafHref(newMan, href);
                            parent.InsertBefore(newMan, manPro);
                        }
                        parent.RemoveChild(manPro);
                    }
                }
            }
        }

        /// <summary>
        /// Regional counterpart of LoadFolderData(XmlDocument, string), using RegProxyFile and the
        /// regional folder expansion. Queued leaves are expanded with manufacturer names read again
        /// from the document's own proxy leaves, not from the proxy file.
        /// </summary>
        private void LoadRegionalFolderData(XmlDocument ichDoc, string folderPath)
        {
            string ichProxyFile = PathOptions.Combine(folderPath, XmlPath.RegProxyFile);

            XmlDocument proxyDoc = new XmlDocument();
            proxyDoc.Load(ichProxyFile);

            XmlNodeList ichProxys = XMLQuery.XSelectNodes(proxyDoc, XmlPath.ICHProxyLeaf);
            List<string> mmmanNames = new List<string>();
            Dictionary<string, string> manufacturers = new Dictionary<string, string>();
            for (int i = 0;i < ichProxys.Count; i++)
            {
                string man = XMLQuery.GetAttribute(ichProxys[i], XmlPath.ManufacturerAttribute);
                string amn = man.ToLower().Trim();
                if (!manufacturers.ContainsKey(amn))
                {
                    manufacturers.Add(amn, man);
                    mmmanNames.Add(man);
                }
            }

            LoadRegionalFolderData(ichDoc, mmmanNames);

            string UUID = XmlPath.FolderParentString;
            string MAN = XmlPath.FolderParentPotencyString;

            List<XmlNode> manufacturerProxys = new List<XmlNode>();
            ichProxys = XMLQuery.XSelectNodes(ichDoc, XmlPath.Leaf);
            Dictionary<string, string> ichLeafFolders = new Dictionary<string, string>();
            List<string> ichFolders = new List<string>();

            for (int i = 0;i < ichProxys.Count; i++)
            {
                XmlNode node = ichProxys[i];
                string href = XMLQuery.GetEctdLeafHref(node);

                href = href.Replace(XmlPath.LeafUtilPathFull, XmlPath.Empty);
                href = href.Replace(XmlPath.ToBackupPathShort, string.Empty);
                if (href.Contains(UUID))
                {
                    string man = XMLQuery.GetAttribute(node.ParentNode, XmlPath.ManufacturerAttribute);
                    if (!TextOption.IsEmpty(man))
                    {
                        href = href.Replace(UUID, man);
                    }
                    else
                    {
                        manufacturerProxys.Add(node);
                    }
                }
                if (href.Contains(MAN))
                {
                    string pot = XMLQuery.GetAttribute(node.ParentNode, XmlPath.PotencyAttribute);
                    if (!TextOption.IsEmpty(pot))
                    {
                        href = href.Replace(MAN, pot);
                        string potKey = pot.ToLower().Trim();
                        if (!ichLeafFolders.ContainsKey(potKey))
                        {
                            ichLeafFolders.Add(potKey, pot);
                            ichFolders.Add(pot);
                        }
                    }
                }
                XMLQuery.SetEctdLeafHref(node, href);
            }

            if (manufacturerProxys.Count > 0)
            {
                // These names are collected from ichDoc after folder expansion and deduplicated
                // the same way, so they can differ from the proxy file list.
                manufacturers = new Dictionary<string, string>();
                List<string> docManNames = new List<string>();
                ichProxys = XMLQuery.XSelectNodes(ichDoc, XmlPath.ICHProxyLeaf);
                for (int i = 0; i < ichProxys.Count; i++)
                {
                    string man = XMLQuery.GetAttribute(ichProxys[i], XmlPath.ManufacturerAttribute);
                    string amn = man.ToLower().Trim();
                    if (!manufacturers.ContainsKey(amn))
                    {
                        manufacturers.Add(amn, man);
                        docManNames.Add(man);
                    }
                }

                for (int i = 0;i < manufacturerProxys.Count; i++)
                {
                    XmlNode manPro = manufacturerProxys[i];
                    XmlNode parent = manPro.ParentNode;
                    for (int j = 0;j < docManNames.Count; j++)
                    {
                        string man = docManNames[j];
                        XmlNode newMan = manPro.CloneNode(true);
                        string href = XMLQuery.GetEctdLeafHref(newMan);
                        href = href.Replace(UUID, man.ToLower().Trim());
                        XMLQuery.SetEctdLeafHref(newMan, href);
                        parent.InsertBefore(newMan, manPro);
                    }
                    parent.RemoveChild(manPro);
                }
                manufacturerProxys.Clear();

                ichProxys = XMLQuery.XSelectNodes(ichDoc, XmlPath.Leaf);
                for (int i = 0; i < ichProxys.Count; i++)
                {
                    XmlNode node = ichProxys[i];
                    string href = XMLQuery.GetEctdLeafHref(node);
                    if (href.Contains(MAN))
                    {
                        string pot = XMLQuery.GetAttribute(node.ParentNode, XmlPath.PotencyAttribute);
                        if (TextOption.IsEmpty(pot))
                        {
                            manufacturerProxys.Add(node);
                        }
                    }
                }

                if (manufacturerProxys.Count > 0)
                {
                    for (int i = 0; i < manufacturerProxys.Count; i++)
                    {
                        XmlNode manPro = manufacturerProxys[i];
                        XmlNode parent = manPro.ParentNode;
                        for (int j = 0; j < ichFolders.Count; j++)
                        {
                            string fd = ichFolders[j];
                            XmlNode newMan = manPro.CloneNode(true);
                            string href = XMLQuery.GetEctdLeafHref(newMan);
                            href = href.Replace(MAN, fd.ToLower().Trim());
                            XMLQuery.SetEctdLeafHref(newMan, href);
                            parent.InsertBefore(newMan, manPro);
                        }
                        parent.RemoveChild(manPro);
                    }
                }
            }
        }

        /// <summary>
        /// Skips all expansion when the only name equals NoManufacturer. Otherwise each
        /// manufacturer proxy folder is replaced by one clone per name, with ManufacturerAttribute
        /// set and inserted before it, so the clones keep name order.
        /// </summary>
        private void LoadFolderData(XmlDocument ichDoc, List<string> mmmanNames)
        {
            if (mmmanNames.Count == 1 && TextOption.TextEquals(mmmanNames[0], XmlPath.NoManufacturer))
            {
                return;
            }

            XmlNodeList manProxys = XMLQuery.XSelectNodes(ichDoc, XmlPath.MANProxyFolder);
            for (int i = 0;i < manProxys.Count; i++)
            {
                XmlNode proxyFolder = manProxys[i];
                XmlNode parent = proxyFolder.ParentNode;
                for (int j = 0;j < mmmanNames.Count; j++)
                {
                    string man = mmmanNames[j];
                    XmlNode newman = proxyFolder.CloneNode(true);
                    XMLQuery.SetAttribute(newman, XmlPath.ManufacturerAttribute, man);
                    parent.InsertBefore(newman, proxyFolder);
                }
                parent.RemoveChild(proxyFolder);
            }

            // Potency proxy folders are collected once, then the outer loop over names appends a
            // clone of every proxy to its parent, so clones are grouped by manufacturer. Proxies
            // P1, P2 and names A, B give A-P1, A-P2, B-P1, B-P2 at the end of the parent. The
            // originals are removed afterwards.
            manProxys = XMLQuery.XSelectNodes(ichDoc, XmlPath.PotProxyFolder);
            for (int i = 0; i < mmmanNames.Count; i++)
            {
                string man = mmmanNames[i];
                for (int j = 0; j < manProxys.Count; j++)
                {
                    XmlNode proxyFolder = manProxys[j];
                    XmlNode parent = proxyFolder.ParentNode;
                    XmlNode newman = proxyFolder.CloneNode(true);
                    XMLQuery.SetAttribute(newman, XmlPath.ManufacturerAttribute, man);
                    parent.AppendChild(newman);
                }
            }

            for (int i = 0; i < manProxys.Count; i++)
            {
                XmlNode proxyFolder = manProxys[i];
                XmlNode parent = proxyFolder.ParentNode;
                parent.RemoveChild(proxyFolder);
            }
        }

        /// <summary>
        /// Same expansion as LoadFolderData(XmlDocument, List&lt;string&gt;), except that the early
        /// return checks NoRegionalManufacturer.
        /// </summary>
        private void LoadRegionalFolderData(XmlDocument ichDoc, List<string> mmmanNames)
        {
            if (mmmanNames.Count == 1 && TextOption.TextEquals(mmmanNames[0], XmlPath.NoRegionalManufacturer))
            {
                return;
            }

            XmlNodeList manProxys = XMLQuery.XSelectNodes(ichDoc, XmlPath.MANProxyFolder);
            for (int i = 0; i < manProxys.Count; i++)
            {
                XmlNode proxyFolder = manProxys[i];
                XmlNode parent = proxyFolder.ParentNode;
                for (int j = 0; j < mmmanNames.Count; j++)
                {
                    string man = mmmanNames[j];
                    XmlNode newman = proxyFolder.CloneNode(true);
                    XMLQuery.SetAttribute(newman, XmlPath.ManufacturerAttribute, man);
                    parent.InsertBefore(newman, proxyFolder);
                }
                parent.RemoveChild(proxyFolder);
            }

            manProxys = XMLQuery.XSelectNodes(ichDoc, XmlPath.PotProxyFolder);
            for (int i = 0; i < mmmanNames.Count; i++)
            {
                string man = mmmanNames[i];
                for (int j = 0; j < manProxys.Count; j++)
                {
                    XmlNode proxyFolder = manProxys[j];
                    XmlNode parent = proxyFolder.ParentNode;
                    XmlNode newman = proxyFolder.CloneNode(true);
                    XMLQuery.SetAttribute(newman, XmlPath.ManufacturerAttribute, man);
                    parent.AppendChild(newman);
                }
            }

            for (int i = 0; i < manProxys.Count; i++)
            {
                XmlNode proxyFolder = manProxys[i];
                XmlNode parent = proxyFolder.ParentNode;
                parent.RemoveChild(proxyFolder);
            }
        }
    }
}
