/*
 * Holds one file extension and a count, and raises PropertyChanged with the property's name each
 * time either value is assigned, so bound views refresh.
 */
using System;
using System.ComponentModel;

public sealed class ExtensionStat : System.ComponentModel.INotifyPropertyChanged
{
    #region Events
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
    /// <summary>
    /// Both values go through the property setters, but no handler can be attached yet during
    /// construction, so these first notifications reach nobody.
    /// </summary>
    public ExtensionStat(string ext, int c)
    {
        this.Extension = ext;
        this.Count = c;
    }

    private void NotifyPropertyChanged(String info)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }

    private string _Extension;
    private int _Count;

    #region Properties

    public string Extension
    {
        get { return this._Extension; }
        set { this._Extension = value; this.NotifyPropertyChanged("Extension"); }
    }

    public int Count
    {
        get { return this._Count; }
        set { this._Count = value; this.NotifyPropertyChanged("Count"); }
    }
    #endregion
}
