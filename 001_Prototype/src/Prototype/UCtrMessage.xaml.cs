#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

#endregion

namespace Prototype
{

	public sealed partial class UCtrMessage : UserControl
	{
		public bool NeedsRefresh = false;
		private ObservableCollection<NotificationItem> _collection = null;

		public UCtrMessage(string fixedMessage, string extraMessage)
		{
			this.InitializeComponent();
			this._collection = new ObservableCollection<NotificationItem>();
			MessageGrid.ItemsSource = _collection;

			RefreshDataG(fixedMessage, extraMessage);
		}

		/// <summary>
		/// Rebuilds the list from the service XML followed by the optional extra XML. Each child of
		/// a root element becomes one item. LoadXml throws if fixedMessage is not well-formed.
		/// </summary>
		private void RefreshDataG(string fixedMessage, string extraMessage)
		{
			_collection.Clear();
			this.ClearInput();

			var _temp = new ObservableCollection<NotificationItem>();

			var _xmlDoc = new XmlDocument();
			_xmlDoc.LoadXml(fixedMessage);

			var _xmlRoot = _xmlDoc.DocumentElement;
			var _counter = 1;

			for (var i = 0; i < _xmlRoot.ChildNodes.Count; ++i)
			{
				var _node = _xmlRoot.ChildNodes[i];
				var _msg = new NotificationItem(_node) { Counter = _counter };

				_counter++;
				_temp.Add(_msg);
			}

			if (!TextOption.IsEmpty(extraMessage))
			{
				_xmlDoc = new XmlDocument();
				_xmlDoc.LoadXml(extraMessage);

				_xmlRoot = _xmlDoc.DocumentElement;

				for (var i = 0; i < _xmlRoot.ChildNodes.Count; ++i)
				{
					var _node = _xmlRoot.ChildNodes[i];
					var _msg = new NotificationItem(_node) { Counter = _counter };

					_counter++;
					_temp.Add(_msg);
				}
			}

			this.BindDataToGrid(_temp);

			// The bubble sort has already put the items newest first, so Counter is renumbered
			// here: with 5 items the top row gets 5 and the bottom row 1, and the load-order
			// numbers assigned above are overwritten.
			for (var i = 0; i < _temp.Count; ++i)
			{
				_temp[i].Counter = _temp.Count - i;
				this._collection.Add(_temp[i]);
			}
		}

		private void Msg_MouseDown(object sender, RoutedEventArgs args)
		{
			NotificationItem _msg = null;

			try
			{
				this.ClearInput();
				// Walks up the visual tree from the clicked subject button to the DataGridRow that
				// holds it, because the button's row item is taken from the row's DataContext.
				Visual _element = sender as Visual;

				while (_element != null)
				{
					if (_element is DataGridRow)
					{
						DataGridRow _row = (DataGridRow)_element;
						_msg = (NotificationItem)_row.DataContext;
						break;
					}

					_element = VisualTreeHelper.GetParent(_element) as Visual;
				}
			}
			catch
			{
			}

			// Runs even when no row was found; UpdateMessageReadStatus returns at once on null, so
			// the details stay cleared.
			this.UpdateMessageReadStatus(_msg);
		}

		private void UpdateMessageReadStatus(NotificationItem msg)
		{
			if (msg == null)
			{
				return;
			}

			if (!msg.Read)
			{
				try
				{
					this.Cursor = Cursors.AppStarting;
					MainWindow.Instance.Cursor = Cursors.AppStarting;

					// Flagged messages are marked read through MainWindow, with no service call.
					// The others are marked read only if the service reports success.
					if (msg.GetFlagged())
					{
						MainWindow.Instance.MarkMessageRead(msg.GetHeader());
						msg.Read = true;
					}
					else
					{
						var _req = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.RefreshMessage, "Update read status");
						_req.AddItem("ID", msg.GetHeader());

						var _reader = new ServiceRequestHandler();
						var _update = _reader.SendRequest(_req, false);

						// On failure Read stays false, but the details below are still shown, so
						// the next click tries again.
						if (_update.IsSuccess)
						{
							msg.Read = true;
						}
					}
				}
				catch
				{
				}
				finally
				{
					this.Cursor = null;
					MainWindow.Instance.Cursor = null;
				}
			}

