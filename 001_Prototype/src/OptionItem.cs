using System;
using System.Xml;
using Prototype.Business.Model.Lib;

/// <summary>
/// Object for picklist item
/// </summary>
public sealed class OptionItem : System.ComponentModel.INotifyPropertyChanged
{
  #region Variables
  private string key;
  private string text;
  private int order;
  #endregion
  #region Constructors
  /// <summary>
  /// Constructor
  /// </summary>
  /// <param name="node">xml node</param>
  public OptionItem(XmlNode node)
  {
    // Key and Text come from the Key and Text attributes, and the order comes from Num.
    Key = XMLQuery.GetAttribute(node, "Key");
    Text = XMLQuery.GetAttribute(node, "Text");
    // int.Parse throws on a missing or non-numeric Num, so the item is not created.
    SetOrder(int.Parse(XMLQuery.GetAttribute(node,"Num")));
  }
  #endregion
  #region INotifyPropertyChanged
  /// <summary>
  /// Notify property changed
  /// </summary>
  public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

  /// <summary>
  /// Invoke property changed
  /// </summary>
  /// <param name="stringPropertyName">String</param>
  private void
  RaiseOnPropertyChanged(string stringPropertyName)
  {
    if (PropertyChanged != null)
    {
      PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(stringPropertyName));
    }
  }
  #endregion
  #region Set/Get Methods

  /// <summary>
  /// Get the num
  /// </summary>
  /// <returns>Num</returns>
  public int GetOrder()
  {
    return order;
  }

  /// <summary>
  /// Set the num
  /// </summary>
  /// <param name="value">Num</param>
  public void SetOrder(int value)
  {
    order = value;
  }

  /// <summary>
  /// Get or set the key
  /// </summary>
  public string Key
  {
    get
    {
      return key;
    }
    set
    {
      // Unlike Text, changing Key raises no notification, so bound views do not refresh it.
      key = value;
    }
  }

  /// <summary>
  /// Get or set the text
  /// </summary>
  public string Text
  {
    get
    {
      return text;
    }
    set
    {
      text = value;
      RaiseOnPropertyChanged("Text");
    }
  }
  #endregion
}
