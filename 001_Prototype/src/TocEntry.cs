/*
 * Holds a table-of-contents entry with a title, a link target, a section and a serial number. Each
 * property setter raises PropertyChanged. The constructor assigns through the setters but leaves
 * SerialNum at 0 until it is set.
 */
using System.ComponentModel;

public sealed class TocEntry : INotifyPropertyChanged
{
	private string title;

	private string href;

	private string section;

	private int serialNum;

	public TocEntry(string title, string href, string section)
	{
		// These go through the setters, but no handler can be attached yet, so construction raises
		// no events.
		this.Title = title;
		this.Href = href;
		this.Section = section;
	}

	public event PropertyChangedEventHandler PropertyChanged;
	public int SerialNum
	{
		get
		{
			return serialNum;
		}
		set
		{
			serialNum = value;
			OnPropertyChanged(StringTable.aip(-20678212));
		}
	}
	public string Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
			OnPropertyChanged(StringTable.aip(-20678228));
		}
	}
	public string Href
	{
		get
		{
			return href;
		}
		set
		{
			href = value;
			OnPropertyChanged(StringTable.aip(-20678256));
		}
	}
	public string Section
	{
		get
		{
			return section;
		}
		set
		{
			section = value;
			OnPropertyChanged(StringTable.aip(-20678245));
		}
	}

	/// <summary>
	/// Raises the event only when subscribers exist.
	/// </summary>
	private void OnPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
