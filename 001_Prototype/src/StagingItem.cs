/*
 * Models one staging entry built either from an XML node or from plain values: an id, a name, a
 * path, a type code, a note and an active flag. The type code drives both the Is...Type checks and
 * the StagingTypeText label, which SetItemType recomputes every time it is called. Properties and
 * set methods raise PropertyChanged so a bound view refreshes, while the id and the rule set
 * change without any event.
 */
using Prototype.Business.Model.Lib;
using System;
using System.Xml;

/// <summary>
/// Represents an instance of migration file entry
/// </summary>
public sealed class StagingItem : System.ComponentModel.INotifyPropertyChanged
{
    #region Events

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    void NotifyPropertyChanged(string paramPropertyInfo)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(paramPropertyInfo));
        }
    }
    #endregion

    #region Fields

    string _ItemId; 
    string _ItemType; 
    string _StagingName;
    string _StagingTypeText;
    string _Path;
    bool _IsActive;
    string _Note;
    AddressRuleSet _RuleSet = null;

    #endregion

    #region Properties

    /// <summary>
    /// .Get or set stg. name
    /// </summary>
    public string StagingName
    {
        get { return this._StagingName; }
        set { this._StagingName = value; this.NotifyPropertyChanged("StagingName"); }
    }

    /// <summary>
    /// True when the type code equals "add". IsFolderType checks "modify" the same way, and
    /// IsOtherType covers every remaining code, "SP" included.
    /// </summary>
    public bool IsFileType()
    {
        return Prototype.Business.Model.Lib.TextOption.TextEquals(this._ItemType, "add");
    }
    public bool IsFolderType()
    {
        return Prototype.Business.Model.Lib.TextOption.TextEquals(this._ItemType, "modify");

    }
    public bool IsOtherType()
    {
        return (!IsFileType() && !IsFolderType());
    }

    /// <summary>
    /// .Get or set path
    /// </summary>
    public string Path
    {
        get { return this._Path; }
        set { this._Path = value; this.NotifyPropertyChanged("Path"); }
    }

    /// <summary>
    /// .Get or set is active
    /// </summary>
    public bool IsActive
    {
        get { return this._IsActive; }
        set { this._IsActive = value; this.NotifyPropertyChanged("IsActive"); }
    }

    public string GetNote()
    {
        return this._Note;
    }
    /// <summary>
    /// Listeners receive this change under the name Action, which is the XML attribute the note is
    /// read from, not under Note.
    /// </summary>
    public void SetNote(string value)
    {
        this._Note = value;
        this.NotifyPropertyChanged("Action");
    }

    #endregion

    #region Constructors
    /// <summary>
    /// Reads the attributes Id, StagingName, Path, FileGroupId, Action and IsActive, with
    /// FileGroupId supplying the type code. bool.Parse accepts only True or False in any letter
    /// case, so any other IsActive text throws a FormatException and a null one throws an
    /// ArgumentNullException.
    /// </summary>
    public StagingItem(System.Xml.XmlNode paramXNode, AddressRuleSet paramRuleSet)
    {
        this._RuleSet = paramRuleSet;
        SetItemId(XMLQuery.GetAttribute(paramXNode, "Id"));
        this.StagingName = XMLQuery.GetAttribute(paramXNode, "StagingName");            
        this.Path = XMLQuery.GetAttribute(paramXNode, "Path");
        SetItemType(XMLQuery.GetAttribute(paramXNode, "FileGroupId"));
        SetNote(XMLQuery.GetAttribute(paramXNode, "Action"));
        this.IsActive = bool.Parse(XMLQuery.GetAttribute(paramXNode, "IsActive"));
    }
    public StagingItem(string paramId, string paramName, string paramPath, string paramGroupID, string paramAction, bool paramIsActive, AddressRuleSet paramRuleSet)
    {
        this._RuleSet = paramRuleSet;
        SetItemId(paramId);
        this.StagingName = paramName;
        this.Path = paramPath;
        SetItemType(paramGroupID);
        SetNote(paramAction);
        this.IsActive = paramIsActive;
    }

    #endregion

    #region Methods
    public string GetItemId()
    {
        return this._ItemId;
    }
    public void SetItemId(string paramM)
    {
        _ItemId = paramM;
    }
    public string GetItemType()
    {
        return this._ItemType;
    }
    /// <summary>
    /// Raises FileGroupId, the XML attribute name of the type, and then recomputes the label, so
    /// the label never lags behind the code.
    /// </summary>
    public void SetItemType(string paramM)
    {
        this._ItemType = paramM;
        this.NotifyPropertyChanged("FileGroupId");
        this.UpdateTypeInfo();
    }
    public string StagingTypeText
    {
        get { return this._StagingTypeText; }
        set { this._StagingTypeText = value; this.NotifyPropertyChanged("StagingTypeText"); }
    }
    /// <summary>
    /// Maps the type code to a label: "modify" gives "view", "SP" gives "sp", and anything else,
    /// "add" included, gives "N/A". Assigning through StagingTypeText raises its own change event.
    /// </summary>
    private void UpdateTypeInfo()
    {
        string _type = "N/A";

        if (TextOption.TextEquals(this.GetItemType(), "modify"))
        {
            _type = "view";
        }
        else if (TextOption.TextEquals(this.GetItemType(), "SP"))
        {
            _type = "sp";
        }
        this.StagingTypeText = _type;
    }
    #endregion
}
