/*
 * Represents one repository entry for display: an id, a display name, a partial path and an active
 * flag. An entry is built either from an XML node's attributes or from values already in hand.
 * Both constructors also store the AddressRuleSet reference they receive. Name, path and active
 * flag raise PropertyChanged when set, so bound views update; the id is stored silently.
 */
using System.ComponentModel;
using System.Xml;
using Prototype.Model;
using Prototype.Business.Model.Lib;

// -----------------------------------------------------
//  Repository option used for observables
// -----------------------------------------------------
public sealed class RepositoryInfo : INotifyPropertyChanged
{
    #region Constructor
    //----------------------------------------------------
    // Put the XML Parameter into the constructor
    // Description: Creates an object with initialized data
    //----------------------------------------------------
    public RepositoryInfo(XmlNode xml, AddressRuleSet inRoleProp)
    {
        _roleProp = inRoleProp;
        SetRepoId(XMLQuery.GetAttribute(xml, StringTable.aip(-20672472)));
        RepoName = XMLQuery.GetAttribute(xml, Shared.PropRepoName);
        Path = XMLQuery.GetAttribute(xml, Shared.PropPath);
        // bool.Parse accepts only True or False text, case-insensitive and with surrounding
        // whitespace allowed; any other attribute text throws and aborts construction.
        IsActive = bool.Parse(XMLQuery.GetAttribute(xml, Shared.PropActive));
    }
    /// <summary>
    /// Takes the same values as the XML constructor, already typed, so no parsing can fail here.
    /// </summary>
    public RepositoryInfo(string repoId, string repoName, string path, bool isActive, AddressRuleSet inRoleProp)
    {
        _roleProp = inRoleProp;
        SetRepoId(repoId);
        RepoName = repoName;
        Path = path;
        IsActive = isActive;
    }
    #endregion Constructor
    #region Events
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Fires only when a handler is attached; the strings passed by the setters are the property
    /// names a binding listens for.
    /// </summary>
    private void OnPropertyChanged(string inString)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(inString));
        }
    }
    #endregion Events
    #region Fields
    private string _repoId;
    private string _repoName;
    private string _path;
    private bool _isActive;
    AddressRuleSet _roleProp = null;
    #endregion Fields
    #region Properties
    // isTrue = repo is active
    public bool IsActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            _isActive = value;
            OnPropertyChanged("IsActive");
        }
    }
    /// <summary>
    /// Setting the repository id raises no change notification.
    /// </summary>
    public string GetRepoId()
    {
        return _repoId;
    }
    public void SetRepoId(string value)
    {
        _repoId = value;
    }
    // Property for Repo Name (ONLY FOR DISPLAY ONLY)
    public string RepoName
    {
        get
        {
            return _repoName;
        }
        set
        {
            _repoName = value;
            OnPropertyChanged("RepoName");
        }
    }
    // Property that returns the partial path
    public string Path
    {
        get
        {
            return _path;
        }
        set
        {
            // Assigning the same path again still raises the event, because the setter does not
            // compare values.
            _path = value;
            OnPropertyChanged("Path");
        }
    }
    #endregion Properties
}
