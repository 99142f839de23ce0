#region Using
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
#endregion

#region Class:DatastoreManager
internal sealed class DatastoreManager : IDisposable {

  #region Fields
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private string sessionName;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private RequestReader request;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private Prototype.Business.Controller.SequenceBasicDbInfo dbInfo;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private string appFolder;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private string sessionGuid;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private string recordsFilePath;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private string templateFilePath;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private string indexFilePath;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private string backupFilePath;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private List<string> keyList;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private string lastValue;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private bool isLoaded;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private XmlDocument templateDocument;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private XmlDocument indexDocument;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private XmlDocument recordsDocument;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private XmlNode headerNode;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private XmlNode itemsNode;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private XmlNode summaryNode;
  public Dictionary<string, string> Lookup = null;
  public Dictionary<string, XmlNode> NodeIndex = null;
  public Dictionary<string, string> PathIndex = null;
  public Dictionary<string, string> EmptyKeys = null;
  public Dictionary<string, string> Aliases = null;
  public Dictionary<string, string> SectionNames = null;
  public Dictionary<string, string> EuCountryLanguages = null;
  public Dictionary<string, string> CountryNames = null;
  public Dictionary<string, XmlNode> LanguageNodes = null;
  public Dictionary<string, string> RegionalDtds = null;
  #endregion

  #region Constructors
  public DatastoreManager(RequestReader requestInformation, Prototype.Business.Controller.SequenceBasicDbInfo bizInformation) {
    SetRequest(requestInformation);
    SetDbInfo(bizInformation);
    SetSessionName("DataStaff");
    SetLoaded(false);
    SetSessionGuid(TextOption.Get34BitGUID());
    NodeIndex = new Dictionary<string, XmlNode>();
    PathIndex = new Dictionary<string, string>();
    InitRegister();

    string dataStoreFolderPath = PathOptions.Combine(requestInformation.DatastoreLocation, "DataStaff");

    // With an empty app id no folders are created, and the app folder path becomes the data store
    // folder combined with an empty id.
    if(!IsAppIdEmpty()) {
      if(!FileSystemOptions.VerifyFolderExists(dataStoreFolderPath))
        FileSystemOptions.CreateFolder(dataStoreFolderPath);
    }

    SetAppFolder(PathOptions.Combine(dataStoreFolderPath, bizInformation.appRecord.AppID));

    if(!IsAppIdEmpty()) {
      if(!FileSystemOptions.VerifyFolderExists(GetAppFolder()))
        FileSystemOptions.CreateFolder(GetAppFolder());
    }

    SetRecordsFilePath(PathOptions.Combine(GetAppFolder(), "staff-globals.xml"));
    SetIndexFilePath(PathOptions.Combine(GetAppFolder(), "staff-file-meta.xml"));
    SetTemplateFilePath(PathOptions.Combine(GetAppFolder(), "staffsequence.xml"));
    SetBackupFilePath(PathOptions.Combine(GetAppFolder(), "txbase-sections"));

    bool metadataDocFileExists = FileSystemOptions.VerifyFileExists(GetRecordsFilePath());
    bool fileReferenceDocFileExists = FileSystemOptions.VerifyFileExists(GetIndexFilePath());

    // The stored state is reused only when both the records file and the index file exist. If
    // either is missing, ResetStorage deletes every file in the app folder and starts both
    // documents empty, so the two files are never loaded out of step.
    if(!IsAppIdEmpty() && metadataDocFileExists && fileReferenceDocFileExists) {
      SetIndexDocument(new XmlDocument());
      SetRecordsDocument(new XmlDocument());

      GetRecordsDocument().Load(GetRecordsFilePath());
      GetIndexDocument().Load(GetIndexFilePath());

      SetHeaderNode(XMLQuery.GetSingleChild(GetIndexDocument().DocumentElement, "metadata"));
      SetItemsNode(XMLQuery.GetSingleChild(GetIndexDocument().DocumentElement, "text-base-sections"));
      SetSummaryNode(XMLQuery.GetSingleChild(GetIndexDocument().DocumentElement, "file-reference"));
    }
    else
      ResetStorage();
  }
  #endregion

