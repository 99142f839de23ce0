/*
 * Pairs a value with a display name, either read from two attributes of an XML node or passed in
 * directly. Only a change to the name raises PropertyChanged.
 */
using System.ComponentModel;
using System.Xml;
using Prototype.Business.Model.Lib;

public sealed class NamedItem : INotifyPropertyChanged
{
	private string value;

	private string name;

	private AddressRuleSet masterData = null;

	public NamedItem(XmlNode source, AddressRuleSet masterData)
	{
		this.masterData = masterData;
		SetValue(XMLQuery.GetAttribute(source, StringTable.aip(-20668970)));
		Name = XMLQuery.GetAttribute(source, StringTable.aip(-20668966));
	}

	public NamedItem(string ID, string name, AddressRuleSet masterData)
	{
		this.masterData = masterData;
		// Setting the value raises no notification. The Name assignment does, but no handler can
		// be attached yet during construction.
		SetValue(ID);
		Name = name;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private void OnPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public string GetValue()
	{
		return value;
	}

	public void SetValue(string value)
	{
		this.value = value;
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
}
