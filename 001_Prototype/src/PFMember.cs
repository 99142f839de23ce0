/*
 * Holds a member's identifier, name and raw list text, and builds display text from that list. It
 * works like MemberProduct, except that each key is looked up in the master data's NamedItemNames
 * map. Both constructors store the master data before calling SetProdList, because that call
 * rebuilds MemberPFListText at once and reads the map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Prototype.Business.Model.Lib;

public sealed class PFMember : INotifyPropertyChanged
{
	private string identifier;

	private string name;

	private string prodList;

	private string memberPFListText;

	private AddressRuleSet masterData = null;

	public PFMember(XmlNode source, AddressRuleSet masterData)
	{
		// This must precede SetProdList, which reaches masterData.NamedItemNames through
		// UpdateMemberPFListText.
		this.masterData = masterData;
		SetIdentifier(XMLQuery.GetAttribute(source, StringTable.aip(-20668757)));
		Name = XMLQuery.GetAttribute(source, StringTable.aip(-20668775));
		SetProdList(XMLQuery.GetAttribute(source, StringTable.aip(-20677493)));
	}

	public PFMember(string ID, string name, string pfListText, AddressRuleSet masterData)
	{
		this.masterData = masterData;
		SetIdentifier(ID);
		Name = name;
		SetProdList(pfListText);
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
		// A null list becomes empty and the list is lowercased. Each call recomputes the display
		// text.
		prodList = value ?? string.Empty;
		prodList = prodList.ToLower();
		
		UpdateMemberPFListText();
	}

	public string MemberPFListText
	{
		get
		{
			return memberPFListText ?? string.Empty;
		}
		set
		{
			memberPFListText = value;
			OnPropertyChanged(StringTable.aip(-20677404));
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

	private void UpdateMemberPFListText()
	{
		string text = this.GetProdList().ToLower().Trim();
		// For example, " A,B;c " becomes "a|b|c" after lowercasing, trimming and normalizing both
		// separators to '|'.
		text = text.Replace(',', '|');
		text = text.Replace(';', '|');
		text = text.Trim(new char[]
		{
			'|'
		});
		// The StringTable delimiter is wrapped around the text before it is split on that same
		// delimiter.
		text = StringTable.aip(-20654842) + text.Trim() + StringTable.aip(-20654842);
		string text2 = string.Empty;
		List<string> list = TextOption.ParseStringComponentsFromDelimeter(text, StringTable.aip(-20654842), true);
		for (int i = 0; i < list.Count; i++)
		{
			string key = list[i];
			// Keys absent from NamedItemNames are dropped without error, and repeated keys are
			// added once per occurrence.
			if (this.masterData.NamedItemNames.ContainsKey(key))
			{
				string value = this.masterData.NamedItemNames[key];
				text2 = text2 + StringTable.aip(-20654643) + value;
			}
		}
		// Strips ',' from both ends only. The text is empty when nothing matched.
		text2 = text2.Trim(new char[]
		{
			','
		});
		// Going through the property raises PropertyChanged for bound views.
		this.MemberPFListText = text2;
	}
}
