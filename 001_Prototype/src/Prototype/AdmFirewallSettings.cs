/*
 * Edits a firewall setting made of an on/off flag plus inbound (Primary) and outbound (Secondary)
 * address lists, all held in an AddressRuleSet. On open, Initialize binds both lists and calls
 * RefreshButton_Click, which fetches the settings from the service; ApplyResponse fills both the
 * live lists and the RuleSet.Original() snapshot. Add, edit and remove go through
 * DlgInputIPAddress and MergeAddresses and change only the live lists. After each edit,
 * UpdateButtons compares them with the snapshot to enable Request and Revert. Request sends the
 * live state with the same property keys and, on success, makes the reply the new snapshot.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
namespace Prototype
{
	public sealed partial class AdmFirewallSettings : Window
	{
		public bool HasChanges = false;
		internal AddressRuleSet RuleSet = null;
		/// <summary>
		/// Looked up from the window's resources in the constructor.
		/// </summary>
		private CurstomDateTimeConverter dateTimeConverter = null;
		public AdmFirewallSettings() : base()
		{
			this.InitializeComponent();
			this.Owner = MainWindow.Instance;
			this.ResizeMode = ResizeMode.NoResize;
			this.RuleSet = new AddressRuleSet();
			this.dateTimeConverter = (CurstomDateTimeConverter)this.Resources["DateTimeConverter"];
			this.Initialize();
		}
		private void Initialize()
		{
			this.RuleSet.Load();
			// Lays the window out in its enabled state, with the inbound list collapsed, before
			// any data arrives.
			this.EnableRadio_Checked(null, null);
			this.EditSecondaryButton.IsEnabled = false;
			this.RemoveSecondaryButton.IsEnabled = false;
			this.EditPrimaryButton.IsEnabled = false;
			this.RemovePrimaryButton.IsEnabled = false;
			// The lists show the collections returned here, and later edits use Clear and Add on
			// these collections instead of replacing them.
			this.PrimaryList.ItemsSource = this.RuleSet.InboundAddresses();
			this.SecondaryList.ItemsSource = this.RuleSet.OutboundAddresses();
			this.RequestButton.IsEnabled = false;
			// Loads the server's settings, which replace whatever RuleSet.Load put into the lists.
			this.RefreshButton_Click(null, null);
		}
		private void DisableRadio_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				// The inbound list and its buttons are shown only while DisableRadio is checked;
				// EnableRadio_Checked collapses them again.
				this.UpperRow.Height = new GridLength(1.0, GridUnitType.Star);
				this.ListHeaderLabel.Visibility = Visibility.Visible;
				this.PrimaryList.Visibility = Visibility.Visible;
				this.PrimaryButtonPanel.Visibility = Visibility.Visible;
				this.LowerRow.Height = new GridLength(1.0, GridUnitType.Star);
				this.UpdateButtons();
			}
			catch
			{
			}
		}
		private void EnableRadio_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				this.UpperRow.Height = new GridLength(0.0, GridUnitType.Auto);
				this.ListHeaderLabel.Visibility = Visibility.Collapsed;
				this.PrimaryList.Visibility = Visibility.Collapsed;
				this.PrimaryButtonPanel.Visibility = Visibility.Collapsed;
				this.LowerRow.Height = new GridLength(0.0, GridUnitType.Auto);
				this.UpdateButtons();
			}
			catch
			{
			}
		}
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}
		private void ViewPrimaryButton_Click(object sender, RoutedEventArgs e)
		{
			DlgInputIPAddress dialog = new DlgInputIPAddress(this, true, null, false);
			bool? result = dialog.ShowDialog();
			// True only when the dialog returned true; false and null (closed) both leave the list
			// unchanged.
			if (result.GetValueOrDefault() && result.HasValue)
			{
				List<string> addresses = dialog.Addresses;
				this.MergeAddresses(addresses, this.RuleSet.InboundAddresses());
				this.UpdateButtons();
			}
		}
		private void EditPrimaryButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.PrimaryList.SelectedIndex < 0)
			{
				MessageDialog.ShowInformation("MSG_Firewall_Setting_1005");
			}
			else
			{
				int count = this.PrimaryList.SelectedItems.Count;
				string text = string.Empty;
				for (int index = 0; index < count; index++)
				{
					string address = (string)this.PrimaryList.SelectedItems[index];
					if (index == 0)
					{
						text = address;
					}
					else
					{
						text = text + "\r\n" + address;
					}
				}
				DlgInputIPAddress dialog = new DlgInputIPAddress(this, false, text, false);
				bool? result = dialog.ShowDialog();
				if (result.GetValueOrDefault() && result.HasValue)
				{
					// Removing the old selection must come first, because MergeAddresses clears
					// and refills the collection, which drops the selection the remove handler
					// reads.
					this.RemovePrimaryButton_Click(null, null);
					List<string> addresses = dialog.Addresses;
					this.MergeAddresses(addresses, this.RuleSet.InboundAddresses());
					this.UpdateButtons();
				}
			}
		}
		private void RemovePrimaryButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.PrimaryList.SelectedIndex < 0)
			{
				MessageDialog.ShowInformation("MSG_Firewall_Setting_1005");
			}
			else
			{
				int count = this.PrimaryList.SelectedItems.Count;
				// Selected items are copied out first, because removing from the bound collection
				// changes SelectedItems during the loop.
				List<object> selected = new List<object>();
				for (int index = 0; index < count; index++)
				{
					selected.Add(this.PrimaryList.SelectedItems[index]);
				}
				for (int index = 0; index < selected.Count; index++)
				{
					string address = (string)selected[index];
					this.RuleSet.InboundAddresses().Remove(address);
				}
				this.UpdateButtons();
			}
		}
		private void AddSecondaryButton_Click(object sender, RoutedEventArgs e)
		{
			DlgInputIPAddress dialog = new DlgInputIPAddress(this, true, null, true);
			bool? result = dialog.ShowDialog();
			if (result.GetValueOrDefault() && result.HasValue)
			{
				List<string> addresses = dialog.Addresses;
				this.MergeAddresses(addresses, this.RuleSet.OutboundAddresses());
				this.UpdateButtons();
			}
		}
		private void EditSecondaryButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.SecondaryList.SelectedIndex < 0)
			{
				MessageDialog.ShowInformation("MSG_Firewall_Setting_1005");
			}
			else
			{
				int count = this.SecondaryList.SelectedItems.Count;
				string text = string.Empty;
				for (int index = 0; index < count; index++)
				{
					string address = (string)this.SecondaryList.SelectedItems[index];
					if (index == 0)
					{
						text = address;
					}
					else
					{
						text = text + "\r\n" + address;
					}
				}
				DlgInputIPAddress dialog = new DlgInputIPAddress(this, false, text, true);
				bool? result = dialog.ShowDialog();
				if (result.GetValueOrDefault() && result.HasValue)
				{
					// Same remove-then-merge order as the inbound edit, for the same reason.
					this.RemoveSecondaryButton_Click(null, null);
					List<string> addresses = dialog.Addresses;
					this.MergeAddresses(addresses, this.RuleSet.OutboundAddresses());
					this.UpdateButtons();
				}
			}
		}
		private void RemoveSecondaryButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.SecondaryList.SelectedIndex < 0)
			{
				MessageDialog.ShowInformation("MSG_Firewall_Setting_1005");
			}
			else
			{
				int count = this.SecondaryList.SelectedItems.Count;
				List<object> selected = new List<object>();
				for (int index = 0; index < count; index++)
				{
					selected.Add(this.SecondaryList.SelectedItems[index]);
				}
				for (int index = 0; index < selected.Count; index++)
				{
					string address = (string)selected[index];
					this.RuleSet.OutboundAddresses().Remove(address);
				}
				this.UpdateButtons();
			}
		}
		/// <summary>
		/// Joins the existing and added addresses into one sorted list, with duplicates removed
		/// after trimming and lower-casing. The first spelling seen wins, and existing entries come
		/// before added ones. Example: target ["b", "A"] plus added [" a", "C"] gives keys b, a and
		/// c; " a" is dropped and the result is ["A", "b", "C"]. Duplicates already inside target
		/// are dropped too. Refilling target in place keeps the bound list showing the result.
		/// </summary>
		private void MergeAddresses(List<string> added, ObservableCollection<string> target)
		{
			List<string> merged = new List<string>();
			Dictionary<string, string> seen = new Dictionary<string, string>();
			for (int index = 0; index < target.Count; index++)
			{
				string address = target[index];
				string key = address.Trim().ToLower();
				if (!seen.ContainsKey(key))
				{
					merged.Add(address);
					seen.Add(key, string.Empty);
				}
			}
			for (int index = 0; index < added.Count; index++)
			{
				string address = added[index];
				string key = address.Trim().ToLower();
				if (!seen.ContainsKey(key))
				{
					merged.Add(address);
					seen.Add(key, string.Empty);
				}
			}
			merged.Sort();
			target.Clear();
			for (int index = 0; index < merged.Count; index++)
			{
				target.Add(merged[index]);
			}
		}
		/// <summary>
		/// Edit and Remove act on the selection, so they are enabled only while something is
		/// selected.
		/// </summary>
		private void PrimaryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.PrimaryList.SelectedIndex < 0)
			{
				this.EditPrimaryButton.IsEnabled = false;
				this.RemovePrimaryButton.IsEnabled = false;
			}
			else
			{
				this.EditPrimaryButton.IsEnabled = true;
				this.RemovePrimaryButton.IsEnabled = true;
			}
		}
		private void SecondaryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.SecondaryList.SelectedIndex < 0)
			{
				this.EditSecondaryButton.IsEnabled = false;
				this.RemoveSecondaryButton.IsEnabled = false;
			}
			else
			{
				this.EditSecondaryButton.IsEnabled = true;
				this.RemoveSecondaryButton.IsEnabled = true;
			}
		}
		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{
			this.RefreshButton.IsEnabled = false;
			base.Cursor = Cursors.AppStarting;
			// The finally block restores the cursor and button even if the request or the parsing
			// throws.
			try
			{
				this.FetchSettings();
			}
			finally
			{
				base.Cursor = null;
				this.RefreshButton.IsEnabled = true;
			}
		}
		public void FetchSettings()
		{
			// The live lists are cleared before sending, so a failed request leaves them empty
			// while the Original snapshot keeps its previous contents.
			this.RuleSet.InboundAddresses().Clear();
			this.RuleSet.OutboundAddresses().Clear();
			RequestGenerator request = new RequestGenerator(PrototypeModules.Adm_Client, PrototypeAction.Adm_Client_Firewall_Setting, "CMD_Firewall_Setting_000");
			ServiceRequestHandler sender = new ServiceRequestHandler();
			ResponseReader response = sender.SendRequest(request, true);
			if (response.IsSuccess)
			{
				this.ApplyResponse(response.Response);
			}
		}
		private void ApplyResponse(string responseText)
		{
			this.RuleSet.InboundAddresses().Clear();
			this.RuleSet.OutboundAddresses().Clear();
			this.RuleSet.Original().InboundAddresses().Clear();
			this.RuleSet.Original().OutboundAddresses().Clear();
			XMLPropertyReader reader = new XMLPropertyReader(responseText);
			// bool.Parse and int.Parse throw on a missing or malformed value; the lists are
			// already cleared by then.
			bool enabled = bool.Parse(reader.GetProperty("P_Firewall_Setting_000"));
			int inboundCount = int.Parse(reader.GetProperty("P_Firewall_Setting_001"));
			int outboundCount = int.Parse(reader.GetProperty("P_Firewall_Setting_002"));
			for (int index = 0; index < inboundCount; index++)
			{
				// Addresses arrive as numbered properties IPIn0 through IPIn{count-1}, matching
				// the keys BuildRequest writes.
				string address = reader.GetProperty("P_Firewall_Setting_IPIn" + index.ToString());
				this.RuleSet.InboundAddresses().Add(address);
				// Live list and snapshot get the same values, so UpdateButtons sees no change
				// right after a load.
				this.RuleSet.Original().InboundAddresses().Add(address);
			}
			for (int index = 0; index < outboundCount; index++)
			{
				string address = reader.GetProperty("P_Firewall_Setting_IPOut" + index.ToString());
				this.RuleSet.OutboundAddresses().Add(address);
				this.RuleSet.Original().OutboundAddresses().Add(address);
			}
			this.RuleSet.SetEnabled(enabled);
			this.RuleSet.Original().SetEnabled(enabled);
			this.EnableRadio.IsChecked = new bool?(enabled);
			this.DisableRadio.IsChecked = new bool?(! enabled);
			// A freshly loaded state has nothing to send or revert.
			this.RequestButton.IsEnabled = false;
			this.RevertButton.IsEnabled = false;
		}
		/// <summary>
		/// Unlike Refresh, there is no finally block, so an exception from the send leaves the wait
		/// cursor on and the button disabled.
		/// </summary>
		private void RequestButton_Click(object sender, RoutedEventArgs e)
		{
			this.RequestButton.IsEnabled = false;
			base.Cursor = Cursors.AppStarting;
			RequestGenerator request = this.BuildRequest();
			ServiceRequestHandler requestSender = new ServiceRequestHandler();
			ResponseReader response = requestSender.SendRequest(request, true);
			if (response.IsSuccess)
			{
				// On success the server's reply becomes the new baseline for both the live lists
				// and the snapshot.
				this.ApplyResponse(response.Response);
			}
			else
			{
				// Re-enabled only on failure, so the same edits can be sent again.
				this.RequestButton.IsEnabled = true;
			}
			base.Cursor = null;
		}
		private RequestGenerator BuildRequest()
		{
			RequestGenerator request = new RequestGenerator(PrototypeModules.Adm_Client, PrototypeAction.Adm_Client_Firewall_Setting, "CMD_Firewall_Setting_001");
			bool? enabled = this.EnableRadio.IsChecked;
			// bool?.ToString() gives "True" or "False", or an empty string when the radio state is
			// null.
			request.AddItem("P_Firewall_Setting_000", enabled.ToString());
			int count = this.RuleSet.InboundAddresses().Count;
			// Counts go first, then the numbered addresses; e.g. two inbound addresses send "2",
			// IPIn0 and IPIn1.
			request.AddItem("P_Firewall_Setting_001", count.ToString());
			count = this.RuleSet.OutboundAddresses().Count;
			request.AddItem("P_Firewall_Setting_002", count.ToString());
			for (int index = 0; index < this.RuleSet.InboundAddresses().Count; index++)
			{
				string address = this.RuleSet.InboundAddresses()[index];
				request.AddItem("P_Firewall_Setting_IPIn" + index.ToString(), address);
			}
			for (int index = 0; index < this.RuleSet.OutboundAddresses().Count; index++)
			{
				string address = this.RuleSet.OutboundAddresses()[index];
				request.AddItem("P_Firewall_Setting_IPOut" + index.ToString(), address);
			}
			return request;
		}
		private void UpdateButtons()
		{
			this.RequestButton.IsEnabled = false;
			this.RevertButton.IsEnabled = false;
			bool originalEnabled = this.RuleSet.Original().IsEnabled();
			bool? enabled = this.EnableRadio.IsChecked;
			// Counts as a change when the radio differs from the snapshot or is null; e.g.
			// original enabled and EnableRadio unchecked give true.
			bool enabledChanged = ! (originalEnabled == enabled.GetValueOrDefault() && enabled.HasValue);
			if (enabledChanged)
			{
				this.RequestButton.IsEnabled = true;
				this.RevertButton.IsEnabled = true;
			}
			else
			{
				// The outbound lists are compared only when the inbound lists match.
				bool same = this.SameAddresses(this.RuleSet.InboundAddresses(), this.RuleSet.Original().InboundAddresses());
				if (same)
				{
					same = this.SameAddresses(this.RuleSet.OutboundAddresses(), this.RuleSet.Original().OutboundAddresses());
				}
				if (!same)
				{
					this.RequestButton.IsEnabled = true;
					this.RevertButton.IsEnabled = true;
				}
			}
		}
		/// <summary>
		/// Compares position by position, so the same addresses in a different order count as
		/// different; lists of different lengths fail at once.
		/// </summary>
		private bool SameAddresses(ObservableCollection<string> current, ObservableCollection<string> original)
		{
			if (current.Count != original.Count)
			{
				return false;
			}
			for (int index = 0; index < original.Count; index++)
			{
				if (!TextOption.TextEqualsWithCase(original[index], current[index]))
				{
					return false;
				}
			}
			return true;
		}
		private void RevertButton_Click(object sender, RoutedEventArgs e)
		{
			this.RevertButton.IsEnabled = false;
			base.Cursor = Cursors.AppStarting;
			// The enabled flag and both lists are restored from the snapshot, so the UpdateButtons
			// call at the end leaves Request and Revert disabled.
			this.RuleSet.InboundAddresses().Clear();
			this.RuleSet.OutboundAddresses().Clear();
			this.RuleSet.SetEnabled(this.RuleSet.Original().IsEnabled());
			this.EnableRadio.IsChecked = new bool?(this.RuleSet.IsEnabled());
			this.DisableRadio.IsChecked = new bool?(! this.RuleSet.IsEnabled());
			this.CopyAddresses(this.RuleSet.InboundAddresses(), this.RuleSet.Original().InboundAddresses());
			this.CopyAddresses(this.RuleSet.OutboundAddresses(), this.RuleSet.Original().OutboundAddresses());
			this.UpdateButtons();
			base.Cursor = null;
		}
		/// <summary>
		/// Clears and refills target in place, so the list bound to it shows the copied values.
		/// </summary>
		private void CopyAddresses(ObservableCollection<string> target, ObservableCollection<string> source)
		{
			target.Clear();
			for (int index = 0; index < source.Count; index++)
			{
				target.Add(source[index]);
			}
		}
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