			// Details are shown whether or not marking read succeeded, and also for messages that
			// were already read.
			this.SubjectBox.Text = msg.Subject;
			this.ContentBox.Text = msg.GetBody();
			this.SenderBox.Text = msg.InitiatedUser;
			this.TimeStampBox.Text = msg.TimeStamp.ToString();
			this.TypeBox.Text = msg.Type;
		}

		private void ClearInput()
		{
			this.SubjectBox.Text = string.Empty;
			this.ContentBox.Text = string.Empty;
			this.SenderBox.Text = string.Empty;
			this.TimeStampBox.Text = string.Empty;
			this.TypeBox.Text = string.Empty;
		}

		/// <summary>
		/// Bubble sort by TimeStamp, newest first, done in place. Only a strictly older left item
		/// is swapped, so equal stamps keep their load order. A null TimeStamp makes the lifted
		/// comparison false, so a null never moves past a neighbour on its own account.
		/// </summary>
		private void BindDataToGrid(ObservableCollection<NotificationItem> collection)
		{
			var _len = collection.Count;
			var _max = _len - 1;

			for (var j = 1; j <= _max; ++j)
			{
				var _max1 = _len - j - 1;

				for (var i = 0; i <= _max1; ++i)
				{
					var _msg1 = collection[i];
					var _msg2 = collection[i + 1];

					DateTime? _date1 = _msg1.TimeStamp;
					DateTime? _date2 = _msg2.TimeStamp;

					if (_date1 < _date2)
					{
						collection[i] = _msg2;
						collection[i + 1] = _msg1;
					}
				}
			}
		}

		private void btnRefreshClick(object sender, RoutedEventArgs args)
		{
			this.Cursor = Cursors.AppStarting;
			MainWindow.Instance.Cursor = Cursors.AppStarting;

			var _req = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.RefreshMessage, "用戶手動刷新");

			var _rw = new ServiceRequestHandler();
			var _resp = _rw.SendRequest(_req, true);

			if (_resp.IsSuccess)
			{
				this.NeedsRefresh = false;
				var _errStn = string.Empty;
				// The returned value is unused. The out string is passed as the extra XML, so it
				// must be empty or a parseable document with a root element.
				var _realTotal = MainWindow.Instance.TryGetLocalMessageXml(out _errStn);
				this.RefreshDataG(_resp.Response, _errStn);
			}

