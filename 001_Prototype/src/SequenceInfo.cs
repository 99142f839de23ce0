/*
 * Wraps one sequence's XML node, copying its attributes into bindable fields and deriving a
 * display status and comment text from them. The node is kept so that SaveFlags can write the
 * writable and locked flags back into it after they change. The status comes from three flags:
 * archived takes priority, then writable, then locked. The constructor and ApplyStatus use the
 * same mapping, so ApplyStatus has to run after the flags change. An integer comment mode read
 * from the position attribute picks the comment text.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Prototype.Model;
using Prototype.Business.Model.Lib;
using System.Windows;

// -----------------------------------------------------
//! SequenceInfo
//! Sequence entry read from its XML node
// -----------------------------------------------------
public sealed class SequenceInfo : INotifyPropertyChanged
{
    #region Constructor
    //----------------------------------------------------
    // Put the XML Parameter into the constructor
    // Description: Creates an object with initialized data
    //----------------------------------------------------
    public SequenceInfo(XmlNode xml)
    {
        // From xml
        SetXmlNode(xml);
        SetSeqId(XMLQuery.GetAttribute(xml, StringTable.aip(-20676858)));
        SetParentId(XMLQuery.GetAttribute(xml, Shared.PropAppID));
        SeqName = XMLQuery.GetAttribute(xml, StringTable.aip(-20662676));
        IchDTD = XMLQuery.GetAttribute(xml, StringTable.aip(-20662702));
        RegDTD = XMLQuery.GetAttribute(xml, StringTable.aip(-20662720));
        SetDtdLocation(XMLQuery.GetAttribute(xml, StringTable.aip(-20662602)));
        SetIsArchived(TextOption.GetBoolFromString(XMLQuery.GetAttribute(xml, StringTable.aip(-20676853))));
        Writable = TextOption.GetBoolFromString(XMLQuery.GetAttribute(xml, Shared.PropWritable));
        Locked = TextOption.GetBoolFromString(XMLQuery.GetAttribute(xml, Shared.PropLocked));
        // The raw status read here, and again after the comment mode, is always replaced by the
        // derived status below, so the attribute value never survives construction.
        SeqStatus = XMLQuery.GetAttribute(xml, Shared.PropFormStatus);
        // int.Parse throws on empty or non-numeric text, so the position attribute must hold an
        // integer; its value picks the comment text further down.
        SetCommentMode(int.Parse(XMLQuery.GetAttribute(xml, Shared.PropPosition)));
        SeqStatus = XMLQuery.GetAttribute(xml, Shared.PropFormStatus);
        SetAppNumber(XMLQuery.GetAttribute(xml, Shared.PropAppNumber));
        SetSequenceTitle(XMLQuery.GetAttribute(xml, StringTable.aip(-20662865)));
        // The constants are used as named: archived gives xmlFormItemRequired, and not writable
        // gives xmlFormItemWritable. Writable and locked give xmlFormItemLockedItem, while
        // writable and unlocked give xmlFormItemLocked.
        bool act = GetIsArchived();
        if (act)
        {
            SeqStatus = Shared.xmlFormItemRequired;
        }
        else
        {
            if (Writable)
            {
                if (Locked)
                {
                    SeqStatus = Shared.xmlFormItemLockedItem;
                }
                else
                {
                    SeqStatus = Shared.xmlFormItemLocked;
                }
            }
            else
            {
                SeqStatus = Shared.xmlFormItemWritable;
            }
        }
        // Parse comments
        bool form = GetCommentMode() == -1;
        // Mode -1 sets the error-state text and mode 1 builds validation text. Any other mode,
        // including the default 0, leaves SeqComments null.
        if (form)
        {
            SeqComments = Shared.ErrorState;
        }
        else
        {
            bool s = GetCommentMode() == 1;
            if (s)
            {
                string error = XMLQuery.GetAttribute(xml, Shared.PropErrorState);
                SeqComments = Shared.ValidationStatus;
                bool e = TextOption.IsEmpty(error) == false;
                if (e)
                {
                    // For example, an error attribute "bad date" gives ValidationStatus,
                    // Shared.Space, then "bad date"; an empty attribute leaves ValidationStatus
                    // alone.
                    SeqComments = SeqComments + Shared.Space + error;
                }
            }
        }
        // Assigned to the field rather than through SubDate, so no notification is raised for the
        // upload date.
        uploadTimestamp = TextOption.ParseTimeStampFromString(XMLQuery.GetAttribute(xml, StringTable.aip(-20692088)));
    }
    #endregion Constructor
    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion
    #region Fields
    private string _seqId;
    private string _sequenceName;
    private string _parentId;
    private string _ichdtd;
    private string _regDTD;
    private string _interDTD;
    private string _formStatus;
    private string _formComments;
    private bool _archived;
    private bool _writable;
    private bool _locked;
    private string _sequenceTitle;
    private string _appNumber;
    /// <summary>
    /// Kept so that SaveFlags writes back into the same node the values were read from.
    /// </summary>
    private XmlNode _propertyNode = null;
    private System.Nullable<DateTime> uploadTimestamp = null;
    /// <summary>
    /// The default 0 would produce no comment text; the constructor always overwrites it from the
    /// position attribute.
    /// </summary>
    private int _commentMode = 0;
    #endregion Fields
    #region Methods
    // Updates internal fields to reflect the status of the widgets
    public void ApplyStatus()
    {
        // Needed after Writable, Locked or the archived flag change, because their setters do not
        // refresh SeqStatus themselves.
        bool e = GetIsArchived();
        if (e)
        {
            SeqStatus = Shared.xmlFormItemRequired;
        }
        else
        {
            if (Writable)
            {
                if (Locked)
                {
                    SeqStatus = Shared.xmlFormItemLockedItem;
                }
                else
                {
                    SeqStatus = Shared.xmlFormItemLocked;
                }
            }
            else
            {
                SeqStatus = Shared.xmlFormItemWritable;
            }
        }
    }
    // Updates the XmlNode used in storage
    public void SaveFlags()
    {
        // Only the writable and locked flags are written back, as bool.ToString text True or
        // False; other edited values stay in memory. This relies on the node stored by the
        // constructor.
        XMLQuery.SetAttribute(_propertyNode, Shared.PropWritable, Writable.ToString());
        XMLQuery.SetAttribute(_propertyNode, Shared.PropLocked, Locked.ToString());
    }
    #endregion Methods
    #region Properties
    public XmlNode GetXmlNode()
    {
        return _propertyNode;
    }
    public void SetXmlNode(XmlNode value)
    {
        _propertyNode = value;
    }
    public string GetSequenceTitle()
    {
        return _sequenceTitle;
    }
    public void SetSequenceTitle(string value)
    {
        _sequenceTitle = value;
    }
    public string GetAppNumber()
    {
        return _appNumber;
    }
    public void SetAppNumber(string value)
    {
        _appNumber = value;
    }
    public int GetCommentMode()
    {
        return _commentMode;
    }
    public void SetCommentMode(int value)
    {
        _commentMode = value;
    }
    public System.Nullable<DateTime> SubDate
    {
        get { return uploadTimestamp; }
        set
        {
            uploadTimestamp = value;
            OnPropertyChanged(StringTable.aip(-20680668));
        }
    }
    public string SeqName
    {
        get { return _sequenceName; }
        set
        {
            _sequenceName = value;
            OnPropertyChanged("SeqName");
        }
    }
    public string GetSeqId()
    {
        return _seqId;
    }
    public void SetSeqId(string value)
    {
        _seqId = value;
    }
    public string GetParentId()
    {
        return _parentId;
    }
    public void SetParentId(string value)
    {
        _parentId = value;
    }
    public string IchDTD
    {
        get { return _ichdtd; }
        set
        {
            _ichdtd = value;
            OnPropertyChanged("IchDTD");
        }
    }
    public string RegDTD
    {
        get { return _regDTD; }
        set
        {
            _regDTD = value;
            OnPropertyChanged("RegDTD");
        }
    }
    public string GetDtdLocation()
    {
        return _interDTD;
    }
    public void SetDtdLocation(string value)
    {
        _interDTD = value;
        OnPropertyChanged(StringTable.aip(-20680692));
    }
    public string SeqStatus
    {
        get { return _formStatus; }
        set
        {
            _formStatus = value;
            OnPropertyChanged(StringTable.aip(-20680591));
        }
    }
    public string SeqComments
    {
        get { return _formComments; }
        set
        {
            _formComments = value;
            OnPropertyChanged(StringTable.aip(-20680607));
        }
    }
    public bool GetIsArchived()
    {
        return _archived;
    }
    /// <summary>
    /// Changing the archived flag does not update SeqStatus; call ApplyStatus afterwards.
    /// </summary>
    public void SetIsArchived(bool value)
    {
        _archived = value;
        OnPropertyChanged(StringTable.aip(-20680621));
    }
    public bool Writable
    {
        get { return _writable; }
        set
        {
            _writable = value;
            OnPropertyChanged("Writable");
        }
    }
    // Lock gui object
    public bool Locked
    {
        get { return _locked; }
        set
        {
            _locked = value;
            OnPropertyChanged("Locked");
        }
    }
    #endregion Properties
    #region Helpers
    // Called when the object has changed
    private void OnPropertyChanged(string inString)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(inString));
        }
    }
    #endregion Helpers
}
