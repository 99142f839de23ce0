/*
 * Holds a member's identifier, name and raw product list, and builds display text from that list.
 * It splits the list into keys and looks each one up in the master data's MemberNames map. Both
 * constructors store the master data first, because SetProdList rebuilds the text at once and
 * reads that map. The result is published through MemberProdListText, which raises
 * PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Prototype.Business.Model.Lib;

public sealed class MemberProduct : INotifyPropertyChanged
{
	private string identifier;

	private string name;

	private string prodList;

	private string memberProdListText;

	private AddressRuleSet masterData = null;

	public MemberProduct(XmlNode source, AddressRuleSet masterData)
	{
		// This has to come before SetProdList below, since that call reaches
		// masterData.MemberNames through UpdateMemberProdListText.
		this.masterData = masterData;
		SetIdentifier(XMLQuery.GetAttribute(source, StringTable.aip(-20669140)));
		this.Name = XMLQuery.GetAttribute(source, StringTable.aip(-20669167));
		SetProdList(XMLQuery.GetAttribute(source, StringTable.aip(-20677465)));
	}

	public MemberProduct(string ID, string name, string memberListText, AddressRuleSet masterData)
	{
		this.masterData = masterData;
		SetIdentifier(ID);
		this.Name = name;
		SetProdList(memberListText);
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private void OnPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public string GetProdList()
	{
		return prodList ?? string.Empty;
	}

	public void SetProdList(string value)
	{
		// A null list becomes empty and the list is lowercased, so lookups use lowercase keys.
		// Every call also recomputes MemberProdListText.
		prodList = value ?? string.Empty;
		prodList = prodList.ToLower();
		
		UpdateMemberProdListText();
	}

	public string MemberProdListText
	{
		get
		{
			return memberProdListText ?? string.Empty;
		}
		set
		{
			memberProdListText = value;
			OnPropertyChanged(StringTable.aip(-20677486));
		}
	}

	public string GetIdentifier()
	{
		return identifier;
	}

	public void SetIdentifier(string value)
	{
		identifier = value;
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
			OnPropertyChanged(StringTable.aip(-20654439));
		}
	}

	private void UpdateMemberProdListText()
	{
		string text = this.GetProdList().ToLower().Trim();
		// Commas and semicolons are both normalized to '|', and outer '|' are trimmed. For
		// example, ",A;b," becomes "a|b".
		text = text.Replace(',', '|');
		text = text.Replace(';', '|');
		text = text.Trim(new char[]
		{
			'|'
		});
		// The StringTable delimiter is added at both ends, and the text is then split on that same
		// delimiter.
		text = StringTable.aip(-20654842) + text.Trim() + StringTable.aip(-20654842);
		string text2 = string.Empty;
		List<string> list = TextOption.ParseStringComponentsFromDelimeter(text, StringTable.aip(-20654842), true);
		for (int i = 0; i < list.Count; i++)
		{
			string key = list[i];
			// Keys missing from MemberNames are skipped silently. Matches are appended in list
			// order, once per occurrence.
			if (this.masterData.MemberNames.ContainsKey(key))
			{
				string value = this.masterData.MemberNames[key];
				text2 = text2 + StringTable.aip(-20654643) + value;
			}
		}
		// Only ',' characters at either end are removed. If no key matched, the text stays empty.
		text2 = text2.Trim(new char[]
		{
			','
		});
		// Assigning through the property raises PropertyChanged, so bound views see the rebuilt
		// text.
		this.MemberProdListText = text2;
	}
}
