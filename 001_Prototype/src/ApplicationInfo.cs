/*
 * Holds one application's identity and submission details, copied once from the attributes of an
 * XML node in the constructor. Every value is a plain string except the submission timestamp. That
 * timestamp is converted to local time only when its attribute is non-empty, and otherwise stays
 * null. None of the setters raise change notifications, so a bound view sees only the values
 * present at construction.
 */
using System;
using System.Xml;
using Prototype.Model;
using Prototype.Business.Model.Lib;
using System.Windows;

// -----------------------------------------------------
// Application Model
// -----------------------------------------------------
sealed class ApplicationInfo
{
    #region Constructor
    //----------------------------------------------------
    // Put the XML Parameter into the constructor
    // Description: Creates an object with initialized data
    //----------------------------------------------------
    public ApplicationInfo(XmlNode xml)
    {
        // From xml
        SetAppId(XMLQuery.GetAttribute(xml, Shared.PropAppID));
        AppName = XMLQuery.GetAttribute(xml, Shared.PropAppName);
        AppNumber = XMLQuery.GetAttribute(xml, Shared.PropAppNumber);
        Region = XMLQuery.GetAttribute(xml, Shared.PropRegion);
        SubNum = XMLQuery.GetAttribute(xml, Shared.PropSubNum);
        // Cleared first so that a missing or empty date attribute leaves TimeStamp null rather
        // than a parsed value.
        TimeStamp = null;
        string ddate = XMLQuery.GetAttribute(xml, Shared.PropSubDate);
        // Only a non-empty date attribute is parsed; for empty text the null set just above is
        // kept.
        if (TextOption.IsEmpty(ddate) == false)
        {
            // Convert the stored timestamp into local time
            this.TimeStamp = TextOption.ParseTimeStampFromStringToLocalDS(ddate);
        }
    }
    #endregion Constructor
    #region Properties
    private string appid;
    /// <summary>
    /// The id is exposed through a get/set method pair rather than a property, so unlike AppName it
    /// cannot be the target of a data binding.
    /// </summary>
    public string GetAppId()
    {
        return appid;
    }
    public void SetAppId(string value)
    {
        appid = value;
    }
    private string appname;
    public string AppName 
    { 
        get { return appname; }
        set { appname = value; }
    }
    // Application or Product / Project Number
    private string appno;
    public string AppNumber
    {
        get { return appno; }
        set { appno = value; }
    }
    private string region;
    public string Region
    {
        get { return region; }
        set { region = value; }
    }
    // Submission Number
    private string subnumber;
    public string SubNum
    {
        get { return subnumber; }
        set { subnumber = value; }
    }
    // Date of the submission
     private System.Nullable<DateTime> timestamp;
     public System.Nullable<DateTime> TimeStamp
     {
         get { return timestamp; }
         set { timestamp = value; }
     }
    #endregion Properties
}