  #region Properties
  public string GetSessionName() {
    return sessionName;
  }
  public void SetSessionName(string value) {
    sessionName = value;
  }
  public RequestReader GetRequest() {
    return request;
  }
  public void SetRequest(RequestReader value) {
    request = value;
  }
  public Prototype.Business.Controller.SequenceBasicDbInfo GetDbInfo() {
    return dbInfo;
  }
  public void SetDbInfo(Prototype.Business.Controller.SequenceBasicDbInfo value) {
    dbInfo = value;
  }
  public string GetAppFolder() {
    return appFolder;
  }
  public void SetAppFolder(string value) {
    appFolder = value;
  }
  public string GetSessionGuid() {
    return sessionGuid;
  }
  public void SetSessionGuid(string value) {
    sessionGuid = value;
  }
  public string GetRecordsFilePath() {
    return recordsFilePath;
  }
  public void SetRecordsFilePath(string value) {
    recordsFilePath = value;
  }
  public string GetTemplateFilePath() {
    return templateFilePath;
  }
  public void SetTemplateFilePath(string value) {
    templateFilePath = value;
  }
  public string GetIndexFilePath() {
    return indexFilePath;
  }
  public void SetIndexFilePath(string value) {
    indexFilePath = value;
  }
  public string GetBackupFilePath() {
    return backupFilePath;
  }
  public void SetBackupFilePath(string value) {
    backupFilePath = value;
  }
  public List<string> GetKeyList() {
    return keyList;
  }
  public void SetKeyList(List<string> value) {
    keyList = value;
  }
  public string GetLastValue() {
    return lastValue;
  }
  public void SetLastValue(string value) {
    lastValue = value;
  }
  public bool IsLoaded() {
    return isLoaded;
  }
  public void SetLoaded(bool value) {
    isLoaded = value;
  }
  public XmlDocument GetTemplateDocument() {
    return templateDocument;
  }
  public void SetTemplateDocument(XmlDocument value) {
    templateDocument = value;
  }
  public XmlDocument GetIndexDocument() {
    return indexDocument;
  }
  public void SetIndexDocument(XmlDocument value) {
    indexDocument = value;
  }
  public XmlDocument GetRecordsDocument() {
    return recordsDocument;
  }
  public void SetRecordsDocument(XmlDocument value) {
    recordsDocument = value;
  }
  public XmlNode GetHeaderNode() {
    return headerNode;
  }
  public void SetHeaderNode(XmlNode value) {
    headerNode = value;
  }
  public XmlNode GetItemsNode() {
    return itemsNode;
  }
  public void SetItemsNode(XmlNode value) {
    itemsNode = value;
  }
  public XmlNode GetSummaryNode() {
    return summaryNode;
  }
  public void SetSummaryNode(XmlNode value) {
    summaryNode = value;
  }
  #endregion

  #region Functions
  public bool IsAppIdEmpty() {
    bool rt = TextOption.IsEmpty(GetDbInfo().appRecord.AppID);

    bool result = rt;
    return result;
  }
  #endregion

