/*
 * Lets the user pick one SequenceInfo from a passed collection and returns its SeqName through
 * SelectedSeqName. The first entry is preselected. OK stores the name and sets DialogResult to
 * true; Cancel clears the name and sets it to false; either one closes the window.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Prototype
{
	public sealed partial class ChooseSubmission : System.Windows.Window
	{
		// user result
		public bool Accepted = false;

		// current chosen seq
		public string SelectedSeqName = null;


		public ChooseSubmission(Window main, ObservableCollection<SequenceInfo> allsubmission)
		{
			this.InitializeComponent();

			this.Title = "Choose submission";
			this.ResizeMode = ResizeMode.NoResize;
			this.Owner = main;
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			SubmissionCombo.DisplayMemberPath = @"SeqName";
			SubmissionCombo.ItemsSource = allsubmission;

			// An empty collection leaves nothing selected, so OK shows the mandatory warning.
			if (allsubmission.Count > 0)
            {
				SubmissionCombo.SelectedIndex = 0;
            }
		}

		////////////////////////////////////////////////////////////////////////////////////

		private void btnChoose_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (SubmissionCombo.SelectedIndex < 0)
				{
					MessageDialog.ShowWarning(GlobalConstants.curatorChooseSEQMandatoryMsg);
					SubmissionCombo.Focus();
					return;
				}

				SequenceInfo seq = (SequenceInfo)SubmissionCombo.SelectedItem;

				this.SelectedSeqName = seq.SeqName;

				this.DialogResult = true;
			}
			finally
			{
			}
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// Cleared so that the field is null after Cancel.
			this.SelectedSeqName = null;
			this.DialogResult = false;
		}

		private void fLoaded(object sender, RoutedEventArgs e)
		{
			try
			{
				this.SubmissionCombo.Focus();
			}
			catch
			{
			}
		}
	}
}
