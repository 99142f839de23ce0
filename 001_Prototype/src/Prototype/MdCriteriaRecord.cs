using System;
using System.ComponentModel;
using System.Xml;
using Prototype.Business.Model.Lib;

namespace Prototype
{
	/// <summary>
	/// One validation criterion, read from a node of the criteria XML (a child of a source node).
	/// Num is the shown position and is renumbered by each filter, so it notifies; the rest is
	/// read once from the node. After a run the validator leaves the criterion's messages as child
	/// elements, so a criterion with children has failed, a run one without children has passed,
	/// and one without a status has not run yet.
	/// </summary>
	public sealed class MdCriteriaRecord : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private int _Num;
		private XmlNode _SourceNode;

		public MdCriteriaRecord(XmlNode node)
		{
			_SourceNode = node;
			Text = XMLQuery.GetAttribute(node, "Text");
			Category = XMLQuery.GetAttribute(node, "Category");
			Destionation = XMLQuery.GetAttribute(node, "Destination");
			Status = XMLQuery.GetAttribute(node, StringTable.GetTag(1595419308));
			OrderNum = TextOption.GetIntFromText(XMLQuery.GetAttribute(node, "Order"));
		}

		public int Num
		{
			get { return _Num; }
			set { _Num = value; NotifyPropertyChanged("Num"); }
		}

		public String Text { get; private set; }

		public String Category { get; private set; }

		public String Destionation { get; private set; }

		public String Status { get; private set; }

		public int OrderNum { get; private set; }

		public XmlNode SourceNode
		{
			get { return _SourceNode; }
		}

		public bool IsPending()
		{
			return TextOption.IsEmpty(Status);
		}

		public bool IsFailure()
		{
			return !IsPending() && HasMessages();
		}

		public bool IsPassed()
		{
			return !IsPending() && !HasMessages();
		}

		private bool HasMessages()
		{
			foreach (XmlNode child in _SourceNode.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					return true;
				}
			}
			return false;
		}

		private void NotifyPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
