/*
 * Wraps a TreeNode2 row as a bindable change record. The constructor keeps the row as its source
 * and copies values read from it into the backing fields. After that, each public property setter
 * stores its value and raises PropertyChanged, so a bound view can refresh. The source row and the
 * key use plain accessor methods that raise no notification.
 */
using System.ComponentModel;

public sealed class ChangeEntry : INotifyPropertyChanged
{
	private string leafTitle;

	private string leafId;

	private string href;

	private string sequence;

	private string operation;

	private string modifiedFile;

	private string lcStatus;

	private string key;

	private string module;

	private string section;

	private TreeNode2 source;

	public ChangeEntry(TreeNode2 dataRow)
	{
		// The row is kept as given, and the fields below are written directly rather than through
		// the setters, so building an entry raises no PropertyChanged events.
		SetSource(dataRow);
		this.leafTitle = dataRow.DisplayText();
		this.leafId = dataRow.Hint();
		this.href = dataRow.ImageSource();
		this.sequence = dataRow.ItemName();
		this.operation = dataRow.IconSource();
		this.modifiedFile = dataRow.Description();
		this.key = dataRow.Key;
		// Module and Section are not filled from the row; they stay null until their setters are
		// called.
		this.lcStatus = dataRow.ResolveIconName();
	}

	public event PropertyChangedEventHandler PropertyChanged;
	public TreeNode2 GetSource()
	{
		return source;
	}
	public void SetSource(TreeNode2 value)
	{
		source = value;
	}
	public string LeafTitle
	{
		get
		{
			return leafTitle;
		}
		set
		{
			leafTitle = value;
			OnPropertyChanged(StringTable.aip(-20678263));
		}
	}
	public string LeafID
	{
		get
		{
			return leafId;
		}
		set
		{
			leafId = value;
			OnPropertyChanged(StringTable.aip(-20678151));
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
	public string Sequence
	{
		get
		{
			return sequence;
		}
		set
		{
			sequence = value;
			OnPropertyChanged(StringTable.aip(-20678162));
		}
	}
	public string Operation
	{
		get
		{
			return operation;
		}
		set
		{
			operation = value;
			OnPropertyChanged(StringTable.aip(-20678179));
		}
	}
	public string ModifiedFile
	{
		get
		{
			return modifiedFile;
		}
		set
		{
			modifiedFile = value;
			OnPropertyChanged(StringTable.aip(-20678195));
		}
	}
	public string LCStatus
	{
		get
		{
			return lcStatus;
		}
		set
		{
			lcStatus = value;
			OnPropertyChanged(StringTable.aip(-20678088));
		}
	}
	/// <summary>
	/// The key has plain Get/Set methods and raises no change notification, unlike the bound
	/// properties.
	/// </summary>
	public string GetKey()
	{
		return key;
	}
	public void SetKey(string value)
	{
		key = value;
	}
	public string Module
	{
		get
		{
			return module;
		}
		set
		{
			module = value;
			OnPropertyChanged(StringTable.aip(-20678097));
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
	/// Raises the event only when a handler is attached. Setters call this on every assignment,
	/// even when the value is unchanged.
	/// </summary>
	private void OnPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