  #region Methods
  /// <summary>
  /// Wipes every file directly in the app folder, leaving subfolders alone, and rebuilds the index
  /// with the metadata, text-base-sections and file-reference children in that order. Files that
  /// cannot be deleted are skipped.
  /// </summary>
  public void ResetStorage() {
    if(!IsAppIdEmpty()) {
      DirectoryInfo appDir = new DirectoryInfo(GetAppFolder());

      FileInfo[] staffFiles = appDir.GetFiles();

      if(staffFiles != null && staffFiles.Length > 0) {
        for(int i = 0; i < staffFiles.Length; i++) {
          try {
            FileInfo staffFile = staffFiles[i];

            staffFile.Delete();
          }

          catch { }
        }
      }
    }

    // Both documents are replaced even when the app id is empty, so later calls always have a
    // document element to work with.
    SetIndexDocument(XMLQuery.GetInitXmlDoc());
    SetRecordsDocument(XMLQuery.GetInitXmlDoc());

    SetHeaderNode(GetIndexDocument().CreateElement("metadata"));
    SetItemsNode(GetIndexDocument().CreateElement("text-base-sections"));
    SetSummaryNode(GetIndexDocument().CreateElement("file-reference"));

    GetIndexDocument().DocumentElement.AppendChild(GetHeaderNode());
    GetIndexDocument().DocumentElement.AppendChild(GetItemsNode());
    GetIndexDocument().DocumentElement.AppendChild(GetSummaryNode());
  }
  /// <summary>
  /// Marks the matching record "recent", demotes every other record, then saves the template, index
  /// and records documents. It does nothing when the application has no id.
  /// </summary>
  public void UpdateFilePath(string textcontentGuid) {
    if(IsAppIdEmpty())
      return;

    // This returns null when no record has a matching "loc", and the attribute calls below then
    // receive a null node.
    XmlNode taggedCtnt = this.FindNodeByName(textcontentGuid);

    XMLQuery.SetAttribute(taggedCtnt, "name-stock", "recent");

    resetLanguages(taggedCtnt);

    string targetLangFXLocation = GetTemplateFilePath().Replace("txstaffsequence.xml", textcontentGuid);
    string loweredKey = PathOptions.GetLowestPathEntry(targetLangFXLocation);
    XMLQuery.SetAttribute(taggedCtnt, "loc", loweredKey);

    // The template is written first, so the index and records files are only rewritten after the
    // content file exists.
    GetTemplateDocument().Save(targetLangFXLocation);
    GetIndexDocument().Save(GetIndexFilePath());
    GetRecordsDocument().Save(GetRecordsFilePath());
  }
  public XmlNode FindNodeByName(string textcontentGuid) {
    XmlNode result = null;

    // The search runs from the last child to the first, so the most recently appended tag wins
    // when several share a "loc".
    for(int i = GetRecordsDocument().DocumentElement.ChildNodes.Count - 1; i >= 0; i--) {
      XmlNode child = GetRecordsDocument().DocumentElement.ChildNodes[i];
      string attr = XMLQuery.GetAttribute(child, "loc");

      if(TextOption.TextEquals(attr, textcontentGuid)) {
        result = child;
        break;
      }
    }

    XmlNode rt = result;
    return rt;
  }
  /// <summary>
  /// Keeps at most one "recent" record: every other tag marked "recent" has its file in the app
  /// folder deleted, is set back to "wne" and loses its "loc". The matches are collected first and
  /// changed in a second pass, so the loop never edits the nodes it is scanning.
  /// </summary>
  private void resetLanguages(XmlNode ctntaggedref) {
    List<XmlNode> trackedChildNodes = new List<XmlNode>();

    for(int i = 0; i < GetRecordsDocument().DocumentElement.ChildNodes.Count; i++) {
      XmlNode ctnt = GetRecordsDocument().DocumentElement.ChildNodes[i];
      string attrib = XMLQuery.GetAttribute(ctnt, "name-stock");

      if(TextOption.TextEquals(attrib, "recent"))
        trackedChildNodes.Add(ctnt);
    }

    for(int i = 0; i < trackedChildNodes.Count; i++) {
      XmlNode taggedctnt = trackedChildNodes[i];

      // The tag that is being promoted keeps its file and its attribute.
      if(taggedctnt.Equals(ctntaggedref))
        continue;

      string file = XMLQuery.GetAttribute(taggedctnt, "loc");
      file = PathOptions.Combine(GetAppFolder(), file);

      // A failed delete is ignored, and the tag is still demoted and loses its "loc".
      try {
        if(FileSystemOptions.VerifyFileExists(file))
          FileSystemOptions.DeleteFile(file);
      }

      catch { }

      XMLQuery.SetAttribute(taggedctnt, "name-stock", "wne");
      if(taggedctnt.Attributes.GetNamedItem("loc") != null)
        taggedctnt.Attributes.RemoveNamedItem("loc");
    }
  }
  /// <summary>
  /// Appends one "content-tag" element per call to the records document, with no check for an
  /// existing tag with the same "loc". Every new tag starts as "wne"; only UpdateFilePath marks a
  /// tag "recent".
  /// </summary>
  public void AddFileEntry(BackboneProcessor textContentData) {
    XmlElement contentTag = GetRecordsDocument().CreateElement("content-tag");
    // This first "loc" value is overwritten further down by the relative leaf path, or by an empty
    // string when there is no leaf path.
    contentTag.SetAttribute("loc", textContentData.GetSequenceName());

    GetRecordsDocument().DocumentElement.AppendChild(contentTag);

    // A size of -1 is stored when a path is empty or its file does not exist, which keeps it apart
    // from a real zero-byte file.
    long contentSizeBefore = -1;
    long contentSizeAfter = -1;

    string contentBefore = textContentData.GetBackbonePath();
    string contentAfter = textContentData.GetLeafPath();

    if(TextOption.IsEmpty(contentBefore))
      contentBefore = string.Empty;

    if(TextOption.IsEmpty(contentAfter))
      contentAfter = string.Empty;

    if(contentBefore.Trim().Length > 0 && FileSystemOptions.VerifyFileExists(contentBefore))
      contentSizeBefore = FileSystemOptions.GetFileSizeInBytes(contentBefore);

    if(contentAfter.Trim().Length > 0 && FileSystemOptions.VerifyFileExists(contentAfter))
      contentSizeAfter = FileSystemOptions.GetFileSizeInBytes(contentAfter);

    // The sizes have already been read from the backbone path, so the variable is reused to hold
    // the "name" attribute value written below.
    contentBefore = "recent";
    string locShort = string.Empty;

    if(contentAfter.Trim().Length > 0) {
      contentAfter = PathOptions.GetCanonicalPath(contentAfter);
      // locShort is the canonical leaf path with the source folder prefix cut off, so the stored
      // "loc" is relative to that folder. For example, a source folder "C:\src" and a leaf
      // "C:\src\a\b.xml" give "\a\b.xml", and trimming backslashes leaves "a\b.xml". Substring
      // throws if the leaf path is shorter than the source folder.
      locShort = contentAfter.Substring(textContentData.GetSourceFolder().Length);
      locShort = locShort.Replace('/', '\\').Trim('\\');
    }

    contentTag.SetAttribute("name-stock", "wne");
    contentTag.SetAttribute("name", contentBefore);
    contentTag.SetAttribute("loc", locShort);
    contentTag.SetAttribute("size-before", contentSizeBefore.ToString());
    contentTag.SetAttribute("size-after", contentSizeAfter.ToString());
  }
  #endregion

