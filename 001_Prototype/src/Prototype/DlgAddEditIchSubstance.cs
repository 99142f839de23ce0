/*
 * Lets the user add or edit one MenuNode in the host's secondary item list, holding a name
 * (GetOrder), a code (GetIcon) and a folder name (GetTarget). The constructor fills both combo
 * boxes before prefilling them in edit mode. ValidateData gates btnSave_Click, which either
 * appends a new node to mgmt.GetSecondaryItems() or changes the passed node in place. A null pdata
 * means add mode throughout: it picks the title, turns off self-exclusion in the duplicate scan
 * and causes creation on save.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prototype.Business.Model.Lib;

namespace Prototype
{
	public sealed partial class DlgAddEditIchSubstance : Window
	{
		MenuNode data = null;
		SequenceHost mgmt = null;

		public DlgAddEditIchSubstance(SequenceHost pmgmt, MenuNode pdata)
		{
			InitializeComponent();
			this.Owner = pmgmt.SequenceStep2Dialog;
			this.ResizeMode = ResizeMode.NoResize;
			this.data = pdata;
			this.mgmt = pmgmt;

			LoadIchType();
			if (this.data == null) { this.Title = StringTable.GetString(-20669525); }
			else
			{
				this.Title = StringTable.GetString(-20669553);
				this.CodeComboBox.Text = pdata.GetIcon();
				this.NameComboBox.Text = pdata.GetOrder();
				this.FolderNameTextBox.Text = pdata.GetTarget();
			}
		}

		#region :: Methods ::
		/// <summary>
		/// Fills one combo box in two passes: first the distinct, non-blank values from existing
		/// items, sorted, then the non-blank values from mgmt.ReadNodeAttributes(subject). The
		/// dictionary serves only as a seen-set, and Sort reorders the caller's list in place.
		/// </summary>
		private void LoadIchType(string subject, ComboBox obj, List<string> arrSub)
		{
			obj.Items.Clear();
			List<string> subsubject = mgmt.ReadNodeAttributes(subject);
			if (arrSub != null)
			{
				arrSub.Sort();
				Dictionary<string, string> d = new Dictionary<string, string>();
				for (int i = 0; i < arrSub.Count; i++)
				{
					string s = arrSub[i];
					if (s.Trim().Length == 0) continue;
					if (!d.ContainsKey(s)) { obj.Items.Add(s); d.Add(s, string.Empty); }
				}
			}
			for (int i = 0; i < subsubject.Count; i++)
			{
				string s = subsubject[i];
				if (s.Trim().Length == 0) continue;
				obj.Items.Add(s);
			}
		}

		/// <summary>
		/// Existing orders feed the Name box and existing icons feed the Code box, each followed by
		/// its own attribute list.
		/// </summary>
		private void LoadIchType()
		{
			List<string> arrMain = new List<string>();
			List<string> arrSub = new List<string>();

			for (int i = 0; i < mgmt.GetSecondaryItems().Count; i++)
			{
				MenuNode s = mgmt.GetSecondaryItems()[i];
				arrMain.Add(s.GetOrder());
				arrSub.Add(s.GetIcon());
			}

			LoadIchType(StringTable.GetString(-20669460), NameComboBox, arrMain);
			LoadIchType(StringTable.GetString(-20670055), CodeComboBox, arrSub);
		}
		#endregion

		#region :: Events ::
		private void btnClose_Click(object sender, RoutedEventArgs e) { this.Close(); }

		/// <summary>
		/// Checks run in a fixed order and stop at the first failure, which shows a message and
		/// focuses that control; limits apply to trimmed text, so 255 characters pass and 256 fail.
		/// </summary>
		private bool ValidateData()
		{
			bool blValid = false;

			if (this.NameComboBox.Text.Trim().Length <= 0)
			{
				MessageDialog.ShowInformation(StringTable.GetString(-20669476));
				this.NameComboBox.Focus();
			}
			else if (this.NameComboBox.Text.Trim().Length > 255)
			{
				MessageDialog.ShowInformation(StringTable.GetString(-20669381));
				this.NameComboBox.Focus();
			}
			else if (this.CodeComboBox.Text.Trim().Length <= 0)
			{
				MessageDialog.ShowInformation(StringTable.GetString(-20669769));
				this.CodeComboBox.Focus();
			}
			else if (this.CodeComboBox.Text.Trim().Length > 255)
			{
				MessageDialog.ShowInformation(StringTable.GetString(-20669796));
				this.CodeComboBox.Focus();
			}
			else
			{
				// The normalized folder name is written back before the emptiness check, so the
				// box shows it even when validation fails later.
				eCTDQuery query = new eCTDQuery();
				this.FolderNameTextBox.Text = query.Get64BitFolderName(this.FolderNameTextBox.Text.Trim());
				if (this.FolderNameTextBox.Text.Trim().Length <= 0)
				{
					MessageDialog.ShowInformation(StringTable.GetString(-20674758));
					this.FolderNameTextBox.Focus();
				}
				else
				{
					// The duplicate key is name + separator + code, compared with every other
					// item; when editing, the node itself is skipped so saving it unchanged
					// passes.
					string tmp = this.NameComboBox.Text.Trim() + StringTable.GetString(-20654842) + this.CodeComboBox.Text.Trim();
					string folderName = this.FolderNameTextBox.Text.Trim();

					bool dupFolderName = false;
					string paramDupName = string.Empty;
					for (int i = 0; i < this.mgmt.GetSecondaryItems().Count; i++)
					{
						MenuNode s = this.mgmt.GetSecondaryItems()[i];
						if (this.data != null)
						{
							if (this.data.Equals(s)) continue;
						}

						string temp = s.GetOrder() + StringTable.GetString(-20654842) + s.GetIcon();

						// A name/code clash returns at once. A folder clash only sets a flag and
						// the scan goes on, so a later name/code clash still wins.
						if (TextOption.TextEquals(temp, tmp))
						{
							MessageDialog.ShowInformation(StringTable.GetString(-20669340));
							this.NameComboBox.Focus();
							blValid = false;
							return blValid;
						}
						else if (TextOption.TextEquals(s.GetTarget(), folderName))
						{
							dupFolderName = true;
							paramDupName = StringTable.GetString(-20669689) + folderName + StringTable.GetString(-20674633);
							paramDupName += StringTable.GetString(-20674681);
						}
					}

					if (dupFolderName)
					{
						if (!MessageDialog.ConfirmYesNo(paramDupName)) { this.FolderNameTextBox.Focus(); blValid = false; }
						else blValid = true;
					}
					else blValid = true;
				}
			}

			return blValid;
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			this.SaveButton.IsEnabled = false; this.Cursor = System.Windows.Input.Cursors.AppStarting;

			if (!ValidateData()) 
			{ 
				this.Cursor = null; 
				this.SaveButton.IsEnabled = true; 
				return; 
			}

			// A new node joins the host list before its setters run. The button is not re-enabled
			// because the window closes.
			MenuNode obj = this.data;

			if (obj == null)
			{
				obj = new MenuNode();
				mgmt.GetSecondaryItems().Add(obj);
			}

			obj.SetIcon(this.CodeComboBox.Text.Trim());
			obj.SetOrder(this.NameComboBox.Text.Trim());
            obj.SetTarget(this.FolderNameTextBox.Text.Trim());

            this.Close();
		}

		/// <summary>
		/// Builds the name and code joined by a different StringTable entry than the duplicate key,
		/// normalized like ValidateData, and overwrites whatever was typed.
		/// </summary>
		private void btnUseFolderName_Click(object sender, RoutedEventArgs e)
		{
			string combobox1 = this.NameComboBox.Text.Trim();
			string combobox2 = this.CodeComboBox.Text.Trim();

			string text = combobox1 + StringTable.GetString(-20654539) + combobox2;
			eCTDQuery query = new eCTDQuery();
			this.FolderNameTextBox.Text = query.Get64BitFolderName(text);
		}
		#endregion
	}
}
