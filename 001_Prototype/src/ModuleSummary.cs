/*
 * Carries display text for one module: its name, file count, folder count and total size, all kept
 * as strings. Each property setter stores the value and then raises PropertyChanged under that
 * property's own name, so a bound view can refresh.
 */
using System;
using System.ComponentModel;

/// <summary>
/// Represents an instance of migration folder.
/// </summary>
public sealed class ModuleSummary : INotifyPropertyChanged
{
    #region Events

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Fields

    string _Module;
    string _FileCount;
    string _FolderCount;
    string _FileSize;

    #endregion

    #region Constructor

    /// <summary>
    /// The second argument becomes FolderCount and the third becomes FileCount. For example, new
    /// ModuleSummary("A", "3", "10", "1 MB") gives FolderCount "3" and FileCount "10".
    /// </summary>
    public ModuleSummary(string paramM, string paramF, string paramS, string paramFS)
    {
        this.Module = paramM;
        this.FileCount = paramS;
        this.FolderCount = paramF;
        this.FileSize = paramFS;
    }

    #endregion

    #region Properties

    public string Module
    {
        get { return this._Module; }
        set { this._Module = value; this.NotifyPropertyChanged("Module"); }
    }
    public string FileCount
    {
        get { return this._FileCount; }
        set { this._FileCount = value; this.NotifyPropertyChanged("FileCount"); }
    }
    public string FolderCount
    {
        get { return this._FolderCount; }
        set { this._FolderCount = value; this.NotifyPropertyChanged("FolderCount"); }
    }
    public string FileSize
    {
        get { return this._FileSize; }
        set { this._FileSize = value; this.NotifyPropertyChanged("FileSize"); }
    }

    #endregion

    /// <summary>
    /// The event field is null when nothing has subscribed, so the check avoids a
    /// NullReferenceException.
    /// </summary>
    private void NotifyPropertyChanged(String info)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }

}
