/*
 * Groups attribute rows under a title, in four separate observable lists named primary, secondary,
 * tertiary and extra. The constructor creates the lists empty, and they are exposed through get
 * and set methods rather than properties. The set methods swap the whole list without raising any
 * event; only the title setter raises PropertyChanged, under the name Title. Changes inside a list
 * are reported by the ObservableCollection itself.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

/// <summary>
/// Represents a titled group of attribute rows.
/// </summary>
public sealed class SectionGroup2 : INotifyPropertyChanged
{
    #region Events

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Fields

    string _Title;
    ObservableCollection<AttributeRow> _PrimaryEntries = null;
    ObservableCollection<AttributeRow> _SecondaryEntries = null;
    ObservableCollection<AttributeRow> _TertiaryEntries = null;
    ObservableCollection<AttributeRow> _ExtraEntries = null;

    #endregion

    #region Constructor

    /// <summary>
    /// Because all four lists are created here, each getter returns a usable empty list until a
    /// setter supplies another one. The title stays null until SetTitle is called.
    /// </summary>
    public SectionGroup2()
    {
        this._PrimaryEntries = new ObservableCollection<AttributeRow>();
        this._SecondaryEntries = new ObservableCollection<AttributeRow>();
        this._TertiaryEntries = new ObservableCollection<AttributeRow>();
        this._ExtraEntries = new ObservableCollection<AttributeRow>();
    }

    #endregion

    #region Methods

    public ObservableCollection<AttributeRow> GetPrimaryEntries()
    {
        return this._PrimaryEntries;
    }
    /// <summary>
    /// Only the reference is replaced and no event is raised, so anyone still holding the old list
    /// keeps that instance. The same holds for the other three set methods.
    /// </summary>
    public void SetPrimaryEntries(ObservableCollection<AttributeRow> paramM)
    {
        this._PrimaryEntries = paramM;
    }
    public ObservableCollection<AttributeRow> GetSecondaryEntries()
    {
        return this._SecondaryEntries;
    }
    public void SetSecondaryEntries(ObservableCollection<AttributeRow> paramM)
    {
        this._SecondaryEntries = paramM;
    }
    public ObservableCollection<AttributeRow> GetTertiaryEntries()
    {
        return this._TertiaryEntries;
    }
    public void SetTertiaryEntries(ObservableCollection<AttributeRow> paramM)
    {
        this._TertiaryEntries = paramM;
    }
    public ObservableCollection<AttributeRow> GetExtraEntries()
    {
        return this._ExtraEntries;
    }
    public void SetExtraEntries(ObservableCollection<AttributeRow> paramM)
    {
        this._ExtraEntries = paramM;
    }
    public string GetTitle()
    {
        return this._Title;
    }
    public void SetTitle(string paramM)
    {
        this._Title = paramM;
        this.NotifyPropertyChanged("Title");
    }

    #endregion

    private void NotifyPropertyChanged(String info)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