  #region Methods /Init
  /// <summary>
  /// Fills the lookup tables from the configuration XML. A key that is already present keeps its
  /// first value, and later duplicates are skipped. All keys are lower-cased and trimmed.
  /// </summary>
  private void InitRegister() {
    EmptyKeys = new Dictionary<string, string>();
    Aliases = new Dictionary<string, string>();
    LanguageNodes = new Dictionary<string, XmlNode>();
    SectionNames = new Dictionary<string, string>();
    EuCountryLanguages = new Dictionary<string, string>();
    CountryNames = new Dictionary<string, string>();
    RegionalDtds = new Dictionary<string, string>();

    // These keys match the two "name-stock" states written on content tags.
    EmptyKeys.Add("recent", string.Empty);
    EmptyKeys.Add("wne", string.Empty);

    Aliases.Add(FileTypes.SpecificationForAppl_XML, FileTypes.MIME_TYPE_XML);
    Aliases.Add(FileTypes.FileExtensionFile_XHTML, FileTypes.MIME_TYPE_XHTML);
    Aliases.Add(FileTypes.FileExtensionFile_XHTM, FileTypes.MIME_TYPE_XHTML);
    Aliases.Add("alias-key-4", "alias-value-4");
    Aliases.Add("alias-key-5", "alias-value-5");

    XmlDocument fxTB = ConfigUtil.GetFileTagXML();

    XmlNodeList namedvalue_childs = fxTB.SelectNodes(ConfigConstants.Console_Language_NamedImports);

    for(int i = 0; i < namedvalue_childs.Count; i++) {
      XmlNode ls = namedvalue_childs[i];

      string senid = XMLQuery.GetAttribute(ls, "sec-name");

      for(int j = 0; j < ls.ChildNodes.Count; j++) {
        XmlNode funcaltername = ls.ChildNodes[j];
        // The batch number is the 1-based position of the node among its parent's children. It is
        // written back into the configuration document only for the first node seen with each key.
        int attributePos = j + 1;
        string loc = XMLQuery.GetAttribute(funcaltername, "loc");
        // Keys have the form section\loc, for example "Main" and "A.xml" give "main\a.xml".
        string unID = senid.Trim() + "\\" + loc.Trim();
        unID = unID.ToLower();

        if(!LanguageNodes.ContainsKey(unID)) {
          LanguageNodes.Add(unID, funcaltername);

          XMLQuery.SetAttribute(funcaltername, "batch-num", attributePos.ToString());
        }
      }
    }

    XmlDocument idrefData = ConfigUtil.GetSectionNameXML();
    XmlNodeList resultsets = idrefData.SelectNodes(ConfigConstants.StaffNodeGroup_NamedValue);

    for(int i = 0; i < resultsets.Count; i++) {
      XmlNode sectionRel = resultsets[i];
      string dont_evaluate = XMLQuery.GetAttribute(sectionRel, "loc");
      string copyrightName = XMLQuery.GetAttribute(sectionRel, "copyright-name");
      dont_evaluate = dont_evaluate.ToLower().Trim();

      if(!SectionNames.ContainsKey(dont_evaluate))
        SectionNames.Add(dont_evaluate, copyrightName);
    }

    idrefData = ConfigUtil.GetEUCountryLangXML();
    resultsets = idrefData.SelectNodes(ConfigConstants.StaffNodeGroup_SubNamedValue);

    for(int i = 0; i < resultsets.Count; i++) {
      XmlNode sectionRel = resultsets[i];
      string simplifiedLang = XMLQuery.GetAttribute(sectionRel, "simp-lang-vers-ref-upper");
      string loc = XMLQuery.GetAttribute(sectionRel, "loc");
      simplifiedLang = simplifiedLang.ToLower().Trim();

      if(!EuCountryLanguages.ContainsKey(simplifiedLang))
        EuCountryLanguages.Add(simplifiedLang, loc);
    }

    resultsets = idrefData.SelectNodes(ConfigConstants.App_SubNamedValue);

    for(int i = 0; i < resultsets.Count; i++) {
      XmlNode sectionRel = resultsets[i];
      string simplifiedLang = XMLQuery.GetAttribute(sectionRel, "simp-lang-vers-ref-upper");
      string loc = XMLQuery.GetAttribute(sectionRel, "loc");
      simplifiedLang = simplifiedLang.ToLower().Trim();

      if(!CountryNames.ContainsKey(simplifiedLang))
        CountryNames.Add(simplifiedLang, loc);
    }

    idrefData = ConfigUtil.GetRegionalMixedDTDXML();
    resultsets = idrefData.SelectNodes(ConfigConstants.StaffNodeGroup_NamedValue);

    for(int i = 0; i < resultsets.Count; i++) {
      XmlNode sectionRel = resultsets[i];
      // Each regional entry adds two keys: its parent's value on its own, mapped to an empty
      // string, and parent\loc, mapped to the entry's own attribute value.
      string loc = XMLQuery.GetAttribute(sectionRel.ParentNode, "simp-lang-vers-ref-upper");

      loc = loc.Trim().ToLower();

      string copyrightName = XMLQuery.GetAttribute(sectionRel, "simp-lang-vers-ref-upper");
      string end = XMLQuery.GetAttribute(sectionRel, "loc");

      end = loc.ToLower().Trim() + "\\" + end.ToLower().Trim();

      if(!RegionalDtds.ContainsKey(loc))
        RegionalDtds.Add(loc, string.Empty);

      if(!RegionalDtds.ContainsKey(end))
        RegionalDtds.Add(end, copyrightName);
    }
  }
  #endregion

  #region Dispose pattern
  /// <summary>
  /// Drops references so the documents and tables can be collected. No files are written here, so
  /// unsaved changes are lost.
  /// </summary>
  public void Dispose() {
    SetRequest(null);
    SetDbInfo(null);
    SetKeyList(null);
    Lookup = null;
    SetTemplateDocument(null);
    NodeIndex = null;
    PathIndex = null;
    EmptyKeys = null;
    Aliases = null;
    LanguageNodes = null;
    SectionNames = null;
    EuCountryLanguages = null;
    CountryNames = null;
    SetIndexDocument(null);
    SetHeaderNode(null);
    SetItemsNode(null);
    SetSummaryNode(null);

    System.GC.SuppressFinalize(this);
  }
  #endregion
}
#endregion
