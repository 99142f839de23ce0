using System;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using Prototype;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

/// <summary>
/// Object for navigation bar
/// </summary>
public sealed class ApplicationItem : INotifyPropertyChanged
{
	#region Variables
	#endregion
	#region Properties
	private string itemId;
	private string appName;
	private string appNumber;
	private string category;
	private string subCategory;
	private string sectionCode;
	private string pathCode;
	private string rCode;
	private string path;
	private string pathDisplayText;
	private string navDisplayText;
	private bool isActive;
	private bool isExpanded;
	private string status;
	private bool isSelected;

	private AddressRuleSet ruleSet = null;
	#endregion
	#region Constructors
	/// <summary>
	/// Constructor
	/// </summary>
	public ApplicationItem()
	{
	}

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="node">node object</param>
	/// <param name="ruleSet">Lookup of display texts</param>
	public ApplicationItem(XmlNode node, AddressRuleSet ruleSet)
	{
		this.ruleSet = ruleSet;

		// Display texts are built at the end, so all four keys must be set first; a null key
		// throws at ToLower.
		SetPathCode(XMLQuery.GetAttribute(node, "RepoID"));
		Path = XMLQuery.GetAttribute(node, "RelPath");
		// bool.Parse throws unless the attribute is "true" or "false" in any case, so a missing
		// attribute fails the whole item.
		IsActive = bool.Parse(XMLQuery.GetAttribute(node, "IsActive"));

		// The IsObjectWrite attribute is stored in the expanded flag.
		SetExpanded(bool.Parse(XMLQuery.GetAttribute(node, "IsObjectWrite")));
		SetItemId(XMLQuery.GetAttribute(node, "AppID"));
		AppName = XMLQuery.GetAttribute(node, "AppName");
		AppNumber = XMLQuery.GetAttribute(node, "AppNumber");

		SetCategory(XMLQuery.GetAttribute(node, "PfID"));
		SetSubCategory(XMLQuery.GetAttribute(node, "ProdID"));
		SetSectionCode(XMLQuery.GetAttribute(node, "IndID"));

		RCode = XMLQuery.GetAttribute(node, "Region");

		string key1 = GetCategory().ToLower().Trim();
		string key2 = GetSubCategory().ToLower().Trim();
		string key3 = GetSectionCode().ToLower().Trim();
		string key4 = GetPathCode().ToLower().Trim();

		string display1 = "?";
		string display2 = "?";
		string display3 = "?";
		string displayPath = "?";

		// Lookups are by lower-cased, trimmed names; a missing name shows "?", e.g. "Orders - ? -
		// Detail".
		if (ruleSet.NavTextByNav1NameLower.ContainsKey(key1)) { display1 = ruleSet.NavTextByNav1NameLower[key1]; }
		if (ruleSet.NavTextByNav2NameLower.ContainsKey(key2)) { display2 = ruleSet.NavTextByNav2NameLower[key2]; }
		if (ruleSet.NavTextByNav3NameLower.ContainsKey(key3)) { display3 = ruleSet.NavTextByNav3NameLower[key3]; }
		NavDisplayText = display1 + " - " + display2 + " - " + display3;
		if (ruleSet.NavTextByAppNameLower.ContainsKey(key4)) { displayPath = ruleSet.NavTextByAppNameLower[key4]; }
		// Gives "[display]:=" plus the trimmed path, with "?" as display when the associated app
		// name is unknown.
		PathDisplayText = "[" + displayPath + "]:=" + PathOptions.PathTrim(Path);
	}

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="key">Key</param>
	/// <param name="path">Path</param>
	/// <param name="isActive">Is this active</param>
	/// <param name="name">Name</param>
	/// <param name="appName">App name</param>
	/// <param name="appNum">App number</param>
	/// <param name="bizProc">Biz proc</param>
	/// <param name="view">View</param>
	/// <param name="task">Task</param>
	/// <param name="assomAppName">Associated App</param>
	/// <param name="isMoveable">Is moveable</param>
	/// <param name="ruleSet">Lookup of display texts</param>
	public ApplicationItem(string key, string path, bool isActive, string name, string appName, string appNum, string bizProc, string view,
	string task, string assomAppName, bool isMoveable, AddressRuleSet ruleSet)
	{
		this.ruleSet = ruleSet;
		
		SetPathCode(key);
		Path = path;
		IsActive = isActive;
		SetExpanded(isMoveable);
		SetItemId(name);
		AppName = appName;
		AppNumber = appNum;

		SetCategory(bizProc);
		SetSubCategory(view);
		SetSectionCode(task);

		RCode = assomAppName;

		// Requires a non-null ruleSet and non-null category, sub-category, section and path codes.
		UpdateDisplayTexts();
	}
	#endregion
	#region INotifyPropertyChanged
	/// <summary>
	/// Notify property changed
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Raise on property changed
	/// </summary>
	/// <param name="stringPropertyName">Property name string</param>
	private void
	RaiseOnPropertyChanged(string stringPropertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(stringPropertyName));
		}
	}
	#endregion
	#region Set/Get Methods
	/// <summary>
	/// Is active
	/// </summary>
	public bool IsActive
	{
		get
		{
			return isActive;
		}
		set
		{
			isActive = value;
			RaiseOnPropertyChanged("IsActive");
		}
	}

	/// <summary>
	/// Is moveable
	/// </summary>
	/// <returns>Is moveable</returns>
	public bool GetExpanded()
	{
		return isExpanded;
	}

	/// <summary>
	/// Is moveable
	/// </summary>
	/// <param name="value">Flag</param>
	public void SetExpanded(bool value)
	{
		isExpanded = value;
		// Notifies under the name "IsMoveable", so bindings must use that name, not "Expanded".
		RaiseOnPropertyChanged("IsMoveable");
	}
	/// <summary>
	/// Is row selected
	/// </summary>
	public bool Selected
	{
		get
		{
			return isSelected;
		}
		set
		{
			isSelected = value;
			RaiseOnPropertyChanged("Selected");
		}
	}

	/// <summary>
	/// Get the action
	/// </summary>
	/// <returns>Action</returns>
	public string GetItemId()
	{
		return itemId;
	}

	/// <summary>
	/// Set the action
	/// </summary>
	/// <param name="value">Action</param>
	public void SetItemId(string value)
	{
		itemId = value;
	}

	/// <summary>
	/// RCode
	/// </summary>
	public string RCode
	{
		get
		{
			return rCode;
		}
		set
		{
			// Null is stored as empty and everything is upper-cased, so the getter never returns
			// null.
			rCode = value ?? string.Empty;
			rCode = rCode.ToUpper();
			RaiseOnPropertyChanged("RCode");
		}
	}

	/// <summary>
	/// Get the app name
	/// </summary>
	public string AppName
	{
		get
		{
			return appName;
		}
		set
		{
			appName = value;
			RaiseOnPropertyChanged("AppName");
		}
	}

	/// <summary>
	/// Get the app number
	/// </summary>
	public string AppNumber
	{
		get
		{
			return appNumber;
		}
		set
		{
			appNumber = value;
			RaiseOnPropertyChanged("AppNumber");
		}
	}

	/// <summary>
	/// Get the status
	/// </summary>
	public string Status
	{
		get
		{
			return status;
		}
		set
		{
			status = value;
			RaiseOnPropertyChanged("Status");
		}
	}

	/// <summary>
	/// Get the path
	/// </summary>
	public string Path
	{
		get
		{
			return path;
		}
		set
		{
			path = value;
			RaiseOnPropertyChanged("Path");
		}
	}

	/// <summary>
	/// Get the path display text
	/// </summary>
	public string PathDisplayText
	{
		get
		{
			return pathDisplayText;
		}
		set
		{
			pathDisplayText = value;
			RaiseOnPropertyChanged("PathDisplayText");
		}
	}

	/// <summary>
	/// Get the navigation display text
	/// </summary>
	public string NavDisplayText
	{
		get
		{
			return navDisplayText;
		}
		set
		{
			navDisplayText = value;
			RaiseOnPropertyChanged("NavDisplayText");
		}
	}
	/// <summary>
	/// Get the bizproc
	/// </summary>
	/// <returns>Bizproc</returns>
	public string GetCategory()
	{
		return category;
	}

	/// <summary>
	/// Set the bizproc
	/// </summary>
	/// <param name="value">Bizproc</param>
	public void SetCategory(string value)
	{
		category = value;
	}

	/// <summary>
	/// Get the view
	/// </summary>
	/// <returns>View</returns>
	public string GetSubCategory()
	{
		return subCategory;
	}

	/// <summary>
	/// Set the view
	/// </summary>
	/// <param name="value">View</param>
	public void SetSubCategory(string value)
	{
		subCategory = value;
	}

	/// <summary>
	/// Get the task
	/// </summary>
	/// <returns>Task</returns>
	public string GetSectionCode()
	{
		return sectionCode;
	}

	/// <summary>
	/// Set the task
	/// </summary>
	/// <param name="value">Task</param>
	public void SetSectionCode(string value)
	{
		sectionCode = value;
	}

	/// <summary>
	/// Get the associated app
	/// </summary>
	/// <returns>Associatied App</returns>
	public string GetPathCode()
	{
		return pathCode;
	}

	/// <summary>
	/// set the associated app
	/// </summary>
	/// <param name="value">Associated App</param>
	public void SetPathCode(string value)
	{
		pathCode = value;
	}

	/// <summary>
	/// Update navigation path text
	/// </summary>
	public void UpdateDisplayTexts()
	{
		// Call again after changing category, sub-category, section or path code, because those
		// setters do not refresh the texts.
		string key1 = GetCategory().ToLower().Trim();
		string key2 = GetSubCategory().ToLower().Trim();
		string key3 = GetSectionCode().ToLower().Trim();
		string key4 = GetPathCode().ToLower().Trim();

		string display1 = "?";
		string display2 = "?";
		string display3 = "?";
		string displayPath = "?";


		if (ruleSet.NavTextByNav1NameLower.ContainsKey(key1)) { display1 = ruleSet.NavTextByNav1NameLower[key1]; }
		if (ruleSet.NavTextByNav2NameLower.ContainsKey(key2)) { display2 = ruleSet.NavTextByNav2NameLower[key2]; }
		if (ruleSet.NavTextByNav3NameLower.ContainsKey(key3)) { display3 = ruleSet.NavTextByNav3NameLower[key3]; }
		NavDisplayText = display1 + " - " + display2 + " - " + display3;
		if (ruleSet.NavTextByAppNameLower.ContainsKey(key4)) { displayPath = ruleSet.NavTextByAppNameLower[key4]; }
		PathDisplayText = "[" + displayPath + "]:=" + PathOptions.PathTrim(Path);
	}
	#endregion
}
