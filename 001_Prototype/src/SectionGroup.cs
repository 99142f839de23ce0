using System;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using Prototype;
using Prototype.Business.Model.Lib;

/// <summary>
/// Object for view window
/// </summary>
public sealed class SectionGroup : INotifyPropertyChanged
{
	#region Variables
	private string sectionId;
	private string groupName;
	private string sectionNames;
	private string sectionText;
	private string description;
	#endregion
	#region Properties
	private AddressRuleSet ruleSet = null;
	#endregion
	#region Constructors
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="node">node object</param>
	/// <param name="ruleSet">Lookup of section texts</param>
	public SectionGroup(XmlNode node, AddressRuleSet ruleSet)
	{
		// Must be assigned before SetSectionNames, which builds the section text from ruleSet.
		this.ruleSet = ruleSet;

		SetSectionId(XMLQuery.GetAttribute(node, "AssomAppName"));
		GroupName = XMLQuery.GetAttribute(node, "GroupName");
		Description = XMLQuery.GetAttribute(node, "Description");
		SetSectionNames(XMLQuery.GetAttribute(node, "SectionKey"));
	}

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="key">Key</param>
	/// <param name="group">Group</param>
	/// <param name="desc">Description</param>
	/// <param name="panes">Panes list</param>
	/// <param name="ruleSet">Lookup of section texts</param>
	public SectionGroup(string key, string group, string desc, string panes, AddressRuleSet ruleSet)
	{
		this.ruleSet = ruleSet;

		SetSectionId(key);
		GroupName = group;
		Description = desc;
		SetSectionNames(panes);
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
	/// Get the panes
	/// </summary>
	/// <returns>Panes</returns>
	public string GetSectionNames()
	{
		return sectionNames;
	}

	/// <summary>
	/// Set  the panes
	/// </summary>
	/// <param name="value">Panes</param>
	public void SetSectionNames(string value)
	{
		sectionNames = value;
		RaiseOnPropertyChanged("SectionKey");
		// Recomputes the summary on every set, so a null value throws at ToLower.
		UpdateSectionText();
	}

	/// <summary>
	/// Get the section text
	/// </summary>
	public string SectionText
	{
		get
		{
			return sectionText;
		}
		set
		{
			sectionText = value;
			RaiseOnPropertyChanged("SectionText");
		}
	}

	/// <summary>
	/// Get the key
	/// </summary>
	/// <returns>Key</returns>
	public string GetSectionId()
	{
		return sectionId;
	}

	/// <summary>
	/// Set the key
	/// </summary>
	/// <param name="value">Key</param>
	public void SetSectionId(string value)
	{
		sectionId = value;
	}

	/// <summary>
	/// Get the group
	/// </summary>
	public string GroupName
	{
		get
		{
			return groupName;
		}
		set
		{
			groupName = value;
			RaiseOnPropertyChanged("GroupName");
		}
	}

	/// <summary>
	/// Get the description
	/// </summary>
	public string Description
	{
		get
		{
			return description;
		}
		set
		{
			description = value;
			RaiseOnPropertyChanged("Description");
		}
	}

	/// <summary>
	/// Update the panes text
	/// </summary>
	private void UpdateSectionText()
	{
		string panes = GetSectionNames().ToLower().Trim();
		// Normalises separators, e.g. " A, b;c " becomes "|a|b|c|"; empty segments are dropped
		// when parsed.
		panes = panes.Replace(',', '|');
		panes = panes.Replace(';', '|');
		panes = panes.Trim('|');
		panes = "|" + panes.Trim() + "|";

		int ok = 0;
		string results = string.Empty;

		List<string> segs = TextOption.ParseStringComponentsFromDelimeter(panes, "|", true);
		for (int i = 0; i < segs.Count; i++)
		{
			string key = segs[i];
			if (ruleSet.PanesById.ContainsKey(key))
			{
				string val = ruleSet.PanesById[key];
				// Builds ", x, y"; Trim(',') removes only the leading comma, so the text keeps a
				// leading space.
				results = results + ", " + val;
				ok++;
			}
		}
		
		results = results.Trim(',');
		// No known key gives "None defined."; a match count equal to the full pane collection
		// gives the summary text.
		if (results.Length <= 0)
		{
			results = "None defined.";
		}
		else if (ok == ruleSet.PaneKeyTextCollection().Count)
		{
			results = "All sections defined.";
		}
		
		SectionText = results;
	}
	#endregion
}
