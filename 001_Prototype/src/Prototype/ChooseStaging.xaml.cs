/*
 * Lets the user pick a StagingItem and loads it into the builder workspace. On OK the chosen
 * staging is passed to AdmRepoManagement.RequestStagingDetails. A non-null directory is handed,
 * together with the staging, to the workspace's LoadStagingTree, and then the window closes.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using Microsoft.Win32;

namespace Prototype
{
	public sealed partial class ChooseStaging : System.Windows.Window
	{
		// user result
		public bool Accepted = false;

		private List<StagingItem> _stagings = null;

		private UCtrBuilderWorkspace _ctrworkspace = null;

		public ChooseStaging(Window main, UCtrBuilderWorkspace ctrworkspace, List<StagingItem> stagings)
		{
			this.InitializeComponent();

			this.Title = GlobalConstants.appTitle + " - Choose staging";
			this.ResizeMode = ResizeMode.NoResize;
			this.Owner = main;
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			_stagings = stagings;
			_ctrworkspace = ctrworkspace;

			StagingCombo.DisplayMemberPath = @"StagingName";
			StagingCombo.ItemsSource = stagings;
		}


		private void btnChoose_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (StagingCombo.SelectedIndex < 0)
				{
					MessageDialog.ShowWarning(GlobalConstants.applyStagingMandatoryMsg);
					StagingCombo.Focus();
					return;
				}

				StagingItem staging = (StagingItem)StagingCombo.SelectedItem;

				// A null directory leaves the dialog open with nothing loaded, so the user can
				// pick again or cancel.
				string dir = AdmRepoManagement.RequestStagingDetails(staging);
				if(dir != null)
                {
					_ctrworkspace.LoadStagingTree(dir,staging);
					this.Close();
				}
			}
			catch (Exception ez)
            {
				// Any exception from the request or from the tree load is shown as a message, and
				// the dialog stays open.
				MessageDialog.ShowInformation(@"Unable to select staging. Currently reporting - " + ez.Message);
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
				this.StagingCombo.Focus();
			}
			catch
			{
			}
		}
	}
}
