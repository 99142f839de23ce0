using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    public sealed partial class DlgBrowseRepoPath : Window
    {
		private AddressRuleSet _mainWindow = null;
		private LookupItem _appVar;
		private string _newID;
		private string _newPath;
		private DlgCreateApplication _dlgCreateApplication = null;
		private RepositoryInfo _selectRepo = null;

		/* Constructor  */
		public DlgBrowseRepoPath(DlgCreateApplication parent, AddressRuleSet mainWindow,  LookupItem appVar, string newID,
							string newPath, RepositoryInfo catalog)			
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			this.Owner = parent;
			this.ResizeMode = ResizeMode.NoResize;

            _mainWindow = mainWindow;    
            _appVar = appVar;
            _newID = newID;
            _newPath = newPath;

			// Save the pointer to the parent because we need it to return the results
			// of the browse operation back to the parent (which the browse was called from).
			_dlgCreateApplication = parent;
			_selectRepo = catalog;

			this.Title = StringConsts.WindowTitleBrowseNewAppRepository;
			LoadRepositoryComboBox();
		}

        /*  Methods - General   */
		private void LoadRepositoryComboBox()
		{
			// Load the entire list of repositories into the combo box.
			repoSelector.ItemsSource = _mainWindow.GetRepositories();
			repoSelector.DisplayMemberPath = StringConsts.CombineRepoNameVersion;

            // Quick trick to select the current repo from the catalog that this application version is sourced in.
            if(_selectRepo != null)
            {
                for ( int i = 0; i < _mainWindow.GetRepositories().Count; i++ )
			    {
                    RepositoryInfo repoData = _mainWindow.GetRepositories()[i];
                    // Repositories are matched by id text rather than by object reference, so a
                    // catalog from another list still selects its entry. With no match nothing is
                    // selected and Select is refused.
                    if ( TextOption.TextEquals(repoData.GetRepoId(), _selectRepo.GetRepoId()) )
                    {
					    // Select the current repo from the catalog that this application version is sourced in.
					    // User can still look at other repos (and select them as their target
					    // of course).
					    repoSelector.SelectedIndex = i;
					    break;
				    }
                }
			}

            // Preload the text fields
			folderNameTextBox.Text = _newID;
			// Setting these texts fires the TextChanged handlers, so the preview path is built as
			// soon as the dialog is set up.
			basePathTextBox.Text = _appVar.Key.ToUpper();
		}

        /*  Form events - General   */
		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void OnSelectClick(object sender, RoutedEventArgs e)
		{
			// Make sure we have a selection before we execute.
			if ( repoSelector.SelectedIndex < 0 )
			{
				MessageDialog.ShowInformation(StringConsts.ErrorNoRepositorySelected);
				repoSelector.Focus();
			}
			else if (folderNameTextBox.Text.Trim().Length <= 0 )
			{
				MessageDialog.ShowInformation(StringConsts.ErrorNoFolderNameEntry);
				folderNameTextBox.Focus();
			}
			else
			{
                // Repo where new application should reside.  The catalog contains the eclectic
				// version combining the repo name and selected version of the repository.
				RepositoryInfo repo = (RepositoryInfo)repoSelector.SelectedItem;

				// Notify the calling dialog that the repository and path have been selected.
				_dlgCreateApplication.SetRepositoryPath ( repo, resultPathTextBox.Text.Trim() );
				this.Close();
			}
		}

		private void OnItemChange_Selected(object sender, SelectionChangedEventArgs e)
		{
			ConditionalBuildAppPath();
		}

		private void OnItemChange_TextChanged(object sender, TextChangedEventArgs e)
		{
			ConditionalBuildAppPath();
		}

		private void OnItemGo_TextChanged(object sender, TextChangedEventArgs e)
		{
			ConditionalBuildAppPath();
		}

		// Functionality:
		// As soon as the user has typed something into the text fields the dialog will try
		// to preview the app path for the user... This is called from the on activate events
		// of the dialog fields (including combo selection).
		private void ConditionalBuildAppPath()
		{
			// Only build the path if a repository is selected.
			if ( repoSelector.SelectedIndex >= 0 )
			{
				RepositoryInfo repo = (RepositoryInfo)repoSelector.SelectedItem;
				// Example: repository "R", base "P", folder "F" gives the repository marker
				// followed by P and F joined through PathOptions.Combine.
				string preMark = StringConsts.KeyOpenPart + repo.RepoName + StringConsts.KeyClosePart;
				string versionAndFolder = PathOptions.Combine(basePathTextBox.Text.Trim(), folderNameTextBox.Text.Trim());
				resultPathTextBox.Text = PathOptions.Combine(preMark, versionAndFolder);
			}
			else
			{
				resultPathTextBox.Text = string.Empty;
			}
		 }
	}
}
