/*
 * Loads the index.xml backbone of one eCTD sequence folder and the regional backbone that its
 * module 1 leaf points to, checks both, and keeps the derived paths, versions, module list, region
 * code and admin-data XML as properties. Each constructor calls Init, which resets state and then
 * runs ProcessxmlBackbone. That method catches its own exceptions and records a single error code
 * in BasicErrorInfo, so callers should test AnyBasicErrors before relying on docICH or docRegion.
 * GetSubmissionDate, GetMetadataXML and TrackMetadata later read the loaded documents. The two
 * metadata methods fill dictionaries that the caller owns, so values stay unique across several
 * sequences that share the same dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Prototype.Data;
using Prototype.Business.CV;
using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Lib;

namespace Prototype.Business.Val
{
    #region eCTDBackbone

    /// <summary>
    /// Summary description for eCTDBackbone.
    /// </summary>
    public class eCTDBackbone: IDisposable
    {
        #region Declaration(Members)

        /// <summary>
        /// Full path of index.xml inside the sequence folder, built by Init before any loading
        /// starts.
        /// </summary>
        private string _BackboneFilePath;
        private string _RegionalBackbonePath;
        private string _RegionalBackboneFolder;
        /// <summary>
        /// Folder passed to the constructor. BackboneFilePath, RegionalBackbonePath and the STF
        /// version lookup are all resolved against it.
        /// </summary>
        private string _SequenceFolderPath;
        private string _SequenceFolderName;
        private string _RegionCode;
        private string _ICHVersion;
        private string _RegVersion;
        private string _STFVersion;
        private string _AdminDataXML;
        /// <summary>
        /// Comma-separated, lower-cased first two characters of each top-level child of index.xml.
        /// Init empties it first because ProcessxmlBackbone only appends to it.
        /// </summary>
        private string _ModuleList;
        private XmlDocument _docICH;
        private XmlDocument _docRegion;
        /// <summary>
        /// Operation attribute of the module 1 leaf, stored as read. It is set before the regional
        /// file is checked, so it stays filled even when that check fails.
        /// </summary>
        private string _regLeafOperation;
        private string _regLeafHref;
        /// <summary>
        /// Starts as NO_ERRORS in Init. Any failing step overwrites it, so it holds the last
        /// failure recorded.
        /// </summary>
        private eCTDBasicErrors _BasicErrorInfo;
        /// <summary>
        /// Public field read during the load. When true, index.xml is checked against its DTD and
        /// the regional backbone against its DTD or schema. When false, both checks are skipped.
        /// </summary>
        public bool ForceDTDValidation = true;
        private AuditLogger _log = null;
        private eCTDQuery _eCTDQuery = null;
        /// <summary>
        /// Root of the application tree built from the regional Administration/Part data. It is
        /// assigned only when RegionCode matches "dk" and a Part with value "1" exists.
        /// </summary>
        private XmlNode _regInitNode = null;

        #endregion

        #region Public Constructor

        /// <summary>
        /// Loads the sequence at once with ForceDTDValidation left at its default of true.
        /// </summary>
        public eCTDBackbone(string sequenceFolderPath)
        {
            Init(sequenceFolderPath);
        }

        /// <summary>
        /// The flag must be set before Init, because the whole load, validation included, runs
        /// inside Init.
        /// </summary>
        public eCTDBackbone(string sequenceFolderPath, bool forceDTDValidation)
        {
            ForceDTDValidation = forceDTDValidation;
            Init(sequenceFolderPath);
        }

        #endregion

        #region Public Property(ies)

        public string BackboneFilePath
        {
            get { return this._BackboneFilePath; }
            set { this._BackboneFilePath = value; }
        }

        public string RegionalBackbonePath
        {
            get { return this._RegionalBackbonePath; }
            set { this._RegionalBackbonePath = value; }
        }

        public string RegionalBackboneFolder
        {
            get { return this._RegionalBackboneFolder; }
            set { this._RegionalBackboneFolder = value; }
        }

        public string SequenceFolderPath
        {
            get { return this._SequenceFolderPath; }
            set { this._SequenceFolderPath = value; }
        }

        public string SequenceFolderName
        {
            get { return this._SequenceFolderName; }
            set { this._SequenceFolderName = value; }
        }

        public string RegionCode
        {
            get { return this._RegionCode; }
            set { this._RegionCode = value; }
        }

        public string ICHVersion
        {
            get { return this._ICHVersion; }
            set { this._ICHVersion = value; }
        }

        public string RegVersion
        {
            get { return this._RegVersion; }
            set { this._RegVersion = value; }
        }

        public string STFVersion
        {
            get { return this._STFVersion; }
            set { this._STFVersion = value; }
        }

        public string AdminDataXML
        {
            get { return this._AdminDataXML; }
            set { this._AdminDataXML = value; }
        }

        public string ModuleList
        {
            get { return this._ModuleList; }
            set { this._ModuleList = value; }
        }

        public XmlDocument docICH
        {
            get { return this._docICH; }
            set { this._docICH = value; }
        }

        public XmlDocument docRegion
        {
            get { return this._docRegion; }
            set { this._docRegion = value; }
        }

        public string regLeafOperation
        {
            get { return this._regLeafOperation; }
            set { this._regLeafOperation = value; }
        }

        public string regLeafHref
        {
            get { return this._regLeafHref; }
            set { this._regLeafHref = value; }
        }

        /// <summary>
        /// True whenever BasicErrorInfo holds any code other than NO_ERRORS, including the regional
        /// validation failure, which does not stop the load.
        /// </summary>
        public bool AnyBasicErrors
        {
            get
            {
                return !(this.BasicErrorInfo == eCTDBasicErrors.NO_ERRORS);
            }
        }

        public eCTDBasicErrors BasicErrorInfo
        {
            get { return this._BasicErrorInfo; }
            set { this._BasicErrorInfo = value; }
        }

        #endregion

        #region Public Function(s)

        /// <summary>
        /// Returns RegionalBackbonePath converted by PathOptions.GetPathKey. The path is only set
        /// once index.xml has loaded and its module 1 leaf href has been found.
        /// </summary>
        public string GetRegionalFilePath()
        {
            string regionalFilePath = this.RegionalBackbonePath;

            regionalFilePath = PathOptions.GetPathKey(regionalFilePath);

            return regionalFilePath;
        }

        #endregion

        #region Private Function(s)

        /// <summary>
        /// Public, so it can be called again to reload the same or another folder. BasicErrorInfo,
        /// the version strings, AdminDataXML and ModuleList are reset first so that a reload starts
        /// clean.
        /// </summary>
        public void Init(string sequenceFolderPath)
        {
            _log = new AuditLogger("Prototype.Business.Val.eCTDBackbone");
            _eCTDQuery = new eCTDQuery();

            this.BasicErrorInfo = eCTDBasicErrors.NO_ERRORS;

            this.SequenceFolderPath = sequenceFolderPath;

            // The backbone file name is fixed as "index.xml" under the given folder.
            this.BackboneFilePath = PathOptions.Combine(sequenceFolderPath, "index.xml");
            this.SequenceFolderName = PathOptions.GetLowestPathEntry(sequenceFolderPath);

            this.ICHVersion = string.Empty;
            this.RegVersion = string.Empty;
            this.STFVersion = string.Empty;
            this.AdminDataXML = string.Empty;
            this.ModuleList = string.Empty;

            // Everything else (both documents, region code, versions, module list and admin data)
            // comes from this call.
            ProcessxmlBackbone(true, true);
        }

        /// <summary>
        /// Steps in order: confirm that index.xml exists, load it, optionally DTD-check it, read
        /// its version, build ModuleList, find the module 1 leaf, resolve and confirm the regional
        /// file, derive RegionCode, load the regional XML (with a fallback for "eu"), read
        /// RegVersion, optionally validate, build AdminDataXML and read the STF version. Most
        /// failures set their own error code and return at once, leaving the later properties at
        /// their reset values. Unexpected exceptions are logged and recorded as
        /// RUNTIME_ERROR_PROCESS_BACKBONE.
        /// </summary>
        private void ProcessxmlBackbone(bool bForceParseRegionalEnv, bool bLeafOCnode)
        {
            try
            {
                if (FileSystemOptions.VerifyFileExists(this.BackboneFilePath))
                {
                    try
                    {
                        docICH = new XmlDocument();
                        // With no resolver, Load does not fetch external resources such as a
                        // referenced DTD. Validation is done separately on the file path by
                        // XMLValidator.
                        docICH.XmlResolver = null;
                        docICH.Load(this.BackboneFilePath);
                    }
                    catch (Exception)
                    {
                        this.BasicErrorInfo = eCTDBasicErrors.ICH_BACKBONE_INVALIDXML;
                        return;
                    }
                    //##DTD VALIDATION
                    XMLValidator xmlval = new XMLValidator();
                    if (ForceDTDValidation)
                    {
                        // The validator reads the file again from disk by path. It does not check
                        // the docICH instance that was just loaded.
                        bool bIsCTDDTDValid = xmlval.ValidateXMLConfirmsToDTD(this.BackboneFilePath);//##DTD Validation of index.xml
                        if (!bIsCTDDTDValid)
                        {   
                            this.BasicErrorInfo = eCTDBasicErrors.ICH_BACKBONE_DTDFAILURES;
                            return;
                        }
                    }
                    //##DTD VALIDATION

                    this.ICHVersion = XMLQuery.GetAttribute(docICH.DocumentElement, "ich-ectd-version");
                   
                    // For example, children named "m1-administrative-information" and
                    // "m2-common-technical-document-summaries" give ModuleList "m1,m2". A child
                    // name with a length of 1 makes Substring throw, which ends in
                    // RUNTIME_ERROR_PROCESS_BACKBONE.
                    for (int i = 0; i < docICH.DocumentElement.ChildNodes.Count; i++)
                    {
                        XmlNode iNode = docICH.DocumentElement.ChildNodes[i];
                        string sModuleName = iNode.Name;
                        if (sModuleName.Length > 0)
                        {
                            sModuleName = sModuleName.Substring(0, 2);
                            sModuleName = sModuleName.ToLower();
                            if (this.ModuleList.Length > 0)
                            {
                                this.ModuleList = this.ModuleList + "," + sModuleName;
                            }
                            else
                            {
                                this.ModuleList = sModuleName;
                            }
                        }
                    }

                    // Only the first "leaf" under m1-administrative-information is used. Its
                    // xlink:href is taken as the location of the regional backbone.
                    XmlNode moduleNode = XMLQuery.GetSingleChild(docICH.DocumentElement, "m1-administrative-information");
                    XmlNode leaf_m1 = XMLQuery.GetSingleChild(moduleNode, "leaf");
                    string hrefM1 = XMLQuery.GetAttribute(leaf_m1, "xlink:href");
                    // A missing leaf and an empty href are reported the same way, as
                    // ICH_BACKBONE_NO_M1_LEAF.
                    if (leaf_m1 == null || TextOption.IsEmpty(hrefM1))
                    {                        
                        this.BasicErrorInfo = eCTDBasicErrors.ICH_BACKBONE_NO_M1_LEAF;
                        return;
                    }

                    this.regLeafOperation = XMLQuery.GetAttribute(leaf_m1, "operation");
                    this.regLeafHref = hrefM1;

                    // The href is relative to the sequence folder. RegionalBackboneFolder is
                    // derived from the combined path before the file's existence is checked, so
                    // both are set even when the check fails.
                    this.RegionalBackbonePath = PathOptions.Combine(this.SequenceFolderPath, hrefM1);
                    this.RegionalBackboneFolder = PathOptions.GetFolderPath(RegionalBackbonePath);

                    if (!FileSystemOptions.VerifyFileExists(RegionalBackbonePath))
                    {
                        this.BasicErrorInfo = eCTDBasicErrors.REG_BACKBONE_NOT_EXISTS;
                        return;
                    }

                    // RegionCode is derived from the href text, not from the regional XML content.
                    string regionCode = PathOptions.GetLowestFolderEntryFromFilePath(hrefM1);

                    // The result is upper-cased and trimmed, and every hyphen is then removed, so
                    // a folder entry of " a-b " becomes "AB".
                    this.RegionCode = regionCode.ToUpper().Trim();
                    this.RegionCode = this.RegionCode.Replace("-", "");
                    
                    // Set only when the load below fails for region "eu" and the exception
                    // message, lower-cased, contains "could not find file". It routes the load
                    // into the second, string-based attempt instead of reporting invalid XML.
                    bool isDito = false;
	                try
	                {
		                docRegion = new XmlDocument();
                        docRegion.XmlResolver = null;
        		        docRegion.Load(RegionalBackbonePath);
	                }
	                catch(Exception ex)
	                {
                        // The file itself was confirmed above, so this message comes from Load
                        // while it reads the document. Every other failure, and every region other
                        // than "eu", is reported as REG_BACKBONE_INVALIDXML.
                        if (TextOption.TextEquals(RegionCode, "eu"))
                        {
                            if (ex.Message.ToLower().Contains("could not find file"))
                            {
                                isDito = true;
                            }
                        }

                        if (!isDito)
                        {
                            this.BasicErrorInfo = eCTDBasicErrors.REG_BACKBONE_INVALIDXML;
                            return;
                        }
		                
	                }

                    // The second attempt reads the raw text and inserts a default namespace
                    // through AppendNameSpaceToDTXml. It then parses from the string, so no file
                    // lookup takes place during parsing.
                    if (isDito)
                    {
                        try
                        {
                            docRegion = new XmlDocument();
                            docRegion.XmlResolver = null;
                            string xmlContent = FileSystemOptions.GetFileContents(RegionalBackbonePath);
                            xmlContent = AppendNameSpaceToDTXml(xmlContent);
                            docRegion.LoadXml(xmlContent);
                        }
                        catch (Exception)
                        {
                            this.BasicErrorInfo = eCTDBasicErrors.REG_BACKBONE_INVALIDXML;
                            return;
                        }
                    }

                    //##SET REG_VERSION
                    this.RegVersion = XMLQuery.GetAttribute(docRegion.DocumentElement, "ich-ectd-version");
                    // Falls back to the "version" attribute when "ich-ectd-version" is absent or
                    // empty on the regional root.
                    if (TextOption.IsEmpty(this.RegVersion))
                    {
                        this.RegVersion = XMLQuery.GetAttribute(docRegion.DocumentElement, "version");
                    }
                    //##SET REG_VERSION

                    //##DTD REG VALIDATION
                    bool isSchemaUsed = XMLQuery.IsSchemaUsed(docRegion);

                    // A failure here only sets REG_BACKBONE_DTDFAILURES. Unlike the index.xml
                    // check, processing continues, so AdminDataXML and STFVersion are still
                    // filled.
                    if (ForceDTDValidation)
                    {
                        ValidateReginalBackbone(isSchemaUsed);
                    }
                    //##DTD REG VALIDATION

                    CreateOperationAttributeOnLifeCycleNode(moduleNode);

                    // Last step, so an early return anywhere above leaves STFVersion empty.
                    this.STFVersion = _eCTDQuery.GetSTFVersionFromFolder(this.SequenceFolderPath);
                }
                else
                {
                    // index.xml itself was not found, so none of the documents or derived values
                    // are set.
                    this.BasicErrorInfo = eCTDBasicErrors.ICH_BACKBONE_NOT_EXISTS;
                }
            }
            catch (Exception err)
            {
                // The full exception text goes to the audit log. Values set before the exception,
                // such as ModuleList or RegionCode, stay as they were.
                _log.Error("Prototype.Business.Val.eCTDBackbone", string.Empty, err.ToString());
                this.BasicErrorInfo = eCTDBasicErrors.RUNTIME_ERROR_PROCESS_BACKBONE;
            }
        }

        /// <summary>
        /// Returns the content unchanged unless the quoted text "ectdcore" (quotes included) occurs
        /// after position 0. Only the first occurrence is used.
        /// </summary>
        private string AppendNameSpaceToDTXml(string xmlContent)
        {
            int start = xmlContent.IndexOf("\"ectdcore\"");
            if (start > 0)
            {
                string nameSpace = "xmlns=\"urn:oid:1.3.6.1.4.1.19376.1.3.3\" ";
                // The default namespace declaration is inserted in front of the attribute that
                // holds the marker. For example, content "<x a=\"ectdcore\"/>" becomes "<x "
                // followed by the namespace text and "a=\"ectdcore\"/>".
                int attrStart = xmlContent.LastIndexOfAny(new char[] { ' ', '\t', '\r', '\n' }, start) + 1;
                // With the content <x a="ectdcore"/>, the marker starts at index 5. Searching back
                // from there finds the space at index 2, so attrStart is 3 and the declaration
                // goes directly before a=. If no whitespace precedes the marker, LastIndexOfAny
                // returns -1 and the text is inserted at index 0.
                xmlContent = xmlContent.Substring(0, attrStart) + nameSpace + xmlContent.Substring(attrStart);
            }
            return xmlContent;
        }

        /// <summary>
        /// Picks schema or DTD validation from isSchemaUsed and validates the regional file by
        /// path. Either kind of failure sets the same REG_BACKBONE_DTDFAILURES code. Returns true
        /// when validation failed.
        /// </summary>
        private bool ValidateReginalBackbone(bool isSchemaUsed)
        {
            bool isValidationError = false;
            if (isSchemaUsed)
            {
                XMLValidator xmlval = new XMLValidator();
                bool bIsRegDTDValid = xmlval.ValidateXMLConfirmsToSchema(RegionalBackbonePath);
                if (!bIsRegDTDValid)
                {
                    this.BasicErrorInfo = eCTDBasicErrors.REG_BACKBONE_DTDFAILURES;
                    isValidationError = true;
                }
            }
            else
            {
                XMLValidator xmlval = new XMLValidator();
                bool bIsRegDTDValid = xmlval.ValidateXMLConfirmsToDTD(RegionalBackbonePath);
                if (!bIsRegDTDValid)
                {
                    this.BasicErrorInfo = eCTDBasicErrors.REG_BACKBONE_DTDFAILURES;
                    isValidationError = true;
                }
            }
            return isValidationError;
        }

        /// <summary>
        /// For RegionCode "dk", the application tree is built first. For every region, docRegion is
        /// then transformed with the region code into the root of a fresh document from
        /// XMLQuery.GetInitXmlDoc, and that document's XML becomes AdminDataXML.
        /// </summary>
        private void CreateOperationAttributeOnLifeCycleNode(XmlNode regLeafNode)
        {
            if (TextOption.TextEquals(RegionCode, "dk"))
            {
                CreateOperationAttributeLifeCycleTree();
            }

            XmlDocument regionAdminDataDoc = XMLQuery.GetInitXmlDoc();
            XmlTransformer transformer = new XmlTransformer(null);
            transformer.Transform(docRegion, RegionCode, regionAdminDataDoc.DocumentElement);

            AdminDataXML = regionAdminDataDoc.OuterXml;
        }

        /// <summary>
        /// Finds the Administration child of the regional root, then its Part child whose value
        /// attribute is "1". When either is missing, nothing is built and _regInitNode is left
        /// unchanged.
        /// </summary>
        private void CreateOperationAttributeLifeCycleTree()
        {
            XmlNode administration = XMLQuery.GetSingleChild(docRegion.DocumentElement, "Administration");
            XmlNode appInfoNode = XMLQuery.GetSingleChildWithAttribute(administration, "Part", "value", "1");
            if (appInfoNode != null)
            {
                CreateOperationAttributeLifeCycleTreeApplicationInformationPart(appInfoNode, null);
            }
        }

        /// <summary>
        /// Walks the regional Part hierarchy depth first. Only nodes named "Part" produce an
        /// application element. Other nodes, such as the Type child, return without effect, and
        /// comment and text children are skipped before the recursion. For example, Part value 1
        /// holding Part value 1.1 with Type " new " gives an application with value 1 that contains
        /// an application with value 1.1 and operation "new".
        /// </summary>
        private void CreateOperationAttributeLifeCycleTreeApplicationInformationPart(XmlNode appInfoNode, XmlNode parentAppInfoNode)
        {
            bool isPart = TextOption.TextEquals(appInfoNode.Name, "Part");
            bool isElement = TextOption.TextEquals(appInfoNode.Name, "Element");

            if (isPart)
            {
                XmlNode currAppInfoNode = CreateAppInfoOperationNode(appInfoNode, parentAppInfoNode);

                if (parentAppInfoNode == null)
                {
                    // The first call passes a null parent, so the element created for the top Part
                    // becomes the root of the tree.
                    _regInitNode = currAppInfoNode;
                }

                for (int i = 0; i < appInfoNode.ChildNodes.Count; i++)
                {
                    XmlNode appInfoSubNode = appInfoNode.ChildNodes[i];

                    if (XMLQuery.IsCommentOrTextNode(appInfoSubNode))
                    {
                        continue;
                    }
                    else
                    {
                        CreateOperationAttributeLifeCycleTreeApplicationInformationPart(appInfoSubNode, currAppInfoNode);
                    }
                }
            }
        }

        /// <summary>
        /// The element is created by docICH, so it may only be appended to nodes that docICH owns.
        /// Every parent passed here was itself created by this method. The operation is the trimmed
        /// text of the Type child, or empty when there is no Type child.
        /// </summary>
        private XmlNode CreateAppInfoOperationNode(XmlNode appInfoNode, XmlNode parentAppInfoNode)
        {
            XmlElement xEle = docICH.CreateElement("application");

            string valueAttr = XMLQuery.GetAttribute(appInfoNode, "value");
            xEle.SetAttribute("value", valueAttr);

            string operationVal = string.Empty;
            XmlNode typeNode = XMLQuery.GetSingleChild(appInfoNode, "Type");
            if (typeNode != null)
            {
                operationVal = typeNode.InnerText.Trim();
            }
            xEle.SetAttribute("operation", operationVal);

            if (parentAppInfoNode != null)
            {
                parentAppInfoNode.AppendChild(xEle);
            }

            return xEle;
        }

        #endregion

        #region Public Function(s) - Admin Data Extraction in Backbone

        ////SUBMISSION DETAILS related
        public DateTime? GetSubmissionDate(out string applicantName, out string applicationNumber)
        {
            // Only RegionCode "fda" is handled. For any other region, the result is null and both
            // out values are empty strings.
            DateTime? submissionDate = null;
            applicantName = string.Empty;
            applicationNumber = string.Empty;

            if (TextOption.TextEquals(RegionCode, "fda"))
            {
                //##SUBMISSION DETAILS EXTRACTION
                XmlNode admin = docRegion.DocumentElement;//m1-RegionName-administrative-information

                // The admin variable is reused, so each lookup starts from the previous result.
                // The submission date is therefore read from m01_appinfo, then
                // m01_applicantInformation, then m01_submissionInformation, then submissionDate.
                admin = XMLQuery.GetSingleChild(admin, "m01_appinfo");
                XmlNode applSubmissions = XMLQuery.GetSingleChild(admin, "ApplicationSubmissions");

                XmlNode elementNode = XMLQuery.GetSingleChild(applSubmissions, "appNumber");
                if (elementNode != null)
                {
                    applicationNumber = elementNode.InnerText.Trim();
                }

                admin = XMLQuery.GetSingleChild(admin, "m01_applicantInformation");
                XmlNode applicantNameNode = XMLQuery.GetSingleChild(admin, "applicantName");
                if (applicantNameNode != null)
                {
                    applicantName = applicantNameNode.InnerText.Trim();
                }

                admin = XMLQuery.GetSingleChild(admin, "m01_submissionInformation");
                admin = XMLQuery.GetSingleChild(admin, "submissionDate");
                if (admin != null)
                {
                    try
                    {
                        string subDate = admin.InnerText.Trim();
                        // The text must be exactly eight digits: four for the year, then two for
                        // the month, then two for the day. Any other length leaves the result
                        // null.
                        if (subDate.Length == 8)
                        {
                            int yyyy = int.Parse(subDate.Substring(0, 4));
                            int mm = int.Parse(subDate.Substring(4, 2));
                            int dd = int.Parse(subDate.Substring(6, 2));
                            // A non-numeric part, or a month or day out of range such as month
                            // "13", throws here. The empty catch then leaves the result null.
                            submissionDate = new DateTime(yyyy, mm, dd);
                        }
                    }
                    catch
                    { }
                }
            }

            return submissionDate;
        }
        ////SUBMISSION DETAILS related

        #endregion

        #region Public Function(s) - Metadata Extraction

        public string GetMetadataXML
            (XmlDocument doc,
            Dictionary<string, XmlElement> htTempProd,
            Dictionary<string, XmlElement> htTempSub,
            Dictionary<string, XmlElement> htTempInd,
            Dictionary<string, XmlElement> htTempExcp)
        {
            // Appends instance, sub, prod and excp elements to the root of doc and returns doc's
            // XML. The four dictionaries map keys to the elements already created, so passing the
            // same dictionaries on repeated calls prevents duplicates and lets later calls extend
            // earlier elements. When docICH is null, doc is returned unchanged.
            try
            {
                if (docICH == null)
                {
                    return doc.OuterXml;
                }

                // All nodes here come from index.xml (docICH), not from the regional document.
                XmlNode app = XMLQuery.GetSingleChild(docICH.DocumentElement, "m1-AdministrativeInformation");
                XmlNode appForms = XMLQuery.GetSingleChild(docICH.DocumentElement, "m1-applicationForms");
                XmlNode attachments = XMLQuery.GetSingleChild(docICH.DocumentElement, "m1-Attachments");

                XmlNode appSubmissions = XMLQuery.GetSingleChild(app, "ApplicationSubmissions");
                XmlNode applicationForms = XMLQuery.GetSingleChild(appForms, "applicationFormsForm");
                XmlNode applicantInformation = XMLQuery.GetSingleChild(app, "ApplicantInformation");
                XmlNode topReviewInformation = XMLQuery.GetSingleChild(attachments, "TopReviewInformation");

                List<XmlNode> lstApplicantInterpreters = XMLQuery.GetMultipleChildren(appSubmissions, "applicantInterpreter");
                List<XmlNode> lstCompetitorInterpreters = XMLQuery.GetMultipleChildren(applicationForms, "competitorInterpreter");

                List<XmlNode> lstApplicantSubmissionUnits = XMLQuery.GetMultipleChildren(appSubmissions, "applicantSubmissionUnit");
                List<XmlNode> lstCompetitorApplicationUnits = XMLQuery.GetMultipleChildren(applicationForms, "competitorApplicationUnit");

                List<XmlNode> lstApplicantProducts = XMLQuery.GetMultipleChildren(applicantInformation, "applicantProdNode");
                List<XmlNode> lstCompetitorProducts = XMLQuery.GetMultipleChildren(topReviewInformation, "competitorProdNode");

                int i = 0;
                //##INSTANCES
                for (i = 0; i < lstApplicantProducts.Count; i++)
                {
                    XmlNode node = lstApplicantProducts[i];
                    string IndicationID = XMLQuery.GetAttribute(node, "IndicationID");
                    // Instances are keyed by IndicationID alone. Applicant products are processed
                    // before competitor products, so when an ID occurs in both, the element is
                    // created from the applicant side.
                    if (!htTempInd.ContainsKey(IndicationID))
                    {
                        XmlElement temp = doc.CreateElement("instance");
                        doc.DocumentElement.AppendChild(temp);
                        temp.SetAttribute("IndicationID", IndicationID);
                        htTempInd.Add(IndicationID, temp);
                    }
                }

                for (i = 0; i < lstCompetitorProducts.Count; i++)
                {
                    XmlNode node = lstCompetitorProducts[i];
                    string IndicationID = XMLQuery.GetAttribute(node, "IndicationID");
                    if (!htTempInd.ContainsKey(IndicationID))
                    {
                        XmlElement temp = doc.CreateElement("instance");
                        doc.DocumentElement.AppendChild(temp);
                        temp.SetAttribute("IndicationID", IndicationID);
                        htTempInd.Add(IndicationID, temp);
                    }
                }//##INSTANCES

                ////##SUBS
                for (i = 0; i < lstApplicantSubmissionUnits.Count; i++)
                {
                    XmlNode node = lstApplicantSubmissionUnits[i];
                    string AppID = XMLQuery.GetAttribute(node, "AppID");
                    string AppType = XMLQuery.GetAttribute(node, "AppType");

                    // Subs are keyed by AppID and AppType joined with "$", so AppID "12" with
                    // AppType "X" gives "12$X". Two units differ only when at least one of the two
                    // values differs.
                    string temporaryID = AppID + "$" + AppType;

                    if (!htTempSub.ContainsKey(temporaryID))
                    {
                        XmlElement temp = doc.CreateElement("sub");
                        doc.DocumentElement.AppendChild(temp);
                        temp.SetAttribute("AppID", AppID);
                        temp.SetAttribute("AppType", AppType);
                        htTempSub.Add(temporaryID, temp);
                    }
                }

                for (i = 0; i < lstCompetitorApplicationUnits.Count; i++)
                {
                    XmlNode node = lstCompetitorApplicationUnits[i];
                    string AppID = XMLQuery.GetAttribute(node, "AppID");
                    string AppType = XMLQuery.GetAttribute(node, "AppType");

                    string temporaryID = AppID + "$" + AppType;

                    if (!htTempSub.ContainsKey(temporaryID))
                    {
                        XmlElement temp = doc.CreateElement("sub");
                        doc.DocumentElement.AppendChild(temp);
                        temp.SetAttribute("AppID", AppID);
                        temp.SetAttribute("AppType", AppType);
                        htTempSub.Add(temporaryID, temp);
                    }
                }//##SUBS

                ////##PRODS
                for (i = 0; i < lstCompetitorInterpreters.Count; i++)
                {
                    XmlNode node = lstCompetitorInterpreters[i];
                    string PID = XMLQuery.GetAttribute(node, "PID");
                    string NwProdType = XMLQuery.GetAttribute(node, "NwProdType");
                    string AppType = XMLQuery.GetAttribute(node, "AppType");
                    // Prods are keyed as PID$NwProdType$AppType. A prod first created here starts
                    // with empty SubmissionID and IndicationID attributes, which the exception
                    // loop below extends.
                    string temporaryID = PID + "$" + NwProdType + "$" + AppType;

                    if (!htTempProd.ContainsKey(temporaryID))
                    {
                        XmlElement temp = doc.CreateElement("prod");
                        doc.DocumentElement.AppendChild(temp);
                        temp.SetAttribute("PID", PID);
                        temp.SetAttribute("NwProdType", NwProdType);
                        temp.SetAttribute("AppType", AppType);
                        temp.SetAttribute("SubmissionID", string.Empty);
                        temp.SetAttribute("IndicationID", string.Empty);
                        htTempProd.Add(temporaryID, temp);
                    }

                    // The element is looked up even when it already existed, so exceptions can be
                    // added to a prod created by an earlier call.
                    XmlElement prodElement = htTempProd[temporaryID];
                    List<XmlNode> lstExceptionIDs = XMLQuery.GetMultipleChildren(node, "ExceptionID");
                    foreach (XmlNode eid in lstExceptionIDs)
                    {
                        string seqNo = XMLQuery.GetAttribute(eid, "SeqNo");
                        // The key is the lower-cased and trimmed SeqNo, while the excp element
                        // keeps the raw SeqNo. Once a SeqNo is known, under any prod, it adds
                        // nothing further.
                        string excpKey = seqNo.ToLower().Trim();
                        if (!htTempExcp.ContainsKey(excpKey))
                        {
                            XmlElement temp = doc.CreateElement("excp");
                            doc.DocumentElement.AppendChild(temp);
                            temp.SetAttribute("SeqNo", seqNo);

                            // Each new exception gets a fresh key from TextOption.Get34BitGUID,
                            // lower-cased, stored as PKey.
                            string sequenceID = TextOption.Get34BitGUID().ToLower();
                            temp.SetAttribute("PKey", sequenceID);

                            string tmpString = XMLQuery.GetAttribute(prodElement, "SubmissionID");
                            // SeqNo values are joined in order with commas. For example, SeqNo
                            // values "0001" and then "0002" give "0001,0002". The IndicationID
                            // attribute below collects the matching PKey values in the same order,
                            // so position n in both lists refers to the same exception.
                            if (tmpString.Length == 0)
                            {
                                tmpString = seqNo;
                            }
                            else
                            {
                                tmpString = tmpString + "," + seqNo;
                            }
                            prodElement.SetAttribute("SubmissionID", tmpString);

                            string tmpKeyString = XMLQuery.GetAttribute(prodElement, "IndicationID");
                            if (tmpKeyString.Length == 0)
                            {
                                tmpKeyString = sequenceID;
                            }
                            else
                            {
                                tmpKeyString = tmpKeyString + "," + sequenceID;
                            }
                            prodElement.SetAttribute("IndicationID", tmpKeyString);

                            htTempExcp.Add(excpKey, temp);
                        }
                    }
                }

                for (i = 0; i < lstApplicantInterpreters.Count; i++)
                {
                    XmlNode node = lstApplicantInterpreters[i];
                    string PID = XMLQuery.GetAttribute(node, "PID");
                    string NwProdType = XMLQuery.GetAttribute(node, "NwProdType");
                    string AppType = XMLQuery.GetAttribute(node, "AppType");

                    string temporaryID = PID + "$" + NwProdType + "$" + AppType;

                    // Applicant interpreters come after competitor interpreters. A prod created
                    // here therefore has no SubmissionID or IndicationID attributes, while one
                    // already created by a competitor entry keeps its own.
                    if (!htTempProd.ContainsKey(temporaryID))
                    {
                        XmlElement temp = doc.CreateElement("prod");
                        doc.DocumentElement.AppendChild(temp);
                        temp.SetAttribute("PID", PID);
                        temp.SetAttribute("NwProdType", NwProdType);
                        temp.SetAttribute("AppType", AppType);
                        htTempProd.Add(temporaryID, temp);
                    }
                }//##PRODS
            }
            catch (Exception)
            {
            }
            // Reached after both success and any exception, which the empty catch above swallows.
            // The XML may therefore reflect only the elements appended before the failure.
            return doc.OuterXml;
        }

        public void TrackMetadata
            (
                Dictionary<string, string> htTemp,
                Dictionary<string, List<string>> htLookup
            )
        {
            // Collects unique values into the lists held in htLookup, using htTemp to remember
            // what was already added. htLookup must contain the keys "prod", "sub", "ind",
            // "instance", "excp" and "applicationResults". A missing key throws, and the empty
            // catch returns silently with nothing collected.
            try
            {
                if (docICH == null)
                {
                    return;
                }

                List<string> lstProds = htLookup["prod"];
                List<string> lstSubs = htLookup["sub"];
                List<string> lstInds = htLookup["ind"];
                List<string> lstInstances = htLookup["instance"];
                List<string> lstExcps = htLookup["excp"];
                List<string> lstAppicationResults = htLookup["applicationResults"];

                XmlNode app = XMLQuery.GetSingleChild(docICH.DocumentElement, "m1-AdministrativeInformation");
                XmlNode appForms = XMLQuery.GetSingleChild(docICH.DocumentElement, "m1-applicationForms");
                XmlNode attachments = XMLQuery.GetSingleChild(docICH.DocumentElement, "m1-Attachments");

                XmlNode appSubmissions = XMLQuery.GetSingleChild(app, "ApplicationSubmissions");
                XmlNode applicationForms = XMLQuery.GetSingleChild(appForms, "applicationFormsForm");
                XmlNode applicantInformation = XMLQuery.GetSingleChild(app, "ApplicantInformation");
                XmlNode topReviewInformation = XMLQuery.GetSingleChild(attachments, "TopReviewInformation");

                List<XmlNode> lstApplicantInterpreters = XMLQuery.GetMultipleChildren(appSubmissions, "applicantInterpreter");
                List<XmlNode> lstCompetitorInterpreters = XMLQuery.GetMultipleChildren(applicationForms, "competitorInterpreter");

                List<XmlNode> lstApplicantSubmissionUnits = XMLQuery.GetMultipleChildren(appSubmissions, "applicantSubmissionUnit");
                List<XmlNode> lstCompetitorApplicationUnits = XMLQuery.GetMultipleChildren(applicationForms, "competitorApplicationUnit");

                List<XmlNode> lstApplicantProducts = XMLQuery.GetMultipleChildren(applicantInformation, "applicantProdNode");
                List<XmlNode> lstCompetitorProducts = XMLQuery.GetMultipleChildren(topReviewInformation, "competitorProdNode");

                /* INSTANCES */
                for (int i = 0; i < lstApplicantProducts.Count; i++)
                {
                    XmlNode node = lstApplicantProducts[i];
                    string IndicationID = XMLQuery.GetAttribute(node, "IndicationID");

                    // IndicationID values go to the "instance" list, from applicant products first
                    // and then from competitor products.
                    AddData(htTemp, lstInstances, "instance", IndicationID);
                }

                for (int i = 0; i < lstCompetitorProducts.Count; i++)
                {
                    XmlNode node = lstCompetitorProducts[i];
                    string IndicationID = XMLQuery.GetAttribute(node, "IndicationID");

                    AddData(htTemp, lstInstances, "instance", IndicationID);
                }
                /* INSTANCES */

                /* SUBS */
                for (int i = 0; i < lstApplicantSubmissionUnits.Count; i++)
                {
                    XmlNode node = lstApplicantSubmissionUnits[i];
                    string AppID = XMLQuery.GetAttribute(node, "AppID");
                    string AppType = XMLQuery.GetAttribute(node, "AppType");

                    // AppID values go to "sub" and AppType values to "ind". The same "ind" list
                    // also receives AppType values from both interpreter loops.
                    AddData(htTemp, lstSubs, "sub", AppID);
                    AddData(htTemp, lstInds, "ind", AppType);
                }

                for (int i = 0; i < lstCompetitorApplicationUnits.Count; i++)
                {
                    XmlNode node = lstCompetitorApplicationUnits[i];
                    string AppID = XMLQuery.GetAttribute(node, "AppID");
                    string AppType = XMLQuery.GetAttribute(node, "AppType");

                    AddData(htTemp, lstSubs, "sub", AppID);
                    AddData(htTemp, lstInds, "ind", AppType);
                }
                /* SUBS */

                /* PROD */
                for (int i = 0; i < lstApplicantInterpreters.Count; i++)
                {
                    XmlNode node = lstApplicantInterpreters[i];
                    string PID = XMLQuery.GetAttribute(node, "PID");
                    string NwProdType = XMLQuery.GetAttribute(node, "NwProdType");
                    string AppType = XMLQuery.GetAttribute(node, "AppType");

                    AddData(htTemp, lstProds, "prod", PID);
                    // NwProdType values are collected under "applicationResults".
                    AddData(htTemp, lstAppicationResults, "applicationResults", NwProdType);
                    AddData(htTemp, lstInds, "ind", AppType);
                }

                for (int i = 0; i < lstCompetitorInterpreters.Count; i++)
                {
                    XmlNode node = lstCompetitorInterpreters[i];
                    string PID = XMLQuery.GetAttribute(node, "PID");
                    string NwProdType = XMLQuery.GetAttribute(node, "NwProdType");
                    string AppType = XMLQuery.GetAttribute(node, "AppType");

                    AddData(htTemp, lstProds, "prod", PID);
                    AddData(htTemp, lstAppicationResults, "applicationResults", NwProdType);
                    AddData(htTemp, lstInds, "ind", AppType);

                    // Exception SeqNo values are collected only from competitor interpreters, and
                    // they are added without the lower-casing that GetMetadataXML applies.
                    List<XmlNode> lstExceptionIDs = XMLQuery.GetMultipleChildren(node, "ExceptionID");
                    foreach (XmlNode eid in lstExceptionIDs)
                    {
                        string seqNo = XMLQuery.GetAttribute(eid, "SeqNo");
                        AddData(htTemp, lstExcps, "excp", seqNo);
                    }
                }
                /* PROD */

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The key is the list type plus "-" plus the value, so "sub-12" and "ind-12" count as
        /// different. Each value is added once per type, in first-seen order, for as long as the
        /// same htTemp is reused. An empty value gives a key such as "sub-" and is added once.
        /// </summary>
        private void AddData(Dictionary<string, string> htTemp, List<string> lstTemp, string dictionaryType, string val)
        {
            string temporaryID = dictionaryType + "-" + val;
            if (!htTemp.ContainsKey(temporaryID))
            {
                lstTemp.Add(val);
                htTemp.Add(temporaryID, val);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only drops references, so the loaded documents can be collected. The version strings,
        /// AdminDataXML and ModuleList are kept. After this call, GetMetadataXML returns doc
        /// unchanged and TrackMetadata returns at once, because docICH is null.
        /// </summary>
        public void Dispose()
        {
            this._BackboneFilePath = null;
            this._RegionalBackbonePath = null;
            this._RegionalBackboneFolder = null;
            this._SequenceFolderPath = null;
            this._SequenceFolderName = null;
            this._RegionCode = null;
            this._docICH = null;
            this._docRegion = null;
            _eCTDQuery = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    #endregion
}
