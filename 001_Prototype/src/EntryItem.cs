/*
 * A bindable record of eleven string slots, each read and written through its own pair of get and
 * set methods; every setter stores the value and then raises PropertyChanged.
 */
using System;
using System.ComponentModel;

public sealed class EntryItem : INotifyPropertyChanged
{
    #region Property

    /// <summary>
    /// Has no subscribers until a consumer attaches one; NotifyPropertyChanged checks for null, so
    /// the setters work without any.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    private string _Value1;
    private string _Value2;
    private string _Value3;
    private string _Value4;
    private string _Value5;
    private string _Value6;
    private string _Value7;
    private string _Value8;
    private string _Value9;
    private string _Value10;
    private string _Value11;

    #endregion

    /// <summary>
    /// Creates an empty record; every slot stays null until its setter is called.
    /// </summary>
    public EntryItem()
    {

    }

    /// <summary>
    /// Passes on whatever name the setter supplies. Each setter here passes its backing field's
    /// name, such as "_Value1", so a listener must compare against that exact string.
    /// </summary>
    private void NotifyPropertyChanged(String propertyName)
    {
        if (PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public string GetValue1()
    {
        return _Value1;
    }

    /// <summary>
    /// Stores the value without any check, so null or empty values are kept as given, and raises
    /// the notification even when the value is unchanged.
    /// </summary>
    public void SetValue1(string value)
    {
        _Value1 = value;
        NotifyPropertyChanged("_Value1");
    }

    public string GetValue2()
    {
        return _Value2;
    }

    public void SetValue2(string value)
    {
        _Value2 = value;
        NotifyPropertyChanged("_Value2");
    }

    public string GetValue3()
    {
        return _Value3;
    }

    public void SetValue3(string value)
    {
        _Value3 = value;
        NotifyPropertyChanged("_Value3");
    }

    public string GetValue4()
    {
        return _Value4;
    }

    public void SetValue4(string value)
    {
        _Value4 = value;
        NotifyPropertyChanged("_Value4");
    }

    public string GetValue5()
    {
        return _Value5;
    }

    public void SetValue5(string value)
    {
        _Value5 = value;
        NotifyPropertyChanged("_Value5");
    }

    public string GetValue6()
    {
        return _Value6;
    }

    public void SetValue6(string value)
    {
        _Value6 = value;
        NotifyPropertyChanged("_Value6");
    }

    public string GetValue7()
    {
        return _Value7;
    }

    public void SetValue7(string value)
    {
        _Value7 = value;
        NotifyPropertyChanged("_Value7");
    }

    public string GetValue8()
    {
        return _Value8;
    }

    public void SetValue8(string value)
    {
        _Value8 = value;
        NotifyPropertyChanged("_Value8");
    }

    public string GetValue9()
    {
        return _Value9;
    }

    public void SetValue9(string value)
    {
        _Value9 = value;
        NotifyPropertyChanged("_Value9");
    }

    public string GetValue10()
    {
        return _Value10;
    }

    public void SetValue10(string value)
    {
        _Value10 = value;
        NotifyPropertyChanged("_Value10");
    }

    public string GetValue11()
    {
        return _Value11;
    }

    /// <summary>
    /// The last slot follows the same pattern, with the notification name "_Value11".
    /// </summary>
    public void SetValue11(string value)
    {
        _Value11 = value;
        NotifyPropertyChanged("_Value11");
    }
}
