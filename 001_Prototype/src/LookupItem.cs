/*
 * A bindable pair of key and text that can also hold an extra display string and an XML node; only
 * changes to Key and Text raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Xml;

public sealed class LookupItem : INotifyPropertyChanged
{
    private string _Key;
    private string _Text;
    private string _DisplayName;
    private XmlNode _Node;

    public LookupItem() { }
    /// <summary>
    /// Sets Key and Text through their property setters, and sets DisplayName through SetExtraText,
    /// which stores it as the extra text without notifying.
    /// </summary>
    public LookupItem(string DisplayName, string Key, string Text)
    {
        this.Key = Key;
        SetExtraText(DisplayName);
        this.Text = Text;
    }



    public event PropertyChangedEventHandler PropertyChanged;

    public XmlNode GetNode()
    {
        return _Node;
    }

    public void SetNode(XmlNode value)
    {
        _Node = value;
    }

    public String GetExtraText()
    {
        return _DisplayName;
    }

    public void SetExtraText(String value)
    {
        _DisplayName = value;
    }

    public String Key
    {
        get 
        {
            return _Key;
        }
        set 
        {
            _Key = value; 
            NotifyPropertyChanged("Key");
        }
    }

    public String Text
    {
        get 
        {
            return _Text;
        }
        set 
        {
            _Text = value;
            NotifyPropertyChanged("Text");
        }
    }

    public String GetText()
    {
        return _Text;
    }
    
    /// <summary>
    /// Writes the same field as the Text property and raises the same "Text" notification, so
    /// either path refreshes a binding on Text.
    /// </summary>
    public void SetText(String value)
    {
        _Text = value;
        NotifyPropertyChanged("Text");
    }

    private void NotifyPropertyChanged(String propertyName)
    {
        if (PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
