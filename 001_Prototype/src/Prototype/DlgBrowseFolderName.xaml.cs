using System;
using System.Windows;
using System.Windows.Controls;

using Prototype.Business.Model.Lib;

namespace Prototype
{
    public sealed partial class DlgBrowseFolderName : Window
    {
		private string _defaultName;
		private DlgEditApplication _dlgEditApplication = null;

		public DlgBrowseFolderName(DlgEditApplication parent, string newName)
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			this.Owner = parent;
			this.ResizeMode = ResizeMode.NoResize;

			_defaultName = newName;
			_dlgEditApplication = parent;

			this.Title = StringConsts.WindowTitleEnterNewFolderName;

			// Load our initial sourcing information into the presentation
			nameTextBox.Text = newName;
			// The original name is kept in Tag, separate from the edited text.
			nameTextBox.Tag = newName;	// Keep a copy to compare with any changes
		}

        /*  Form events - General   */
		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void OnOKClick(object sender, RoutedEventArgs e)
		{
			// Whitespace-only input counts as empty; a valid name is passed back trimmed.
			if ( nameTextBox.Text.Trim().Length <= 0 )
			{
				MessageDialog.ShowInformation(StringConsts.ErrorNoFolderNameEntry);
				nameTextBox.Focus();
			}
			else
			{
				_dlgEditApplication.SetFolderName(nameTextBox.Text.Trim());
				this.Close();
			}
		}

		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
		}
	}
}
