/*
 * Builds a lazily loaded tree of file and folder nodes for WPF data binding, one TreeNode per XML
 * node. The constructor picks the node's kind, key, text, size and icon from the element name and
 * its attributes. A node whose only child is a Blank placeholder fetches its real children when it
 * is expanded, or when it is selected in BUILDER mode. Builder nodes hand this work to the hosting
 * builder workspace; other nodes send a drill_file request, or answer it locally, and rebuild
 * their children recursively from the returned XML. ExtensionFilter decides which file extensions
 * get their own icon.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Xml;
using System.Windows;

/// <summary>
/// Represents a child section.
/// </summary>
public sealed class TreeNode : System.ComponentModel.INotifyPropertyChanged
{
    #region Events

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Fields

    /// <summary>
    /// _ChildList is the bound list of children. Within this class, _ChildCache is reached only
    /// through GetChildCache and SetChildCache.
    /// </summary>
    ObservableCollection<TreeNode> _ChildList;
    ObservableCollection<TreeNode> _ChildCache;
    string _Key;
    string _Text;
    EntryKind _IntentKind;
    TreeNode _Parent = null;
    /// <summary>
    /// LoadChildren and SelectInBuilder cast this control to a workspace type. In BUILDER mode it
    /// must be a UCtrBuilderWorkspace, or the cast throws InvalidCastException.
    /// </summary>
    public System.Windows.Controls.UserControl HostControl = null;
    bool _IsExpanded = false;
    bool _IsSelected = false;
    Visibility _Visible = Visibility.Visible;
    /// <summary>
    /// Children created by Drill always get FOLDER_MIGRATION, whatever the parent's mode.
    /// </summary>
    FolderRole _Mode = FolderRole.FOLDER_MIGRATION;
    XmlNode _NodeMain = null;
    long _Size = 0;
    string _SectionImage = "Images/folder-16.png";

    #endregion

    #region Constructor

    /// <summary>
    /// Constructs an instance with parameters.
    /// </summary>
    public TreeNode(XmlNode paramB, FolderRole paramC, System.Windows.Controls.UserControl paramD)
    {            
        _ChildList = new ObservableCollection<TreeNode>();
        _ChildCache = new ObservableCollection<TreeNode>();
        _NodeMain = paramB;
        this.HostControl = paramD;
        this._Mode = paramC;
        
        // The element name selects the kind. File gives FULLSECTION; Folder gives SUBSECTION with
        // a size and an extension icon; Blank gives the childless placeholder that marks unloaded
        // children; any other name gives TITLE.
        if (TextOption.TextEquals(paramB.Name, "File"))
        {
            // Text is set to File and then replaced by the Name attribute, so listeners see two
            // Text changes.
            this.Text = "File";
            SetKind(EntryKind.FULLSECTION);
            _Key = XMLQuery.GetAttribute(paramB, "Key");
            this.Text = XMLQuery.GetAttribute(paramB, "Name");
            SectionImage = "Images/folder-16.png";
        }
        else if (TextOption.TextEquals(paramB.Name, "Folder"))
        {
            SetKind(EntryKind.SUBSECTION);

            _Key = XMLQuery.GetAttribute(paramB, "Key");
            this.Text = XMLQuery.GetAttribute(paramB, "Name");

            // A Size that parses as a long is stored, so "2048" gives 2048. Empty, non-numeric or
            // out-of-range text gives 0.
            string _tempSize = XMLQuery.GetAttribute(paramB, "Size");
            long _result;
            if (long.TryParse(_tempSize, out _result))
            {
                SetSize(long.Parse(XMLQuery.GetAttribute(paramB, "Size")));
            }
            else
            {
                SetSize(0);
            }
            
            // The extension text goes into the icon path unchanged, so one accepted only after
            // lower-casing and trimming keeps its original form in the file name. Unlisted
            // extensions use unknown.png.
            string _Extension = PathOptions.GetExtension(this.Text);
            bool _IsLogFile = ExtensionFilter.IsAllowedExtension(_Extension);

            if(_IsLogFile)
            {
                SectionImage = "Images/log-16/" + _Extension + ".png";
            }                
            else
            {
                SectionImage = "Images/log-16/unknown.png";
            }
        }
        else if (TextOption.TextEquals(paramB.Name, "Blank"))
        {
            // A Blank node keeps a null key and text and an empty icon. It is the node the
            // IsExpanded and IsSelected setters look for as the single child.
            SectionImage = string.Empty;
            SetKind(EntryKind.BLANK);
        }
        else
        {
            SetKind(EntryKind.TITLE);
            _Key = XMLQuery.GetAttribute(paramB, "Key");
            this.Text = XMLQuery.GetAttribute(paramB, "Name");
            SectionImage = "Images/folder-16.png";
        }

    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets section image.
    /// </summary>
    public string SectionImage
    {
        get { return this._SectionImage; }
        set { this._SectionImage = value; this.NotifyPropertyChanged("SectionImage"); }
    }

    /// <summary>
    /// Gets or sets visible.
    /// </summary>
    public Visibility Visible
    {
        get { return this._Visible; }
        set { this._Visible = value; this.NotifyPropertyChanged("Visible"); }
    }

    /// <summary>
    /// Gets or sets indicates whether the node is expanded or not.
    /// </summary>
    public bool IsExpanded
    {
        get
        {
            return this._IsExpanded;
        }
        set
        {
            this._IsExpanded = value;
            this.NotifyPropertyChanged("IsExpanded");

            // Children are fetched only when the node is expanded and its sole child is the Blank
            // placeholder. A node already loaded, or one with zero or several children, is left
            // alone.
            if (this._IsExpanded)
            {
                if (this._ChildList.Count == 1)
                {
                    if (_ChildList[0].GetKind() == EntryKind.BLANK)
                    {
                        LoadChildren(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets whether the node is selected.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return this._IsSelected;
        }
        set
        {
            this._IsSelected = value;
            this.NotifyPropertyChanged("IsSelected");

            // Loading on selection happens only in BUILDER mode. SelectInBuilder runs whether or
            // not a load happened, so the workspace sees each selected node.
            if (this._Mode == FolderRole.BUILDER && value)
            {
                if (this._ChildList.Count == 1)
                {
                    if (_ChildList[0].GetKind() == EntryKind.BLANK)
                    {
                        LoadChildren(false);
                    }
                }
                SelectInBuilder();
            }
        }
    }

    /// <summary>
    /// Gets or sets key.
    /// </summary>
    public string Key
    {
        get { return this._Key; }
        set { this._Key = value; this.NotifyPropertyChanged("Key"); }
    }

    /// <summary>
    /// Gets or sets text.
    /// </summary>
    public string Text
    {
        get { return this._Text; }
        set { this._Text = value; this.NotifyPropertyChanged("Text"); }
    }

    /// <summary>
    /// Gets or sets child list.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<TreeNode> ChildList
    {
        get { return this._ChildList; }
        set { this._ChildList = value; this.NotifyPropertyChanged("ChildList"); }
    }

    public ObservableCollection<TreeNode> GetChildCache()
    {
        return this._ChildCache;
    }

    /// <summary>
    /// Raises the ChildList name, so anything bound to ChildList re-reads it.
    /// </summary>
    public void SetChildCache(ObservableCollection<TreeNode> paramN)
    {
        this._ChildCache = paramN;
        this.NotifyPropertyChanged("ChildList");
    }

    #endregion

    #region PRIVATE_METHODS
    private void NotifyPropertyChanged(string paramInfo)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(paramInfo));
        }
    }

    /// <summary>
    /// Only builder nodes act here: the host is cast to UCtrBuilderWorkspace and given this node so
    /// it can load the node's files.
    /// </summary>
    public void SelectInBuilder()
    {
        if (_Mode == FolderRole.BUILDER)
        {
            Prototype.UCtrBuilderWorkspace _Panel = (Prototype.UCtrBuilderWorkspace)HostControl;
            _Panel.LoadFolderFiles(this);
        }
    }


    #endregion

    #region PUBLIC_METHODS

    /// <summary>
    /// paramO goes as is to the builder workspace. Otherwise it is sent as the is_file item,
    /// written as True or False by bool.ToString.
    /// </summary>
    public void LoadChildren(bool paramO)
    {
        // Builder nodes leave both loading and any change to IsExpanded to the builder workspace.
        if (_Mode == FolderRole.BUILDER)
        {
            Prototype.UCtrBuilderWorkspace _Panel = (Prototype.UCtrBuilderWorkspace)HostControl;
            _Panel.ReloadFolderChildren(this, paramO);
        }
        else
        {
            RequestGenerator _Gather = new RequestGenerator(
                  PrototypeModules.FOLDER_MIGRATION,
                  PrototypeAction.FETCH,
                  "drill_file");

            _Gather.AddItem("is_file", paramO.ToString());
            _Gather.AddItem("local_path", Key);

            ResponseReader _Response = null;

            Prototype.UCtrViewerWorkspace _Workspace = null;
            // Only a host whose runtime type is named UCtrViewerWorkspace can switch to local
            // handling. A null HostControl throws NullReferenceException here.
            if (TextOption.TextEquals("UCtrViewerWorkspace", this.HostControl.GetType().Name))
            {
                _Workspace = (Prototype.UCtrViewerWorkspace)HostControl;
            }

            // The request goes to the service unless the viewer's submission input is marked as a
            // local external submission. In that case DrillRemote answers it in process from the
            // same request XML, so both paths yield a ResponseReader.
            if (_Workspace == null || !_Workspace.submissionInput.IsLocalExternalSubmission)
            {
                ServiceRequestHandler _Handler = new ServiceRequestHandler();
                _Response = _Handler.SendRequest(_Gather, true);
            }
            else
            {
                RequestReader _Reader = new RequestReader(_Gather.GetRequestXML());
                _Response = DrillRemote(_Reader);
            }

            // On failure the existing children, a Blank placeholder included, stay in place, but
            // the node is still marked expanded below.
            if (_Response.IsSuccess)
            {
                System.Xml.XmlDocument _XmlDoc = new System.Xml.XmlDocument();
                _XmlDoc.LoadXml(_Response.Response);

                // Clearing first removes the placeholder, so it is not shown next to the loaded
                // children.
                this._ChildList.Clear();

                // Each child of the response's root element becomes a direct child of this node,
                // in document order, and Drill adds its descendants.
                for (int i = 0; i < _XmlDoc.DocumentElement.ChildNodes.Count; i++)
                {
                    XmlNode _XNode = _XmlDoc.DocumentElement.ChildNodes[i];
                    Drill(_XNode, this);
                }
            }

            // The field is set directly so the placeholder check in the setter does not run again.
            this._IsExpanded = true;
            this.NotifyPropertyChanged("IsExpanded");
        }
    }

    /// <summary>
    /// Works depth first: the new node is added to the parent's list and linked back before its own
    /// XML children are visited, so a nested response builds the whole subtree in one call. Every
    /// node in ChildNodes becomes a TreeNode, whatever its name, and names that match no case
    /// become TITLE.
    /// </summary>
    private void Drill(System.Xml.XmlNode paramC, TreeNode paramX)
    {
        TreeNode _C = new TreeNode(paramC, 
            FolderRole.FOLDER_MIGRATION, paramX.HostControl);
        paramX.ChildList.Add(_C);
        _C.SetParentNode(paramX);

        for (int i = 0; i < paramC.ChildNodes.Count; i++)
        {
            System.Xml.XmlNode _Child = paramC.ChildNodes[i];
            Drill(_Child, _C);
        }
    }


    /// <summary>
    /// Reads local_path and is_file back from the request and takes the folder XML from
    /// CVManager.GetSubFolderXML. It wraps that XML as a success response and parses it into a
    /// ResponseReader, the same type the service path returns.
    /// </summary>
    private ResponseReader DrillRemote(RequestReader paramM)
    {
        string _Key = paramM.GetAttributeValue("local_path");
        bool _IsFile = TextOption.GetBoolFromString(paramM.GetAttributeValue("is_file"));

        string _ResponseXml = Prototype.Business.CV.CVManager.GetSubFolderXML(_Key, _IsFile);
        paramM.Response.SetStatusAsSuccess(_ResponseXml);

        string _Response = paramM.Response.GetResponseXML();
        ResponseReader _DResponse = new ResponseReader(_Response);

        return _DResponse;
    }

    public FolderRole GetMode()
    {
        return this._Mode;
    }
    public void SetMode(FolderRole paramM)
    {
        this._Mode = paramM;
    }
    public EntryKind GetKind()
    {
        return this._IntentKind;
    }
    public void SetKind(EntryKind paramM)
    {
        this._IntentKind = paramM;
    }
    public long GetSize()
    {
        return _Size;
    }
    public void SetSize(long paramC)
    {
        this._Size = paramC;
        // The change is raised under the field name _Size.
        this.NotifyPropertyChanged("_Size");            
    }
    public XmlNode GetSourceNode()
    {
        return this._NodeMain;
    }
    public void SetSourceNode(XmlNode paramM)
    {
        this._NodeMain = paramM;
    }

    public TreeNode GetParentNode()
    {
        return this._Parent;
    }
    
    public void SetParentNode(TreeNode paramC)
    {
        this._Parent = paramC;
    }
    #endregion
}

/// <summary>
/// Lists file extensions, each written with a leading dot, that have their own icon in
/// Images/log-16. Only the keys matter; every value is empty.
/// </summary>
public static class ExtensionFilter
{
    static System.Collections.Generic.Dictionary<string, string> _LogTypeList = null;

    static ExtensionFilter()
    {
        _LogTypeList = new Dictionary<string, string>();
        _LogTypeList.Add(".c", string.Empty);
        _LogTypeList.Add(".cfg", string.Empty);
        _LogTypeList.Add(".config", string.Empty);
        _LogTypeList.Add(".cs", string.Empty);
        _LogTypeList.Add(".cpp", string.Empty);
        _LogTypeList.Add(".dtd", string.Empty);
        _LogTypeList.Add(".htm", string.Empty);
        _LogTypeList.Add(".html", string.Empty);
        _LogTypeList.Add(".java", string.Empty);
        _LogTypeList.Add(".json", string.Empty);
        _LogTypeList.Add(".log", string.Empty);
        _LogTypeList.Add(".map", string.Empty);
        _LogTypeList.Add(".master", string.Empty);
        _LogTypeList.Add(".md", string.Empty);
        _LogTypeList.Add(".js", string.Empty);
        _LogTypeList.Add(".nfo", string.Empty);
        _LogTypeList.Add(".resx", string.Empty);
        _LogTypeList.Add(".settings", string.Empty);
        _LogTypeList.Add(".svc", string.Empty);
        _LogTypeList.Add(".sql", string.Empty);
        _LogTypeList.Add(".txt", string.Empty);
        _LogTypeList.Add(".xml", string.Empty);
        _LogTypeList.Add(".xsd", string.Empty);
        _LogTypeList.Add(".xsl", string.Empty);
        _LogTypeList.Add(".vb", string.Empty);
        _LogTypeList.Add(".vbs", string.Empty);
        _LogTypeList.Add(".vbproj", string.Empty);
    }
    /// <summary>
    /// Tries the text as given, then lower-cased and trimmed, because the dictionary compares with
    /// case sensitivity. For example ".LOG " misses first and then matches ".log", while "log" with
    /// no dot never matches. A null argument throws ArgumentNullException from ContainsKey.
    /// </summary>
    public static bool IsAllowedExtension(string paramExt)
    {
        bool _IsKnown = false;
        if (_LogTypeList.ContainsKey(paramExt))
        {
            _IsKnown = true;
        }
        else
        {
            if (_LogTypeList.ContainsKey(paramExt.ToLower().Trim()))
            {
                _IsKnown = true;
            }
            else 
            {
                _IsKnown = false;
            }
        }

        return _IsKnown;
    }
}
