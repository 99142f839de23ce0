#pragma warning disable 1591

namespace Prototype.Business.Model.Config
{
    /// <summary>
    /// Constants of the viewer workspace: path pieces of the submission folders, the filter tags
    /// matched against the module texts of the tree, the context menu element names, and the
    /// element and attribute names of the regional documents the admin pane reads and builds.
    /// </summary>
    public partial class GlobalConstants
    {
        public const string Blank = "";
        public const string DELIMITER_PIPE = "|";
        public const string DELIMITER_INNERTEXT_BLANKSPACE = " ";
        public const string ES_FORWARDSLASHASCIICHAR = "/";
        public const string DELIMITER_REGIONALFOLDER = "/m1/";

        // Region codes.
        public const string US = "us";
        public const string CA = "ca";
        public const string CN = "cn";

        // The stylesheet choice; the first value is also the filter tag of the first module.
        public const string DROPDOWN_MENU_OPTION_AJAXSTYLESHEET = "m1";
        public const string DROPDOWN_MENU_OPTION_NOSTYLESHEET = "zh";

        // Filter tags: each is looked for in the text of the tree's module nodes.
        public const string FILTER_SEQUENCE_TEXT = "m2";
        public const string FILTER_SUBMISSION_TEXT = "m3";
        public const string FILTER_FOLDER_TEXT = "m4";
        public const string FILTER_CROSSREF_TEXT = "m5";
        public const string RAWDATA = "raw data";

        // Marks a grid whose selection was made by the workspace, not by the user.
        public const string GRID_SELECTION_TAG = "GridSelection";

        // Leaf operations (ectd:AppliesTo), module codes and prefixes of the backbone.
        public const string ICON_LEAFNEW = "new";
        public const string ICON_LEAFREFERENCE = "reference";
        public const string REGIONMARKER = "m1";
        public const string REGIONALSECTIONCODE = "m1";
        public const string CROSSREFMODULECODE1 = "m4";
        public const string CROSSREFMODULECODE2 = "m5";
        public const string MODULEPREFIX1 = "m4-";
        public const string MODULEPREFIX2 = "m5-";
        public const string NAVIGATION = "xmlns";

        // Property rows of a study's lifecycle.
        public const string TagSegment = "Sequence";
        public const string TagProcessing = "Processing";
        public const string TagProcessingKey = "processing";
        public const string TagProcessingName = "Occurrence";
        public const string TagProcessingNameKey = "occurrence";
        public const string TagProcessingTime = "processing-time";
        public const string TagOperationalTime = "operational-time";
        public const string TagProcessingUser = "processing-user";
        public const string TagProcessingDate = "processing-date";
        public const string SELECTREGIONADMINSTUDYCLIENTID = "//study";

        // Context menu elements of the workspace (their x:Name).
        public const string OPENDOCUMENTMENUITEM = "OPENDOCUMENTMENUITEM";
        public const string OPENDOCUMENTCOLLAPSEMENUITEM = "OPENDOCUMENTCOLLAPSEMENUITEM";
        public const string OPENFILEMENUSEPARATOR = "OPENFILEMENUSEPARATOR";
        public const string OPENFILEDOCUMENTMENUITEM = "OPENFILEDOCUMENTMENUITEM";
        public const string SEQPROPEXPANDMENUITEM = "SEQPROPEXPANDMENUITEM";
        public const string SEQPROPCOLLAPSEMENUITEM = "SEQPROPCOLLAPSEMENUITEM";
        public const string SEQPROPMENUSEPARATOR = "SEQPROPMENUSEPARATOR";
        public const string SEQPROPOPENFILEMENUITEM = "SEQPROPOPENFILEMENUITEM";
        public const string VALIDATORMENUSEPARATOR = "VALIDATORMENUSEPARATOR";
        public const string LOGREQUESTMENUTOOLSITEM = "LOGREQUESTMENUTOOLSITEM";
        public const string CROSSREFEXPANDMENUITEM = "CROSSREFEXPANDMENUITEM";
        public const string CROSSREFCOLLAPSEMENUITEM = "CROSSREFCOLLAPSEMENUITEM";
        public const string CROSSREFMENUSEPARATOR = "CROSSREFMENUSEPARATOR";
        public const string CROSSREFOPENFILEMENUITEM = "CROSSREFOPENFILEMENUITEM";
        public const string TVSEQOPENDOCUMENTMENUITEM = "TVSEQOPENDOCUMENTMENUITEM";
        public const string TVOPENDOCUMENTCOLLAPSEMENUITEM = "TVOPENDOCUMENTCOLLAPSEMENUITEM";
        public const string TVSEQOPENFILEMENUSEPARATOR = "TVSEQOPENFILEMENUSEPARATOR";
        public const string TVOPENFILEDOCUMENTMENUITEM = "TVOPENFILEDOCUMENTMENUITEM";

