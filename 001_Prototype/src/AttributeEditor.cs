using System;
using System.ComponentModel;
using Prototype.Model;
using Prototype.Business.Model.Lib;
using System.Collections.ObjectModel;
using System.Windows;

// This object is used to store information about
// Attribute name, if it has a value and whether it is required or not
public sealed class AttributeEditor : INotifyPropertyChanged
{
    #region Fields
    private string _attKey;
    private string _attValue;
    private string _attName;
    private Visibility _VisibilityCombo = Visibility.Collapsed;
    private Visibility _VisibilityText = Visibility.Collapsed;
    private bool _bRequired = false;
    private bool _enabled = false;
    private bool _enabledText = false;
    private ObservableCollection<string> _Lookup = null;
    private int _propPosition = 1;
    #endregion Fields

    #region Constructor
    // Constructor takes attrname and createdir flag as parameter
    // The flag determines if default values are filled in for a new object
    public AttributeEditor(string AttName, string typeAndmetaData, string defaultValue, bool createDir, string folder, string subFolder)
    {

        // The key, not the display text in AttName, is what Init compares against the form-type
        // constants.
        AttKey = AttName;
        _attName = typeAndmetaData;
        AttValue = defaultValue;
        // Initialize lookup collection.
        _Lookup = new ObservableCollection<string>();
        // Init info config (shows/hides relevant components)
        Init(AttName, createDir, folder, subFolder);
    }
    #endregion Constructor

    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    /// <summary>
    /// Reads the position counter, which starts at 1.
    /// </summary>
    public int GetRevision()
    {
        return _propPosition;
    }
    public void SetRevision(int value)
    {
        _propPosition = value;
        OnPropertyChanged("PropPosition");
    }

