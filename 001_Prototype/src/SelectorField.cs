/*
 * Two bindable item types built directly from XML attributes. CriteriaItem keeps a filter key, its
 * text, a selected flag and the source node. FavouriteItem copies key, name, application and
 * submission attributes into fields and builds a display string from the application name and
 * number. Only some of their properties raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Xml;

internal sealed class CriteriaItem : INotifyPropertyChanged 
{

    public event PropertyChangedEventHandler PropertyChanged;

    private string _Text;
    private string _Key;
    private bool _isSelected;
    private XmlNode _Node;



    /// <summary>
    /// A new criterion starts out selected. FilterKey becomes the source id and Text becomes the
    /// displayed text; the node is kept and returned by GetNode.
    /// </summary>
    public CriteriaItem(XmlNode node)
    {
        IsSelected = true;
        
            SetSourceId(Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, "FilterKey"));
       
            Text = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, "Text");
        
        SetNode(node);
    }


    private void NotifyPropertyChanged(String propertyName)
    {
        if (PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public XmlNode GetNode()
    {
        return _Node;
    }

    public void SetNode(XmlNode value)
    {
        _Node = value;
    }

    public String GetSourceId()
    {
        return _Key;
    }

    public void SetSourceId(String value)
    {
        _Key = value;
    }



    public String Text
    {
        get { return _Text; }
        set { _Text = value; NotifyPropertyChanged("Text"); }
    }

    /// <summary>
    /// Every assignment notifies, including the one the constructor makes before any listener
    /// exists.
    /// </summary>
    public bool IsSelected
    {
        get { return _isSelected; }
        set { _isSelected = value; NotifyPropertyChanged("IsSelected"); }
    }
}

public sealed class FavouriteItem : INotifyPropertyChanged 
{
    public event PropertyChangedEventHandler PropertyChanged;

    private string _KeyName;
    private string _AppName;
    private string _AppNumber;
    private string _Region;
    private string _SubNum;
    private string _FavouriteName;
    private string _Key;

    /// <summary>
    /// Attribute names differ from the member names: Key goes to GetTitle, KeyName to
    /// GetIdentifier, AppNum to AppNumber and RegCode to Region. None of these assignments notifies
    /// except FavouriteName, and that one has no listener yet.
    /// </summary>
    public FavouriteItem(XmlNode node)
    {
        SetTitle(Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, "Key"));
        
           SetIdentifier(Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, "KeyName"));
        
        AppName = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, "AppName");
        AppNumber = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, "AppNum");
        Region = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, "RegCode");
        SubNum = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, "SubNum");
        FavouriteName = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(node, "FavouriteName");
    }


    private void NotifyPropertyChanged(String propertyName)
    {
        if (PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }


    public String GetTitle()
    {
        return _Key;
    }

    public void SetTitle(String value)
    {
        _Key = value;
    }

    public String FavouriteName
    {
        get { return _FavouriteName; }
        set { _FavouriteName = value; NotifyPropertyChanged("FavouriteName"); }
    }

    public String GetIdentifier()
    {
        return _KeyName;
    }

    public void SetIdentifier(String value)
    {
        _KeyName = value;
    }


    /// <summary>
    /// AppName, AppNumber, Region and SubNum do not notify, so later changes to them reach no
    /// binding.
    /// </summary>
    public String AppName
    {
        get { return _AppName; }
        set { _AppName = value; }
    }

    public String AppNumber
    {
        get { return _AppNumber; }
        set { _AppNumber = value; }
    }

    public String Region
    {
        get { return _Region; }
        set { _Region = value; }
    }

    public String SubNum
    {
        get { return _SubNum; }
        set { _SubNum = value; }
    }

    /// <summary>
    /// Computed on each read: AppName "Alpha" and AppNum "12" give "Alpha - 12", and a null part
    /// becomes empty, giving " - 12". It raises no change of its own when either part changes.
    /// </summary>
    public string AppDisplayName
    {
        get
        {
            return _AppName + " - " + _AppNumber;
        }

    }




   
    
}