        // The browser document property set after each load, and its value.
        public const string XSLTSCRIPTCLOSE = "charset";
        public const string XSLTSCRIPTLANGUAGE = "utf-8";

        // The regional document of a sequence: <seq>/m1/<region>/<region>-regional.xml.
        public const string PATHREVISION = "m1/";
        public const string PATHORIGINAL = "m1\\";
        public const string PATHREGIONFILESUFFIX = "-regional.xml";
        public const string FILERELATIVELOCATIONAME = "-regional.XML";
        public const string XLINKACTUATE = "dtd-version";
        public const string XLINK = "fda-regional";
        public const string ACTUATE = "dtd-version";
        public const string ONRULE = "3.3";
        public const string TAGBEGIN = "<";
        public const string CA_XSLFILENAME = "ca-regional.xsl";
        public const string XSLTFILEADMINURIPATH = "us-regional-3-3.xsl";
        public const string XSLTADMINGENFILENAME = "regional-admin.xml";
        public const string XSLTADMINHTMLFILENAME = "regional-admin.html";

        // The regional stylesheets of a sequence's util folder.
        public const string REGIONALSTYLESHEETNAME = "regional";
        public const string REGIONALUTILFOLDER = "util\\style";
        public const string FILEEXTENSIONXSL = ".xsl";
        public const string STYLESHEETNAMEPART1 = "-regional";
        public const string STYLESHEETNAMEPART2 = "admin";
        public const string STYLESHEETPREFIX = "us";

        // The US 3.3 regional document read by the admin pane, and the summary built from it.
        public const string DOCTROOTAPPINFORMATION = "admin";
        public const string APPINFOREGIONALSPECIFICNODE = "applicant-info";
        public const string APPINFOREGIONALSPECIFICREGISTEREDORG = "company-name";
        public const string APPINFOREGIONALSPECIFICREGISTEREDUNIT = "id";
        public const string APPINFOREGIONALSPECIFICNODEAPTYPE = "submission-description";
        public const string ELEMENTLRREGIONALSPECIFICNODEROOT = "applicant";
        public const string ELEMENTLRREGIONALSPECIFICREGISTEREDORGATTRIBNAME = "company";
        public const string ELEMENTLRREGIONALSPECIFICREGISTEREDUNITATTRIBNAME = "id";
        public const string ELEMENTLRREGIONALSPECIFICSUBMDOCTYPEATTRIBNAME = "description";
        public const string xlinklable = "";
        public const string DOCTXPATH = "//study-identifier";
        public const string XPATHSTUDYID = "study-id";
        public const string ATTSTUDYIDTYPE = "type";
        public const string XPATHPROGRAMID = "program-id";
        public const string XPATHREFERENCEID = "reference";
        public const string RESOURCEALTERATION = "type";
        public const string REFERENCEPREFIX = " ";
        public const string REFERENCETYPEOPEN = " (";
        public const string REFERENCETYPECLOSE = ")";
        public const string NODESTUDYTAG = "study";
        public const string NODETAGREFID = "references";
        public const string NODETAGPROGID = "program";
        public const string XPATHDOCITEM = "//doc-content";
        public const string ATTDOCID = "id";
        public const string XPATHDOCCATEGORY = "file-tag";
        public const string ATTDOCCATEGORYCODE = "name";
        public const string XPATHDOCCONTENT = "content";
        public const string ATTDOCCONTENTCODE = "code";
        public const string XPATHDOCVERSION = "version";
        public const string ATTDOCVERSIONCODE = "code";
        public const string NODEDOCUMENTTAG = "document";
        public const string NODETAGDOCID = "id";
        public const string NODETAGDOCCATEGORY = "category";
        public const string NODETAGDOCCATEGORYTEXT = "category-text";
        public const string NODETAGDOCCONTENT = "content";
        public const string NODETAGDOCCONTENTTEXT = "content-text";
        public const string NODETAGDOCVERSION = "version";
        public const string NODETAGDOCVERSIONTEXT = "version-text";

        // Lookup lists of the US regional values (Config\...\LookUpList\Regional).
        public const string LOOKUPSTUDYIDTYPE = "study-id-type.xml";
        public const string LOOKUPREFERENCETYPE = "reference-type.xml";
        public const string LOOKUPDOCCATEGORY = "file-tag.xml";
        public const string LOOKUPDOCCONTENT = "doc-content.xml";
        public const string LOOKUPDOCVERSION = "doc-version.xml";
        public const string LOOKUPKEYATTRIBUTE = "code";
        public const string LOOKUPVALUEATTRIBUTE = "name";
    }
}