    #region Properties
    /// <summary>
    /// Replacing the whole collection raises "Lookup". Entries added to the current collection
    /// notify through ObservableCollection itself.
    /// </summary>
    public ObservableCollection<string> Lookup
    {
        get
        {
            return _Lookup;
        }
        set
        {
            _Lookup = value;
            OnPropertyChanged("Lookup");
        }
    }
    // Property is responsible for determining if the combobox should be enabled or not
    public bool Enabled
    {
        get
        {
            return _enabled;
        }
        set
        {
            _enabled = value;
            OnPropertyChanged("Enabled");
        }
    }
    // Property is responsible for determining if the value can be edited or not
    public bool EditEnabled
    {
        get
        {
            return _enabledText;
        }
        set
        {
            _enabledText = value;
            OnPropertyChanged("EditEnabled");
        }
    }
    // Property returns true or false, depending on the attribute type
    public bool Required
    {
        get
        {
            return _bRequired;
        }
        set
        {
            _bRequired = value;
            OnPropertyChanged("Required");
        }
    }
    // Property that returns a visibility that determines if the combobox should be shown or not
    public Visibility ShowCombo
    {
        get
        {
            return _VisibilityCombo;
        }
        set
        {
            _VisibilityCombo = value;
            OnPropertyChanged("ShowCombo");
        }
    }
    // Property that returns a visibility that determines if the textbox should be shown or not
    public Visibility ShowText
    {
        get
        {
            return _VisibilityText;
        }
        set
        {
            _VisibilityText = value;
            OnPropertyChanged("ShowText");
        }
    }
    // Property that returns the attribute name 
    // This is used for visualization
    public string AttName
    {
        get
        {
            return _attName;
        }
        set
        {
            _attName = value;
            OnPropertyChanged("AttName");
        }
    }
    // Attribute key
    public string AttKey
    {
        get
        {
            return _attKey;
        }
        // Unlike the other setters, changing the key raises no PropertyChanged.
        set
        {
            _attKey = value;
        }
    }
    // Attribute value
    public string AttValue
    {
        get
        {
            return _attValue;
        }
        set
        {
            _attValue = value;
            OnPropertyChanged("AttValue");
        }
    }
    /// <summary>
    /// This method initializes the data source for combobox's
    /// It also determine which controls should be shown (textbox/combobox/readonly textbox)
    /// </summary>
    /// <param name="att">Attribute key</param>
    /// <param name="createNew">is this a new object?</param>
    /// <param name="folder">folder</param>
    /// <param name="subFolder">subfolder</param>
    private void Init(string att, bool createNew, string folder, string subFolder)
    {
        // Only the form-type key and the internal-link key get a combobox. Every other key is
        // edited in a textbox.
        bool formTypeInternal = TextOption.TextEquals(Shared.FormType, att);
        bool formTypeCDView = TextOption.TextEquals(Shared.FormTypeInternalLink, att);

        if (formTypeInternal || formTypeCDView)
        {
            ShowCombo = Visibility.Visible;
            ShowText = Visibility.Collapsed;
            if (formTypeInternal)
            {
                _Lookup.Add(SelraniaViews.Current.ToString());
                _Lookup.Add(SelraniaViews.ApplicationX.ToString());
                _Lookup.Add(SelraniaViews.ModuleTwo.ToString());
                _Lookup.Add(SelraniaViews.ModuleThree.ToString());
                _Lookup.Add(SelraniaViews.ModuleFour.ToString());
            }
            else if (formTypeCDView)
            {
                // The internal-link list mixes two enums: two folder-structure values, then two of
                // the view values.
                _Lookup.Add(SelraniaFTPStructure.Active.ToString());
                _Lookup.Add(SelraniaFTPStructure.NewTo.ToString());
                _Lookup.Add(SelraniaViews.ModuleThree.ToString());
                _Lookup.Add(SelraniaViews.ModuleFour.ToString());
            }
        }
        else
        {
            ShowCombo = Visibility.Collapsed;
            ShowText = Visibility.Visible;
        }
        // Set the formatting based on the attribute type
        bool reqEquals = TextOption.TextEquals(Shared.FormTypeDDMMUnique, att) || TextOption.TextEquals(Shared.FormTypeSEQUnique, att)
            || TextOption.TextEquals(Shared.FormTypeNoChangeUnique, att);
        // Both branches mark the attribute required. The three unique-value keys differ only in
        // having the combobox disabled.
        if (reqEquals)
        {
            Required = true;
            Enabled = false;
        }
        else
        {
            Required = true;
            Enabled = true;
        }
        // Now also check if this is a UNID, if it is, it is not required
        bool autogen = TextOption.TextEquals(Shared.FormTypeAutoGenClass, att);
        if (autogen)
        {
            Required = false;
            AttValue = Shared.FormTypeAutoGenTextVisualized;
            // We don't want the user to be able to edit this object
            EditEnabled = false;
        }
        // Now check if the item is in the "ADD TO BULLETIN BOARD"
        // Make sure the person posting to the bulletin board is not able to change the following
        bool addBullitinboard = TextOption.TextEquals(Shared.FormTypeBulletinBoard, att);
        if (addBullitinboard)
        {
            AttValue = Shared.FormTypeBulletinBoardDefaultText;
            // We don't want the user to be able to edit this object
            EditEnabled = false;
        }
        else if (!autogen)
        {
            EditEnabled = true;
        }
        // Defaults for a new object are applied last, so they override the constructor's default
        // value. Keys are tested in order, and at most one default applies.
        if (createNew)
        {
            bool eqDD = TextOption.TextEquals(Shared.FormTypeDDMMUnique, att);
            if (eqDD)
            {
                // Every new object with this key gets a fresh value from TextOption.Get34BitGUID.
                AttValue = TextOption.Get34BitGUID();
            }
            else
            {
                bool eqSEQ = TextOption.TextEquals(Shared.FormTypeNoChangeUnique, att);
                if (eqSEQ)
                {
                    AttValue = Shared.SubNoNewText;
                }
                else
                {
                    bool eqCL = TextOption.TextEquals(Shared.FormType, att);
                    if (eqCL)
                    {
                        // New form-type and internal-link objects both start on ModuleFour, which
                        // appears in both lookup lists, so the combobox can show it.
                        AttValue = SelraniaViews.ModuleFour.ToString();
                    }
                    else
                    {
                        bool eqGK = TextOption.TextEquals(Shared.FormTypeInternalLink, att);
                        if (eqGK)
                        {
                            AttValue = SelraniaViews.ModuleFour.ToString();
                        }
                        else
                        {
                            bool eqST = TextOption.TextEquals(Shared.FormTypeSubType, att);
                            if (eqST)
                            {
                                // See if we find a match based on the subfolder
                                // and the availability of the string in the folder
                                bool appOrPrj = TextOption.TextEquals(subFolder, Shared.TypeApplication) && folder.Contains(StringTable.aip(-20660004));
                                // folder is only searched when subFolder matches one of the two
                                // types, so folder must be non-null in that case. If neither check
                                // holds, the constructor's default value is kept.
                                bool modOrDoc = TextOption.TextEquals(subFolder, Shared.TypeModule) && folder.Contains(StringTable.aip(-20660004));
                                // True when either the application check or the module check
                                // holds.
                                bool ok = appOrPrj ? appOrPrj : modOrDoc;
                                if (ok)
                                {
                                    AttValue = SelraniaViews.ModuleFour.ToString();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    #endregion Properties
    #region Methods
    // Called when the object has changed
    private void OnPropertyChanged(string inString)
    {
        // Nothing is raised while no handler is subscribed, for example during construction.
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(inString));
        }
    }
    #endregion Methods
}
