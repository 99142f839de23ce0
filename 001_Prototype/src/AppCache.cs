/*
 * Models one node of a bindable tree. Each instance carries display text, a kind string, an icon
 * path, child nodes and an XML node, and most visible properties raise PropertyChanged. The
 * four-argument constructor picks the icon from the kind; for published templates it also reads
 * status attributes from the node. Expanded and selected state is mirrored into the static
 * ExpandedPaths dictionary, keyed by the normalized path, so RestoreSelectionState can reapply it
 * to newly built nodes that have the same paths.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;


public sealed class AppCache : INotifyPropertyChanged
{
    #region Variables
    public event PropertyChangedEventHandler PropertyChanged;
    private string _Key;
    private string _Text;
    private string _Section;
    private int _Count;
    private string _ToolType;
    private string _ImageType;
    private string _Path;
    private AppCache _Parent = null;
    private string _SectionImage = "/images/icons/WBGarrow.png";
    private bool _IsExpanded = false;
    private bool _IsSelected = false;
    private System.Collections.ObjectModel.ObservableCollection<AppCache> _ChildList;
    private Visibility _Visible = Visibility.Visible;
    private string _Image = "/images/icons/Folder.png";
    private XmlNode _Node = null;
    private string _OnlineImage = "/images/icons/online.png";
    private string _OfflineImage = "/images/icons/offline.png";
    private string _ModeImage = "/images/icons/offline.png";
    private string _PubImage = "/images/icons/offline.png";
    private string _UserImage;
    private Visibility _IsUserImageVisible = Visibility.Collapsed;
    private Visibility _IsModeImageVisible = Visibility.Collapsed;
    private Brush _Color = new SolidColorBrush(System.Windows.Media.Colors.Black);

    /// <summary>
    /// All instances share this dictionary. A bare normalized path maps to an empty string while
    /// that node is expanded. The icon-path prefix plus a first path segment maps to the normalized
    /// path of the node last selected under that segment.
    /// </summary>
    public static Dictionary<string, string> ExpandedPaths = new Dictionary<string, string>();

    #endregion

    public AppCache()
    {

        _ChildList = new System.Collections.ObjectModel.ObservableCollection<AppCache>();

    }

    /// <summary>
    /// DisplayName becomes the value GetPath returns, Key becomes Text and SectionType becomes the
    /// kind. The normalized path is not set here, so the expansion and selection bookkeeping does
    /// nothing until SetNormalizedPath is called.
    /// </summary>
    public AppCache(string DisplayName, string Key, string SectionType, XmlNode Node)
    {

        SetPath(DisplayName);
        Text = Key;
        SetKind(SectionType);
        _Node = Node;

        // Kinds are matched with TextEquals in this order; a kind that matches none keeps the
        // folder icon set by the field initializer.
        if (Prototype.Business.Model.Lib.TextOption.TextEquals(SectionType, "Subsection"))
        {
            Image = ("/images/icons/activity.png");
        }
        else if (Prototype.Business.Model.Lib.TextOption.TextEquals(SectionType, "Template"))
        {
            Image = ("/images/icons/Document.png");
        }
        else if (Prototype.Business.Model.Lib.TextOption.TextEquals(SectionType, "Folder"))
        {
            Image = ("/images/icons/Folder.png");
        }
        else if (Prototype.Business.Model.Lib.TextOption.TextEquals(SectionType, "Link"))
        {
            Image = ("/images/icons/Weblink.png");
        }
        else if (Prototype.Business.Model.Lib.TextOption.TextEquals(SectionType, "Template_Publish"))
        {
            Image = ("/images/icons/documentspush.png");
             string Mode = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(_Node, "Mode");
            string User = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(_Node, "User");
            // bool.Parse accepts only true or false, ignoring case and surrounding whitespace, so
            // any other value, null included, makes construction throw.
            bool IsOnline = bool.Parse(Prototype.Business.Model.Lib.XMLQuery.GetAttribute(_Node, "IsOnline"));
            bool IsPublished = bool.Parse(Prototype.Business.Model.Lib.XMLQuery.GetAttribute(_Node, "IsPublished"));
            // A node that is not online is drawn in gray; otherwise the black default brush stays.
            if (!IsOnline)
            {
                Color = new SolidColorBrush(Colors.Gray);
            }

            if (Prototype.Business.Model.Lib.TextOption.TextEquals(Mode, "online"))
            {
                ModeImage = "/images/icons/online.png";
            }
            else
            {
                ModeImage = "/images/icons/offline.png";
            }


            if (IsPublished)
            {
                PubImage = "/images/icons/online.png";
            }
            else
            {
                PubImage = "/images/icons/offline.png";
            }


            // Visibility of the user image is decided by the User attribute, while HasUserImage
            // later tests the Mode attribute instead.
            if (Prototype.Business.Model.Lib.TextOption.TextEquals(User, "online"))
            {
                IsUserImageVisible = Visibility.Visible;
            }
            else
            {
                IsUserImageVisible = Visibility.Collapsed;
            }

                // The mode icon is shown for every published template, whatever its mode.
                IsModeImageVisible = Visibility.Visible;

           
        }
        

        

        // The child list is created after all other setup. The setters above raise PropertyChanged
        // before any listener can be attached, so those notifications reach no one.
        _ChildList = new System.Collections.ObjectModel.ObservableCollection<AppCache>();
    }


    #region Properties

    public String SectionImage
    {
        get 
        {
            return _SectionImage;
        }
        set 
        {
            _SectionImage = value;
            NotifyPropertyChanged("SectionImage");
        }
    }

    public String GetNormalizedPath()
    {
        return _Path;
    }

    /// <summary>
    /// Lowercases and trims, so "  Apps\Demo " becomes "apps\demo"; a null value throws.
    /// ExpandedPaths keys use this form, so two paths that differ only in case or outer spaces
    /// share state.
    /// </summary>
    public void SetNormalizedPath(String value)
    {
        _Path = value.ToLower().Trim();
    }


    public XmlNode GetNode()
    {
        return _Node;
    }

    public void SetNode(XmlNode value)
    {
        _Node = value;
    }


    public Visibility IsModeImageVisible
    {
        get
        {
            return _IsModeImageVisible;
        }
        set
        {
            _IsModeImageVisible = value;
            NotifyPropertyChanged("IsModeImageVisible");
        }
    }

    public Visibility IsUserImageVisible
    {
        get
        {
            return _IsUserImageVisible;
        }
        set
        {
            _IsUserImageVisible = value;
            NotifyPropertyChanged("IsUserImageVisible");
        }
    }

    public String UserImage
    {
        get
        {
            return _UserImage;
        }
        set
        {
            _UserImage = value;
            NotifyPropertyChanged("UserImage");
        }
    }

    public Brush Color
    {
        get
        {
            return _Color;
        }
        set
        {
            _Color = value;
            NotifyPropertyChanged("Color");
        }
    }

    public String ModeImage
    {
        get
        {
            return _ModeImage;
        }
        set
        {
            _ModeImage = value;
            NotifyPropertyChanged("ModeImage");
        }
    }
    public String PubImage
    {
        get
        {
            return _PubImage;
        }
        set
        {
            _PubImage = value;
            NotifyPropertyChanged("PubImage");
        }
    }

    public String Image
    {
        get
        {
            return _Image;
        }
        set
        {
            _Image = value;
            NotifyPropertyChanged("Image");
        }
    }

    public Visibility Visible
    {
        get { return _Visible; }
        set { _Visible = value; NotifyPropertyChanged("Visible"); }
    }

    public Boolean IsExpanded
    {
        get { return _IsExpanded; }
        // Each change notifies listeners first and is then mirrored into ExpandedPaths.
        set { _IsExpanded = value; NotifyPropertyChanged("IsExpanded"); SetIsFolderExpanded(_IsExpanded); }
    }

    /// <summary>
    /// Reapplies saved state. The node expands if its own path is recorded, and it is selected if
    /// it is the recorded selection for its first path segment. Both assignments go through the
    /// property setters, which rewrite the same dictionary entries they were restored from. A node
    /// with an empty normalized path is skipped.
    /// </summary>
    public void RestoreSelectionState()
    {
        if (!Prototype.Business.Model.Lib.TextOption.IsEmpty(GetNormalizedPath()))
        {
            // The parent key is built from the text before the first separator, or from the
            // whole path when there is none. For example, "a\b\c" becomes "a/b/c", which uses the segment
            // "a".
            string temp = GetNormalizedPath().Replace('\\', '/');
            // Here the icon path serves as a key prefix that keeps selection entries apart from
            // the bare-path expansion entries in the same dictionary.
            string Parent = "/images/icons/WBGarrow.png" + (temp.IndexOf("/") < 0 ? temp : temp.Substring(0, temp.IndexOf("/"))); ;


            if (ExpandedPaths.ContainsKey(GetNormalizedPath()))
            {
                IsExpanded = true;

            }

            if (ExpandedPaths.ContainsKey(Parent))
            {
                string ParentValue = ExpandedPaths[Parent];
                // For example, if the entry for segment "a" holds "a\b\c", only the node with that
                // path is selected; its siblings under "a" are not.
                if (Prototype.Business.Model.Lib.TextOption.TextEquals(ParentValue, GetNormalizedPath()))
                {
                    IsSelected = true;

                }
            }





        }

    }


    /// <summary>
    /// Removing before adding keeps Dictionary.Add from throwing on a repeated key. Collapsing
    /// drops the entry and expanding adds it again with an empty value, so there is at most one
    /// entry per path.
    /// </summary>
    private void SetIsFolderExpanded(Boolean value)
    {
        if (!Prototype.Business.Model.Lib.TextOption.IsEmpty(GetNormalizedPath()))
        {
            if (ExpandedPaths.ContainsKey(GetNormalizedPath()))
            {
                ExpandedPaths.Remove(GetNormalizedPath());

            }

            if (value)
            {

                ExpandedPaths.Add(GetNormalizedPath(), string.Empty);
            }

        }
    }

    /// <summary>
    /// Keeps one selection per first path segment, so selecting "a\x" replaces whatever node under
    /// "a" was recorded before. Setting false leaves the entry in place, so RestoreSelectionState
    /// reselects the last node that was selected.
    /// </summary>
    private void SetIsSectionSelected(Boolean value)
    {
        if (!Prototype.Business.Model.Lib.TextOption.IsEmpty(GetNormalizedPath()))
        {

            string temp = GetNormalizedPath().Replace('\\', '/');
            string Parent = "/images/icons/WBGarrow.png" + (temp.IndexOf("/") < 0 ? temp : temp.Substring(0, temp.IndexOf("/")));
            if (value)
            {

                if (ExpandedPaths.ContainsKey(Parent))
                {
                    ExpandedPaths.Remove(Parent);

                }

                ExpandedPaths.Add(Parent, GetNormalizedPath());
            }

        }
    }

    public Boolean IsSelected
    {
        get
        {
            return _IsSelected;
        }
        set
        {
            _IsSelected = value; NotifyPropertyChanged("IsSelected"); SetIsSectionSelected(_IsSelected);
        }
    }

    public AppCache GetParent()
    {
        return _Parent;
    }

    public void SetParent(AppCache value)
    {
        _Parent = value;
    }

    public String GetKind()
    {
        return _ImageType;
    }

    public void SetKind(String value)
    {
        _ImageType = value;
    }


    public int Count
    {
        get
        {
            return _Count;
        }
        set
        {
            _Count = value;
            NotifyPropertyChanged("Count");
        }
    }

    /// <summary>
    /// Unlike most properties here, Type raises no PropertyChanged, so bound views are not
    /// refreshed when it changes.
    /// </summary>
    public String Type
    {
        get { return _ToolType; }
        set { _ToolType = value; }
    }

    

    public String Key
    {
        get { return _Key; }
        set { _Key = value; NotifyPropertyChanged("Key"); }
    }

    public String Text
    {
        get { return _Text; }
        set { _Text = value; NotifyPropertyChanged("Text"); }
    }

    public System.Collections.ObjectModel.ObservableCollection<AppCache> ChildList
    {
        get { return _ChildList; }
        set { _ChildList = value; NotifyPropertyChanged("ChildList"); }
    }

    public void RefreshChildren()
    {
        NotifyPropertyChanged("ChildList");
    }
    #endregion

    #region Private Methods

    private void NotifyPropertyChanged(String propertyName)
    {
        if (PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Returns the display name stored by the four-argument constructor, which is kept apart from
    /// the normalized path used for dictionary keys.
    /// </summary>
    public String GetPath()
    {
        return _Section;
    }

    public void SetPath(string value)
    {
        _Section = value;
    }

    

    

    /// <summary>
    /// True only for Template_Publish nodes whose Mode attribute equals online under TextEquals;
    /// every other kind returns false without reading the node.
    /// </summary>
    public bool HasUserImage()
    {
       
            bool Result = false;

            if (Prototype.Business.Model.Lib.TextOption.TextEquals(GetKind(), "Template_Publish"))
            {
                string Mode = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(_Node, "Mode");
                if (Prototype.Business.Model.Lib.TextOption.TextEquals(Mode, "online"))
                {
                    Result = true;
                }
            }

        

            return Result;
        
    }

    /// <summary>
    /// Reads IsPublished from the node on each call rather than caching it, so the result follows
    /// SetPublished; an attribute value that bool.Parse rejects throws here.
    /// </summary>
    public bool IsPublished()
    {

        bool Result = false;

        if (Prototype.Business.Model.Lib.TextOption.TextEquals(GetKind(), "Template_Publish"))
        {
            bool Published = bool.Parse(Prototype.Business.Model.Lib.XMLQuery.GetAttribute(_Node, "IsPublished"));
            if (Published)
            {
                Result = true;
            }
        }



        return Result;

    }

    public void SetPublished(bool value)
    {
        if (Prototype.Business.Model.Lib.TextOption.TextEquals(GetKind(), "Template_Publish"))
        {
            // bool.ToString writes True or False, which is the form IsPublished parses back. Nodes
            // of other kinds are left untouched, their icon included.
            Prototype.Business.Model.Lib.XMLQuery.SetAttribute(_Node, "IsPublished", value.ToString());
            if (value)
            {
                PubImage = _OnlineImage;
            }
            else
            {
                PubImage = _OfflineImage;
            }
        }
    }
    #endregion
}
