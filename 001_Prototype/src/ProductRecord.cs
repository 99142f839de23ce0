/*
 * Holds a product record of twelve string fields, each exposed through a Get/Set method pair.
 * There is no constructor, so every field starts null until its setter runs. Each setter stores
 * the value and then raises PropertyChanged with a name taken from StringTable. A bound view is
 * told of every assignment, including one that repeats the current value.
 */
using System.ComponentModel;

public sealed class ProductRecord : INotifyPropertyChanged
{
	/// <summary>
	/// All twelve fields default to null, and no getter substitutes an empty string, so callers
	/// must handle null.
	/// </summary>
	private string code;
	private string label;
	private string description;
	private string unit;
	private string category;
	private string region;
	private string owner;
	private string version;
	private string status;
	private string notes;
	private string comment;
	private string tag;

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Raises the event only when a handler is attached; with none, setters simply store values.
	/// </summary>
	private void OnPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public string GetCode()
	{
		return code;
	}

	/// <summary>
	/// The value is stored before notifying, so a handler that reads GetCode during the event sees
	/// the new code.
	/// </summary>
	public void SetCode(string value)
	{
		code = value;
		OnPropertyChanged(StringTable.aip(-20683633));
	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
		OnPropertyChanged(StringTable.aip(-20683528));
	}

	public string GetDescription()
	{
		return description;
	}

	public void SetDescription(string value)
	{
		description = value;
		OnPropertyChanged(StringTable.aip(-20683543));
	}

	public string GetUnit()
	{
		return unit;
	}

	public void SetUnit(string value)
	{
		unit = value;
		OnPropertyChanged(StringTable.aip(-20683557));
	}

	public string GetCategory()
	{
		return category;
	}

	public void SetCategory(string value)
	{
		category = value;
		OnPropertyChanged(StringTable.aip(-20683467));
	}

	public string GetRegion()
	{
		return region;
	}

	public void SetRegion(string value)
	{
		region = value;
		OnPropertyChanged(StringTable.aip(-20683487));
	}

	public string GetOwner()
	{
		return owner;
	}

	public void SetOwner(string value)
	{
		owner = value;
		OnPropertyChanged(StringTable.aip(-20683491));
	}

	public string GetVersion()
	{
		return version;
	}

	public void SetVersion(string value)
	{
		version = value;
		OnPropertyChanged(StringTable.aip(-20683403));
	}

	public string GetStatus()
	{
		return status;
	}

	public void SetStatus(string value)
	{
		status = value;
		OnPropertyChanged(StringTable.aip(-20683424));
	}

	public string GetNotes()
	{
		return notes;
	}

	public void SetNotes(string value)
	{
		notes = value;
		OnPropertyChanged(StringTable.aip(-20678467));
	}

	public string GetComment()
	{
		return comment;
	}

	public void SetComment(string value)
	{
		comment = value;
		OnPropertyChanged(StringTable.aip(-20683414));
	}

	public string GetTag()
	{
		return tag;
	}

	public void SetTag(string value)
	{
		tag = value;
		OnPropertyChanged(StringTable.aip(-20683429));
	}
}
