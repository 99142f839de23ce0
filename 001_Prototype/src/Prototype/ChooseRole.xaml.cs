/*
 * Sets one access role and one set of module letters on a batch of UserRecord objects. Roles come
 * from the AddressRuleSet user roles. The constructor preselects the role and the three permission
 * boxes only where every passed record shares the same value. On OK the chosen role and a letter
 * string built from the boxes are written into each record, and each record then reloads its role
 * name from the rule set.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Prototype
{
	// ******************
	// * ChooseRole     *
	// ******************

	public sealed partial class ChooseRole : System.Windows.Window
	{
		// user result
		public bool Accepted = false;

		private AddressRuleSet _repor = null;

		private List<UserRecord> _metarolecsvs = null;

		// constructor
		// --------------------------------
		public ChooseRole(Window main, AddressRuleSet repor, List<UserRecord> metarolecsvs)
		{
			this.InitializeComponent();

			this._repor = repor;
			this.Title = GlobalConstants.appTitle + " - Choose access role";
			this.ResizeMode = ResizeMode.NoResize;
			this.Owner = main;
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			_metarolecsvs = metarolecsvs;

			RoleCombo.DisplayMemberPath = @"RoleName";
			RoleCombo.ItemsSource = repor.GF_GET_ListOf_UserRoles();

			// An empty list leaves the combo and the boxes as they were initialised; a single
			// record matches itself, so its values are used.
			if (metarolecsvs.Count > 0)
			{
				UserRecord rolecsv = metarolecsvs[0];

				bool allMatch = true;
				bool allMatchModule = true;

				for (int i = 1; i < metarolecsvs.Count; i++)
				{
					UserRecord role = metarolecsvs[i];

					allMatch = allMatch && TextOption.TextEquals(role.GetRoleKey(), rolecsv.GetRoleKey());
					allMatchModule = allMatchModule && TextOption.TextEquals(role.Module, rolecsv.Module);
				}

				// Selects the first role whose id matches the shared role key; if none matches,
				// the combo stays empty and OK will warn.
				if (allMatch)
				{
					for (int i = 0; i < this._repor.GF_GET_ListOf_UserRoles().Count; i++)
					{
						RolePermission user = _repor.GF_GET_ListOf_UserRoles()[i];
						if (TextOption.TextEquals(user.GetRoleId(), rolecsv.GetRoleKey()))
						{
							RoleCombo.SelectedIndex = i;
							break;
						}
					}
				}

				if (allMatchModule)
				{
					// A shared module of "none" leaves all three boxes at their initial state.
					if (!TextOption.TextEquals(@"none", rolecsv.Module))
					{
						string strmodule = rolecsv.Module.ToLower().Trim();

						// Letters map to boxes: "w" sets View, "r" sets Edit and "u" sets Run,
						// matching the letters written on OK.
						ViewCheck.IsChecked = strmodule.Contains(@"w");
						RunCheck.IsChecked = strmodule.Contains(@"u");
						EditCheck.IsChecked = strmodule.Contains(@"r");
					}
				}
			}
		}



		private void btnChoose_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (RoleCombo.SelectedIndex < 0)
				{
					MessageDialog.ShowWarning(GlobalConstants.applyUserAccessMandatoryMsg);
					RoleCombo.Focus();
					return;
				}

				RolePermission user = (RolePermission)RoleCombo.SelectedItem;

				// Letters are appended in the order R, W, U, so Edit plus Run gives "RU" and no
				// checked box gives an empty string. The same string is written to every record.
				for (int id = 0; id < this._metarolecsvs.Count; id++)
				{
					UserRecord role = this._metarolecsvs[id];

					role.SetRoleKey(user.GetRoleId());
					string module = string.Empty;
					if (EditCheck.IsChecked == true) module = @"R";
					if (ViewCheck.IsChecked == true) module += @"W";
					if (RunCheck.IsChecked == true) module += @"U";

					if (EditCheck.IsChecked == true && ViewCheck.IsChecked == true && RunCheck.IsChecked == true)
					{
						module = @"RWU";
					}

					module = module.Trim(',');

					role.Module = module;
					// Called after the key and the module are set, with the same rule set the role
					// list came from.
					role.LoadRoleName(_repor);
				}

				this.Close();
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
				this.RoleCombo.Focus();
			}
			catch
			{
			}
		}

	}
	// ******************
	// * ChooseRole *
	// ******************
}
