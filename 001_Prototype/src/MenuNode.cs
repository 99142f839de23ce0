/*
 * Holds one node of a menu tree: a set of string fields, a selection flag and an optional list of
 * child nodes. Most fields use Get/Set method pairs, and the setters raise PropertyChanged with a
 * name from StringTable. The id setter and the children setter raise no notification. Nothing is
 * set at construction, so every string starts null, Selected starts false and children starts
 * null.
 */
using System.Collections.Generic;
using System.ComponentModel;

public sealed class MenuNode : INotifyPropertyChanged
{
	private string id;

	private string title;

	private string path;

	private string link;

	private string icon;

	private string order;

	private string excipientName;

	private string level;

	private string source;

	private string group;

	private string target;

	private string flags;

	private string note;

	private bool selected = false;

	/// <summary>
	/// Stays null until SetChildren runs, so callers of GetChildren must handle null. The list
	/// passed in is stored as the same reference.
	/// </summary>
	private List<MenuNode> children = null;

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Fires only when at least one handler is attached; otherwise a setter just stores its value.
	/// </summary>
	private void OnPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public List<MenuNode> GetChildren()
	{
		return children;
	}

	/// <summary>
	/// Replacing the child list raises no PropertyChanged, so a view bound to this node is not told
	/// about new children this way.
	/// </summary>
	public void SetChildren(List<MenuNode> value)
	{
		children = value;
	}

	public bool Selected
	{
		get
		{
			return selected;
		}
		// Notifies on every assignment, including one that sets the same value again.
		set
		{
			selected = value;
			OnPropertyChanged(StringTable.aip(-20684182));
		}
	}

	public string GetId()
	{
		return id;
	}

	/// <summary>
	/// The id is stored without notification, unlike the other string setters.
	/// </summary>
	public void SetId(string value)
	{
		id = value;
	}
	public string GetPath()
	{
		return path;
	}
	public void SetPath(string value)
	{
		path = value;
		OnPropertyChanged(StringTable.aip(-20678489));
	}
	public string GetTitle()
	{
		return title;
	}
	public void SetTitle(string value)
	{
		title = value;
		OnPropertyChanged(StringTable.aip(-20678511));
	}
	public string GetLink()
	{
		return link;
	}
	public void SetLink(string value)
	{
		link = value;
		OnPropertyChanged(StringTable.aip(-20678525));
	}
	public string GetIcon()
	{
		return icon;
	}
	public void SetIcon(string value)
	{
		icon = value;
		OnPropertyChanged(StringTable.aip(-20678404));
	}
	public string GetOrder()
	{
		return order;
	}
	public void SetOrder(string value)
	{
		order = value;
		OnPropertyChanged(StringTable.aip(-20678417));
	}
	public string GetLevel()
	{
		return level;
	}
	public void SetLevel(string value)
	{
		level = value;
		OnPropertyChanged(StringTable.aip(-20678433));
	}
	/// <summary>
	/// Unlike the neighbouring fields, this one is exposed as a property with a getter and setter,
	/// so a property-name binding can read it directly.
	/// </summary>
	public string ExcipientName
	{
		get
		{
			return excipientName;
		}
		set
		{
			excipientName = value;
			OnPropertyChanged(StringTable.aip(-20678348));
		}
	}
	public string GetGroup()
	{
		return group;
	}
	public void SetGroup(string value)
	{
		group = value;
		OnPropertyChanged(StringTable.aip(-20678368));
	}
	public string GetTarget()
	{
		return target;
	}
	public void SetTarget(string value)
	{
		target = value;
		OnPropertyChanged(StringTable.aip(-20678372));
	}
	public string GetFlags()
	{
		return flags;
	}
	public void SetFlags(string value)
	{
		flags = value;
		OnPropertyChanged(StringTable.aip(-20678390));
	}
	public string GetNote()
	{
		return note;
	}
	public void SetNote(string value)
	{
		note = value;
		OnPropertyChanged(StringTable.aip(-20678303));
	}
	public string GetSource()
	{
		return source;
	}
	public void SetSource(string value)
	{
		source = value;
		OnPropertyChanged(StringTable.aip(-20678305));
	}
}
