using System.ComponentModel;

/// <summary>
/// One attribute shown in a list or grid: its key, its display name, its value (shown in drop
/// down lists as the description), and whether it is selected.
/// </summary>
public sealed class AttributeRow : INotifyPropertyChanged
{
	private string _AttValue;
	private bool _IsSelected;

	public event PropertyChangedEventHandler PropertyChanged;

	public AttributeRow(string key, string name, string value)
	{
		AttKey = key;
		AttName = name;
		_AttValue = value;
	}

	public string AttKey { get; set; }

	public string AttName { get; set; }

	public string AttValue
	{
		get { return _AttValue; }
		set { _AttValue = value; NotifyPropertyChanged("AttValue"); }
	}

	public string DescForDropDownList
	{
		get { return _AttValue; }
	}

	public bool IsSelected
	{
		get { return _IsSelected; }
		set { _IsSelected = value; NotifyPropertyChanged("IsSelected"); }
	}

	private void NotifyPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
