/*
 * A bindable record of five strings, reached through GetFirst to GetFifth and the matching
 * setters; each setter stores its value and raises PropertyChanged.
 */
using System;
using System.ComponentModel;

public sealed class GalenicItem : INotifyPropertyChanged // Class created for MVVM binding
{
    #region Property

    public event PropertyChangedEventHandler PropertyChanged;

    private string _UserName;
    private string _EmailAddress;
    private string _CompanyName;
    private string _Role;
    private string _UPN;

    #endregion
    
     

     #region"************************** CONSTRUCTOR ****************************************************" 

     /// <summary>                                                         
     /// Default Constructor                                                             
     /// </summary>
     public GalenicItem()
     {
            
     }

     #endregion
     #region"************************** PROPERTIES ****************************************************" 

     /// <summary>
     /// With no subscribers attached, the setters only store their values.
     /// </summary>
     private void NotifyPropertyChanged(String propertyName)
     {
         if (PropertyChanged != null)
         {
             this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
         }
     }

     /// <summary>
     /// The ordinal accessors map onto the fields in declaration order: First to _UserName, Second
     /// to _EmailAddress, Third to _CompanyName, Fourth to _Role and Fifth to _UPN.
     /// </summary>
     public string GetFirst()
     {
         return _UserName;
     }

     /// <summary>
     /// The event carries the field name, here "_UserName", rather than the method name, and fires
     /// even when the value is unchanged.
     /// </summary>
     public void SetFirst(string value)
     {
         _UserName = value;
         NotifyPropertyChanged("_UserName");
     }

     public string GetSecond()
     {
         return _EmailAddress;
     }

     public void SetSecond(string value)
     {
         _EmailAddress = value;
         NotifyPropertyChanged("_EmailAddress");
     }

     public string GetThird()
     {
         return _CompanyName;
     }

     public void SetThird(string value)
     {
         _CompanyName = value;
         NotifyPropertyChanged("_CompanyName");
     }

     public string GetFourth()
     {
         return _Role;
     }

     public void SetFourth(string value)
     {
         _Role = value;
         NotifyPropertyChanged("_Role");
     }

     public string GetFifth()
     {
         return _UPN;
     }

     /// <summary>
     /// The last field follows the same pattern, with the notification name "_UPN".
     /// </summary>
     public void SetFifth(string value)
     {
         _UPN = value;
         NotifyPropertyChanged("_UPN");
     }

     #endregion

    
}
