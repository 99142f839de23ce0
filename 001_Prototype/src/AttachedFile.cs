/*
 * Describes one file attached under a tree section: its section key, name, MIME type, size in
 * bytes, optional description and the path of an icon image. The constructor picks the icon from
 * the file's extension. An allowed extension gets its own image under AttachmentOverview/button,
 * and any other extension gets a generic unknown image. The bound values raise PropertyChanged
 * when set so a view refreshes. The parent section and section key are stored without
 * notification.
 */
using System.ComponentModel;
using Prototype.Business.Model;
using Prototype.Business.Model.Lib;
using System;

// -----------------------------------------------------
//               AttachedFile
// -----------------------------------------------------
public sealed class AttachedFile : INotifyPropertyChanged
{
    #region Constructor
    public AttachedFile(TreeNode parentSection, string sectionKey, string fileName, string mimetype, long fileSize)
    {
        SetSectionKey(sectionKey);
        FileName = fileName;
        Type = mimetype;
        // These setters do raise PropertyChanged, but no handler can be subscribed before the
        // constructor returns, so nothing is notified here.
        iFileSize = fileSize;
        // Set the parent section
        SetParentSection(parentSection);
        // Get Blockicon
        string getExt = PathOptions.GetExtension(FileName);
        // The extension text is inserted verbatim between the folder and .png, so its exact form
        // decides which image file is looked up.
        bool ext = ExtensionFilter.IsAllowedExtension(getExt);
        if (ext)
        {
            _sectionImage = "AttachmentOverview/button/" + getExt + ".png";
        }
        else
        {
            // Writes the field directly rather than SectionImage, so no notification fires for the
            // icon chosen at construction.
            _sectionImage = "AttachmentOverview/button/unknown.png";
        }
    }
    #endregion Constructor
    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion Events
    #region Fields
    private string sectionKey;
    private string fileName;
    private long iiFileSize;
    private string partType;
    private string description;
    TreeNode _parentSection;
    /// <summary>
    /// This initial value is replaced on both constructor branches below.
    /// </summary>
    private string _sectionImage = StringTable.aip(-20677034);
    #endregion Fields
    #region Properties
    public TreeNode GetParentSection()
    {
        return _parentSection;
    }
    public void SetParentSection(TreeNode value)
    {
        _parentSection = value;
    }
    public string SectionImage
    {
        get
        {
            return _sectionImage;
        }
        set
        {
            _sectionImage = value;
            OnPropertyChanged("SectionImage");
        }
    }
    // Size of the file in bytes
    public long iFileSize
    {
        get { return iiFileSize; }
        set
        {
            iiFileSize = value;
            OnPropertyChanged(StringTable.aip(-20676812));
        }
    }
    public string GetDescription()
    {
        return description;
    }
    public void SetDescription(string value)
    {
        description = value;
        OnPropertyChanged(StringTable.aip(-20676828));
    }
    public string GetSectionKey()
    {
        return sectionKey;
    }
    public void SetSectionKey(string value)
    {
        sectionKey = value;
    }
    public string FileName
    {
        get { return fileName; }
        set
        {
            fileName = value;
            OnPropertyChanged(StringTable.aip(-20676841));
        }
    }
    // Type Property (Ex. application/pdf)
    public string Type
    {
        get { return partType; }
        set
        {
            partType = value;
            OnPropertyChanged(StringTable.aip(-20677508));
        }
    }
    #endregion Properties
    #region Helpers
    /// <summary>
    /// Fires only when at least one handler is attached; the name passed must match the bound
    /// property's name for the view to refresh.
    /// </summary>
    private void OnPropertyChanged(string inString)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(inString));
        }
    }
    #endregion Helpers
}
