/*
 * Holds one role's authorization data read from an XML node: id, name, a full-access flag, a
 * category, four module strings and a role detail. The detail is looked up in the rule set's role
 * dictionary. RoleType is not read from XML. Instead, SetCorrectRoleTypeFromBool recomputes it
 * each time the full-access flag, category or detail is set, so it follows the latest of the
 * three. The constructor sets the detail last, which gives the final recomputation. A null node
 * leaves every field at its default, including a null RoleType.
 */
using System.ComponentModel;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Model;

// -----------------------------------------------------
// Application Role for authorization between portal
//  and application 
// -----------------------------------------------------
public sealed class RolePermission : INotifyPropertyChanged
{
    #region Constructor
    //----------------------------------------------------
    // Put the XML Parameter into the constructor
    // Description: Creates an object with initialized data
    //----------------------------------------------------
    public RolePermission(XmlNode xml, AddressRuleSet inPortalAuth)
    {
        // See if this is for real
        if (xml != null)
        {
            SetRoleId(XMLQuery.GetAttribute(xml, Shared.PropKey));
            RoleName = XMLQuery.GetAttribute(xml, Shared.PropName);
            // bool.Parse throws on anything other than True/False text. Setting the flag already
            // recomputes RoleType while the category and detail are still unset; the later setters
            // overwrite that interim result.
            SetFullAccess(bool.Parse(XMLQuery.GetAttribute(xml, Shared.PropRegulatory)));
            // The category is read from the attribute named by Shared.PropCreateDate, and the same
            // value becomes the dictionary key below.
            SetRoleCategory(XMLQuery.GetAttribute(xml, Shared.PropCreateDate));
            ModPub = XMLQuery.GetAttribute(xml, Shared.PropPub);
            ModView = XMLQuery.GetAttribute(xml, Shared.PropView);
            ModVal = XMLQuery.GetAttribute(xml, Shared.PropVal);
            ModTool = XMLQuery.GetAttribute(xml, Shared.PropTool);
            // Get BEST match
            string searchVal = GetRoleCategory().ToLower().Trim();
            // Reset to empty before the lookup, so the detail ends up empty rather than null when
            // no key matches; this reset also recomputes RoleType.
            SetRoleDetail(string.Empty);
            // If we find KEY match, use it as the role detail
            if(inPortalAuth.RoleDictionary.ContainsKey(searchVal))
            {
                // The key is the lower-cased, trimmed category, so dictionary keys must be stored
                // in that form to match; for example, category " Sponsor " looks up "sponsor".
                SetRoleDetail(inPortalAuth.RoleDictionary[searchVal]);
            }
        }
    }
    #endregion Constructor

    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion
    #region Fields
    private string _key;
    private string _roleName;
    private bool _isRegulatoryAuthority;
    private string _roleCategory;
    private string _roleType;
    private string _modPub;
    private string _modView;
    private string _modVal;
    private string _modTool;
    private string _roleDetail;
    #endregion Fields
    #region Methods
    // Called when the object has changed
    private void OnPropertyChanged(string inString)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(inString));
        }
    }
    #endregion Methods
    #region Properties
    // Gets the key param
    public string GetRoleId()
    {
        return _key;
    }
    public void SetRoleId(string value)
    {
        _key = value;
    }
    public string RoleName
    {
        get
        {
            return _roleName;
        }
        set
        {
            _roleName = value;
            OnPropertyChanged("RoleName");
        }
    }
    // Property for being able to do correct authorization based on the roletype
    public string RoleType
    {
        get
        {
            return _roleType;
        }
        // A value assigned here directly is replaced the next time the full-access flag, category
        // or detail is set.
        set
        {
            _roleType = value;
            OnPropertyChanged("RoleType");
        }
    }
    public bool GetFullAccess()
    {
        return _isRegulatoryAuthority;
    }
    public void SetFullAccess(bool value)
    {
        _isRegulatoryAuthority = value;
        OnPropertyChanged(StringTable.aip(-20677124));
        // Each change of the flag recomputes RoleType, which raises its own notification.
        SetCorrectRoleTypeFromBool();
    }
    public string GetRoleCategory()
    {
        return _roleCategory;
    }
    public void SetRoleCategory(string value)
    {
        _roleCategory = value;
        // The category setter raises no notification of its own, but the recomputed RoleType does.
        SetCorrectRoleTypeFromBool();
    }
    public string GetRoleDetail()
    {
        return _roleDetail;
    }
    public void SetRoleDetail(string value)
    {
        _roleDetail = value;
        OnPropertyChanged(StringTable.aip(-20677074));
        // The detail only affects RoleType when full access is off and a category is present.
        SetCorrectRoleTypeFromBool();
    }
    // Public
    public string ModPub
    {
        get
        {
            return _modPub;
        }
        set
        {
            _modPub = value;
            OnPropertyChanged(StringTable.aip(-20677096));
        }
    }
    // View
    public string ModView
    {
        get
        {
            return _modView;
        }
        set
        {
            _modView = value;
            OnPropertyChanged(StringTable.aip(-20677107));
        }
    }
    // Val
    public string ModVal
    {
        get
        {
            return _modVal;
        }
        set
        {
            _modVal = value;
            OnPropertyChanged(StringTable.aip(-20677005));
        }
    }
    // Tool
    public string ModTool
    {
        get
        {
            return _modTool;
        }
        set
        {
            _modTool = value;
            OnPropertyChanged(StringTable.aip(-20677024));
        }
    }
    #endregion Properties
    #region Helpers
    /// <summary>
    /// Full access takes priority and gives Shared.Regulatory whatever the category holds.
    /// Otherwise a non-empty category gives Shared.Applicant, and an empty one gives
    /// Shared.TypeObserver. For example, full access false, a category set and detail "X" give
    /// Applicant, then the separator, then X, then Shared.RoundedClose.
    /// </summary>
    private void SetCorrectRoleTypeFromBool()
    {
        string _roleString = string.Empty;
        if (GetFullAccess())
        {
            _roleString = Shared.Regulatory;
        }
        else
        {
            if (TextOption.IsEmpty(GetRoleCategory()) == false)
            {
                _roleString = Shared.Applicant;
                // Make sure we also show the role detail
                if (TextOption.IsEmpty(GetRoleDetail()) == false)
                {
                    // Appended only for a non-empty detail, so a failed dictionary lookup leaves
                    // plain Applicant.
                    _roleString = _roleString + StringTable.aip(-20677173) + GetRoleDetail() + Shared.RoundedClose;
                }
            }
            else
            {
                _roleString = Shared.TypeObserver;
            }
        }
        // Set the proper roletype
        RoleType = _roleString;
    }
    #endregion Helpers
}
