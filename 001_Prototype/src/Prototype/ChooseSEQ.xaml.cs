/*
 * Lets the user pick one LookupItem from a passed collection and exposes the choice through
 * SelectedSequence. The last entry is preselected, and the window is owned by MainWindow.Instance
 * rather than by the passed control. OK stores the choice and sets DialogResult to true, which
 * closes the dialog; Cancel sets it to false.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Prototype
{
	public sealed partial class ChooseSEQ : System.Windows.Window
	{
		// user result
		public bool Accepted = false;

		private AddressRuleSet _repor = null;

		private System.Collections.ObjectModel.ObservableCollection<LookupItem> _allqueries = null;

		private System.Windows.Controls.UserControl _main = null;

		/// <summary>
		/// Set only on a successful OK; stays null otherwise.
		/// </summary>
		public LookupItem SelectedSequence = null;

		////////////////////////////////
		/// Constructors
		public ChooseSEQ(UserControl main, System.Collections.ObjectModel.ObservableCollection<LookupItem> allquery)
		{
			this.InitializeComponent();

			this.Title = GlobalConstants.appTitle + " - Query to open";
			this.ResizeMode = ResizeMode.NoResize;
			this.Owner = MainWindow.Instance;
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			_main = main;
			_allqueries = allquery;

			SequenceCombo.DisplayMemberPath = @"TrueName";
			SequenceCombo.ItemsSource = allquery;

			// An empty collection leaves nothing selected, so OK shows the mandatory warning
			// instead of returning.
			if (SequenceCombo.Items.Count > 0)
			{
				SequenceCombo.SelectedIndex = SequenceCombo.Items.Count - 1;
			}

		}


		////////////////////////////////////////////////////////////////////////////////////

		private void btnChoose_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (SequenceCombo.SelectedIndex < 0)
				{
					MessageDialog.ShowWarning(GlobalConstants.curatorChooseSEQMandatoryMsg);
					SequenceCombo.Focus();
					return;
				}

				LookupItem seq = (LookupItem)SequenceCombo.SelectedItem;

				this.SelectedSequence = seq;

				this.DialogResult = true;
			}
			finally
			{
			}
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private void fLoaded(object sender, RoutedEventArgs e)
		{
			try
			{
				this.SequenceCombo.Focus();
			}
			catch
			{
			}
		}
	}


}