			this.Cursor = null;
			MainWindow.Instance.Cursor = null;
		}

		private void btnDeleteClick(object sender, RoutedEventArgs args)
		{
			if (this.MessageGrid.SelectedItems.Count <= 0)
			{
				MessageDialog.ShowInformation("請先選擇訊息");
				return;
			}

			string _xmlPath = "/XML/Generig/Form/Event/OnDelete.xml";

			if (!MessageDialog.ConfirmYesNo(_xmlPath))
			{
				return;
			}

			this.MarkSelectedButton.IsEnabled = false;
			this.Cursor = Cursors.AppStarting;
			MainWindow.Instance.Cursor = Cursors.AppStarting;

			var _tempList = new List<string>();
			var _req = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.DeleteMessage, "用戶點擊刪除鈕");
			var _deleteCounter = 0;

			// Flagged items are gathered by header and deleted through MainWindow. Only unflagged
			// items go into the request as ID keys, numbered 0..TotalCount-1 as the server reads them.
			for (var i = 0; i < this.MessageGrid.SelectedItems.Count; ++i)
			{
				var _msg = (NotificationItem)this.MessageGrid.SelectedItems[i];

				if (_msg.GetFlagged())
				{
					_tempList.Add(_msg.GetHeader());
					continue;
				}

				_req.AddItem("ID" + _deleteCounter.ToString(), _msg.GetHeader());
				_deleteCounter++;
			}

			// TotalCount counts only the unflagged IDs in the request, not the whole selection.
			_req.AddItem("TotalCount", _deleteCounter.ToString());

			var _rw = new ServiceRequestHandler();
			var _resp = _rw.SendRequest(_req, true);

			if (_resp.IsSuccess)
			{
				MainWindow.Instance.DeleteSelectedMessages(_tempList);
				var _errStn = string.Empty;
				var _realTotal = MainWindow.Instance.TryGetLocalMessageXml(out _errStn);
				this.RefreshDataG(_resp.Response, _errStn);
			}

			this.Cursor = null;
			MainWindow.Instance.Cursor = null;
			this.MarkSelectedButton.IsEnabled = true;
		}

		private void btnDeleteAllClick(object sender, RoutedEventArgs args)
		{
			var _xmlPath = "/XML/Generig/Form/Event/OnDeleteAll.xml";

			if (!MessageDialog.ConfirmYesNo(_xmlPath))
			{
				return;
			}

			this.DeleteAllButton.IsEnabled = false;
			this.Cursor = Cursors.AppStarting;
			MainWindow.Instance.Cursor = Cursors.AppStarting;

			var _req = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.DeleteMessage, "用戶點擊刪除全部");

			var _rw = new ServiceRequestHandler();
			var _resp = _rw.SendRequest(_req, true);

			if (_resp.IsSuccess)
			{
				MainWindow.Instance.DeleteAllMessages();
				var _errStn = string.Empty;
				var _realTotal = MainWindow.Instance.TryGetLocalMessageXml(out _errStn);
				this.RefreshDataG(_resp.Response, _errStn);
			}

			this.Cursor = null;
			MainWindow.Instance.Cursor = null;
			this.DeleteAllButton.IsEnabled = true;
		}

		private void btnMarkReadClick(object sender, RoutedEventArgs args)
		{
			var _xmlPath = "/XML/Generig/Form/Event/OnMarkReadAll.xml";

			if (!MessageDialog.ConfirmYesNo(_xmlPath))
			{
				return;
			}

			this.MarkAllReadButton.IsEnabled = false;
			this.Cursor = Cursors.AppStarting;
			MainWindow.Instance.Cursor = Cursors.AppStarting;

			var _req = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.DeleteMessage, "用戶點擊全部標註為已讀");

			var _rw = new ServiceRequestHandler();
			var _resp = _rw.SendRequest(_req, true);

			if (_resp.IsSuccess)
			{
				// Mark-all-read sends the DeleteMessage action and then removes read messages
				// through MainWindow.
				MainWindow.Instance.DeleteReadMessages();
				var _errStn = string.Empty;
				var _realTotal = MainWindow.Instance.TryGetLocalMessageXml(out _errStn);
				this.RefreshDataG(_resp.Response, _errStn);
			}

			this.Cursor = null;
			MainWindow.Instance.Cursor = null;
			this.MarkAllReadButton.IsEnabled = true;
		}

		/// <summary>
		/// Refreshes only when NeedsRefresh is set; a successful manual refresh clears it.
		/// </summary>
		public void Refresh()
		{
			if (this.NeedsRefresh)
			{
				this.btnRefreshClick(null, null);
			}
		}

		private void btnSendClick(object sender, RoutedEventArgs args)
		{
			var _req = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.InitializeMessage, "可發訊息清單");

			var _rw = new ServiceRequestHandler();
			var _resp = _rw.SendRequest(_req, true);

			if (_resp.IsSuccess)
			{
				var _testRule = new DateFormatter();
				var _finalRule = _testRule.GetEntryList(_resp.Response);
				var _msgWindow = new DlgNewMessage(_finalRule);
				_msgWindow.ShowDialog();
			}
		}
	}
}
