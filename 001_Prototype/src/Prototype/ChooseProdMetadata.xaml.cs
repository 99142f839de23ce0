/*
 * Assigns one product, version and release to a batch of ApplicationItem objects through three
 * cascading combo boxes. Products come from the AddressRuleSet named items. Choosing a product
 * refills the version list with the members whose product list names it, and choosing a version
 * refills the release list the same way. The constructor preselects each level, in the order
 * product, version, release, only where every passed item agrees on it. On OK all three values are
 * written into every passed item, and Cancel sets a false dialog result.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using Microsoft.Win32;


namespace Prototype
{
	// **********************************************
	// * ChooseProdMetadata - Choose prod metadata  *
	// **********************************************

	public sealed partial class ChooseProdMetadata : System.Windows.Window
	{
		// user result
		public bool Accepted = false;

		/// <summary>
		/// Supplies the products, members and releases; it is read by the constructor and by both
		/// selection handlers.
		/// </summary>
		private AddressRuleSet _repor = null;

		private List<ApplicationItem> _metacsvs = null;

		// constructor
		// --------------------------------
		public ChooseProdMetadata(Window main, AddressRuleSet repor, List<ApplicationItem> metacsvs)
		{
			this.InitializeComponent();

			this._repor = repor;
			this.Title = GlobalConstants.appTitle + " - Choose prod metadata";
			this.ResizeMode = ResizeMode.NoResize;
			this.Owner = main;
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			_metacsvs = metacsvs;

			ProductCombo.ItemsSource = _repor.GetNamedItems();
			ProductCombo.DisplayMemberPath = @"TrueNameL1";

			// Any exception while preselecting is caught and ignored, leaving whatever selections
			// were already made.
			try
			{
				// An empty list preselects nothing. With one item the comparison loop never runs,
				// so all three flags stay true and that item's values are used.
				if (metacsvs.Count > 0)
				{
					ApplicationItem metacsv = metacsvs[0];

					bool allMatch = true;
					bool allMatchMap = true;
					bool allMatchRepo = true;

					// Each flag stays true only if every later item matches the first item, as
					// compared by TextOption.TextEquals.
					for (int i = 1; i < metacsvs.Count; i++)
					{
						ApplicationItem meta = metacsvs[i];

						allMatch = allMatch && TextOption.TextEquals(meta.GetCategory(), metacsv.GetCategory());
						allMatchMap = allMatchMap && TextOption.TextEquals(meta.GetSubCategory(), metacsv.GetSubCategory());
						allMatchRepo = allMatchRepo && TextOption.TextEquals(meta.GetSectionCode(), metacsv.GetSectionCode());
					}

					bool found = false;

					// Selects the first named item whose value matches the shared category; if
					// none matches, found stays false and the later steps are skipped.
					if (allMatch)
					{
						for (int i = 0; i < this._repor.GetNamedItems().Count; i++)
						{
							NamedItem repomap = _repor.GetNamedItems()[i];

							if (TextOption.TextEquals(repomap.GetValue(), metacsv.GetCategory()))
							{
								found = true;
								ProductCombo.SelectedIndex = i;
								break;
							}
						}
					}

					// found is reset here, so the release step needs a matched version. If
					// allMatchMap is false, this step is skipped and found keeps its product
					// result, so a shared section code can still be preselected.
					if (allMatchMap && found)
					{
						found = false;
						// Reads whatever list VersionCombo holds after the product selection; if
						// that list is null, no version is chosen.
						System.Collections.ObjectModel.ObservableCollection<PFMember> itemsSrc = (System.Collections.ObjectModel.ObservableCollection<PFMember>)VersionCombo.ItemsSource;
						if (itemsSrc != null)
						{
							for (int i = 0; i < itemsSrc.Count; i++)
							{
								PFMember repo = itemsSrc[i];

								if (TextOption.TextEquals(repo.GetIdentifier(), metacsv.GetSubCategory()))
								{
									found = true;	

									VersionCombo.SelectedIndex = i;
									break;
								}
							}
						}
					}


					if (allMatchRepo && found)
					{
						System.Collections.ObjectModel.ObservableCollection<MemberProduct> itemsSrc = (System.Collections.ObjectModel.ObservableCollection<MemberProduct>)ReleaseCombo.ItemsSource;
						if (itemsSrc != null)
						{
							for (int i = 0; i < itemsSrc.Count; i++)
							{
								MemberProduct entity = itemsSrc[i];

								if (TextOption.TextEquals(entity.GetIdentifier(), metacsv.GetSectionCode()))
								{
									ReleaseCombo.SelectedIndex = i;
									break;
								}
							}
						}
					}
					
				}
            }
            catch
            {

            }
		}

		private void btnChoose_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The combos are checked from top to bottom, and the first empty one gets a
				// warning and focus; nothing is written until all three have a selection.
				if (ProductCombo.SelectedIndex < 0)
				{
					MessageDialog.ShowWarning(GlobalConstants.applyRepoMapMandatoryMsg);
					ProductCombo.Focus();
					return;
				}

				if (VersionCombo.SelectedIndex < 0)
				{
					MessageDialog.ShowWarning(GlobalConstants.applyRepoMandatoryMsg);
					VersionCombo.Focus();
					return;
				}

				if (ReleaseCombo.SelectedIndex < 0)
				{
					MessageDialog.ShowWarning(GlobalConstants.applyRepoEntityMandatoryMsg);
					ReleaseCombo.Focus();
					return;
				}

				NamedItem reposmap = (NamedItem)ProductCombo.SelectedItem;
				PFMember repo = (PFMember)VersionCombo.SelectedItem;
				MemberProduct entity = (MemberProduct)ReleaseCombo.SelectedItem;

				
				// Every item gets the same three values, and UpdateDisplayTexts is called on each
				// item after its setters.
				for (int id = 0; id < this._metacsvs.Count; id++)
				{
					ApplicationItem metacsv = this._metacsvs[id];

					metacsv.SetCategory(reposmap.GetValue());
					metacsv.SetSubCategory(repo.GetIdentifier());
					metacsv.SetSectionCode(entity.GetIdentifier());
					metacsv.UpdateDisplayTexts();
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
				this.ProductCombo.Focus();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Both sides are wrapped in hyphens, so the product value "ABC" matches a member whose
		/// list is "abc-def" ("-abc-def-" contains "-abc-") but not one whose list is "abcd". With
		/// no product selected, the version list is left empty.
		/// </summary>
		private void cmbRepoMap_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			System.Collections.ObjectModel.ObservableCollection<PFMember> slsRepos = new System.Collections.ObjectModel.ObservableCollection<PFMember>();

			if (ProductCombo.SelectedIndex >= 0)
			{
				NamedItem repomap = (NamedItem)ProductCombo.SelectedItem;

				string repomapname = @"-" + repomap.GetValue().ToLower().Trim() + @"-";

				System.Collections.ObjectModel.ObservableCollection<PFMember> repos = _repor.GetMembers();
				for (int id = 0; id < repos.Count; id++)
				{
					PFMember repo = repos[id];

					string reponame = @"-" + repo.GetProdList().ToLower().Trim() + @"-";

					bool found = reponame.Contains(repomapname);

					if (found)
					{
						slsRepos.Add(repo);
					}

				}
			}

			// The old version selection is cleared before the new list is attached.
			VersionCombo.SelectedIndex = -1;
			VersionCombo.ItemsSource = slsRepos;
			VersionCombo.DisplayMemberPath = @"TrueNameL1";
		}

		/// <summary>
		/// Builds the release list in the same way, from the GetProducts entries whose product list
		/// contains the selected member's identifier.
		/// </summary>
		private void cmbRepos_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			System.Collections.ObjectModel.ObservableCollection<MemberProduct> slsEntities = new System.Collections.ObjectModel.ObservableCollection<MemberProduct>();

			if (VersionCombo.SelectedIndex >= 0)
			{
				PFMember repo = (PFMember)VersionCombo.SelectedItem;

				string reponame = @"-" + repo.GetIdentifier().ToLower().Trim() + @"-";

				System.Collections.ObjectModel.ObservableCollection<MemberProduct> repoentities = this._repor.GetProducts();
				for (int id = 0; id < repoentities.Count; id++)
				{
					MemberProduct entity = repoentities[id];

					string entityname = @"-" + entity.GetProdList().ToLower().Trim() + @"-";

					bool found = entityname.Contains(reponame);

					if (found)
					{
						slsEntities.Add(entity);
					}
				}
			}

			ReleaseCombo.SelectedIndex = -1;
			ReleaseCombo.ItemsSource = slsEntities;
			ReleaseCombo.DisplayMemberPath = @"TrueNameL1";
		}

	}
	// ******************
	// * ChooseProdMetadata *
	// ******************
}
