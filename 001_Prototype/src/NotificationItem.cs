/*
 * Builds a notification record from the attributes of an XML node. It fills header, subject, body,
 * type, user, link, target, the flagged and read states, and an optional timestamp. Each setter
 * raises PropertyChanged, so a bound list can refresh when a field changes. The constructor's
 * setter calls raise nothing, because no handler can subscribe before construction ends.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Prototype.Business.Model.Lib;

public sealed class NotificationItem : INotifyPropertyChanged
{
	private string header;

	private string subject;

	private string body;

	private Nullable<DateTime> timeStamp;

	private string type;

	private string initiatedUser;

	private string link;

	private string target;

	private bool flagged;

	private bool read;

	/// <summary>
	/// Counter is not read from XML. It starts at 0 and changes only through its setter.
	/// </summary>
	private int counter = 0;

	public NotificationItem(XmlNode redlineNode)
	{
		SetHeader(XMLQuery.GetAttribute(redlineNode, StringTable.aip(-20677792)));
		this.Subject = XMLQuery.GetAttribute(redlineNode, StringTable.aip(-20677803));
		SetBody(XMLQuery.GetAttribute(redlineNode, StringTable.aip(-20677817)));
		this.Type = XMLQuery.GetAttribute(redlineNode, StringTable.aip(-20677706));
		this.InitiatedUser = XMLQuery.GetAttribute(redlineNode, StringTable.aip(-20677723));
		SetLink(XMLQuery.GetAttribute(redlineNode, StringTable.aip(-20677738)));
		SetTarget(XMLQuery.GetAttribute(redlineNode, StringTable.aip(-20677758)));
		// Flagged comes from comparing the attribute text with a fixed StringTable value using
		// TextEquals. Read is converted by GetBoolFromString instead.
		SetFlagged(TextOption.TextEquals(XMLQuery.GetAttribute(redlineNode, StringTable.aip(-20677640)), StringTable.aip(-20677649)));
		this.Read = TextOption.GetBoolFromString(XMLQuery.GetAttribute(redlineNode, StringTable.aip(-20681999)));
		// Reset to null first, so that a missing or empty timestamp attribute leaves TimeStamp
		// null instead of holding a default date.
		this.TimeStamp = default(Nullable<DateTime>);
		string text = XMLQuery.GetAttribute(redlineNode, StringTable.aip(-20677677));
		// Parsing is attempted only for non-empty text, and the result of the parse helper is
		// stored as returned.
		if (!TextOption.IsEmpty(text))
		{
			this.TimeStamp = TextOption.ParseTimeStampFromStringToLocalDS(text);
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public int Counter
	{
		get
		{
			return counter;
		}
		set
		{
			counter = value;
			OnPropertyChanged(StringTable.aip(-20677684));
		}
	}

	public bool GetFlagged()
	{
		return flagged;
	}

	public void SetFlagged(bool value)
	{
		flagged = value;
		OnPropertyChanged(StringTable.aip(-20677582));
	}

	public bool Read
	{
		get
		{
			return read;
		}
		set
		{
			read = value;
			OnPropertyChanged(StringTable.aip(-20677600));
		}
	}

	/// <summary>
	/// Nullable because the timestamp attribute may be absent. Readers should check HasValue before
	/// using the date.
	/// </summary>
	public Nullable<DateTime> TimeStamp
	{
		get
		{
			return timeStamp;
		}
		set
		{
			timeStamp = value;
			OnPropertyChanged(StringTable.aip(-20677589));
		}
	}

	public string GetHeader()
	{
		return header;
	}

	public void SetHeader(string value)
	{
		header = value;
		OnPropertyChanged(StringTable.aip(-20661572));
	}

	public string Subject
	{
		get
		{
			return subject;
		}
		set
		{
			subject = value;
			OnPropertyChanged(StringTable.aip(-20677605));
		}
	}

	public string GetBody()
	{
		return body;
	}

	public void SetBody(string value)
	{
		body = value;
		OnPropertyChanged(StringTable.aip(-20677623));
	}

	public string Type
	{
		get
		{
			return type;
		}
		set
		{
			type = value;
			OnPropertyChanged(StringTable.aip(-20677508));
		}
	}
	public string InitiatedUser
	{
		get
		{
			return initiatedUser;
		}
		set
		{
			initiatedUser = value;
			OnPropertyChanged(StringTable.aip(-20677529));
		}
	}
	public string GetLink()
	{
		return link;
	}
	public void SetLink(string value)
	{
		link = value;
		OnPropertyChanged(StringTable.aip(-20677549));
	}
	public string GetTarget()
	{
		return target;
	}
	public void SetTarget(string value)
	{
		target = value;
		OnPropertyChanged(StringTable.aip(-20677560));
	}

	/// <summary>
	/// Raises the event only when handlers exist. Every setter calls it, even when the value does
	/// not change.
	/// </summary>
	private void OnPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
