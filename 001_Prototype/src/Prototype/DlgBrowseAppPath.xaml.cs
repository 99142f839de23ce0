using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.State;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    public sealed partial class DlgBrowseAppPath : Window
    {
		/// <summary>
		/// Only assigned in the constructor here; the browse itself reads the combo box rather than
		/// these fields.
		/// </summary>
		private AddressRuleSet _mainWindow = null;
		private LookupItem _appVar;
		private string _newID;
		private string _newPath;
		private DlgBulkRegister _dlgBrowseApp = null;
		private ObservableCollection<AppCache> _treeViewItemCollection = null;

		/* Constructor  */
		public DlgBrowseAppPath(DlgBulkRegister parent, AddressRuleSet mainWindow, LookupItem appVar, string newID, 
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
			_dlgBrowseApp = parent;

			this.Title = StringConsts.WindowTitleSelectTargetPath;

			// Setup the repo drop-down to only contain the current selected repo.  You can 
			// only browse the selected repo anyway... so there's not much purpose of
			// giving the user a list with more than this one selection inside it.
			LoadRepositoryComboBox(catalog);
		}

		/// <summary>
		/// Builds the one-item repository list and the empty tree collection. The collection is
		/// created here, so it exists before any browse or selection handler runs.
		/// </summary>
		private void LoadRepositoryComboBox(RepositoryInfo catalog)
		{
			_treeViewItemCollection = new ObservableCollection<AppCache>();

			ObservableCollection<RepositoryInfo> repositories = new ObservableCollection<RepositoryInfo>();
			repositories.Add(catalog);
			// The combo box is disabled below, so index 0 stays selected and the repository used
			// for every request is always this catalog.
			repoComboBox.ItemsSource = repositories;
			repoComboBox.DisplayMemberPath = StringConsts.CombineRepoNameVersion;
			repoComboBox.SelectedIndex = 0;
			repoComboBox.IsEnabled = false;
		}

        /*  Form events - General   */
		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void OnSelectClick(object sender, RoutedEventArgs e)
		{
			// Make sure we have a selection before we execute.
			if (repoComboBox.SelectedIndex < 0)
			{
				MessageDialog.ShowInformation(StringConsts.ErrorNoRepositorySelected);
				repoComboBox.Focus();
			}
			else if (keyTextBox.Text.Trim().Length <= 0)
			{
				MessageDialog.ShowInformation(StringConsts.ErrorNoPathSelected);
				appTree.Focus();
			}
			else
			{
				// The text check above only proves the box is non-empty; the path handed back is
				// taken from the selected tree item's Key, not from the typed text.
				AppCache item = (AppCache)appTree.SelectedItem;

				string selectedRepoPath = item.Key;

				// Hand the selected path back to the calling dialog.
				_dlgBrowseApp.SetPathText(selectedRepoPath);

				this.Close();
			}
		}

		private void OnRepositorySelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		private void OnBrowseClick(object sender, RoutedEventArgs e)
		{
			// Sanity - can't browse for versions if no repository exists
			if ( repoComboBox.SelectedIndex < 0 )
			{
				MessageDialog.ShowInformation(StringConsts.ErrorNoRepositorySelected);
				repoComboBox.Focus();
			}
			else
			{
				fetchButton.IsEnabled = false;
				this.Cursor = Cursors.AppStarting;

				try
				{
					// Clears earlier results so a repeated Browse rebuilds the tree from the top
					// instead of appending a second copy.
					_treeViewItemCollection.Clear();

                    // A null parent sends an empty path, which asks the service for the top level
                    // of the repository.
                    RequestGenerator request = GenerateRequest(null);

                    ServiceRequestHandler manager = new ServiceRequestHandler();
                    ResponseReader reader = manager.SendRequest(request, true);
                    // On a failed response nothing is shown, and the tree stays empty because it
                    // was already cleared.
                    if(reader.IsSuccess)
                    {
                        string displayTitle = reader.GetAttributeValue(ServiceConsts.repo);
                        PerformBrowse(reader.Response, displayTitle);
                    }

				}
				finally
				{
					// Runs even if the request or parse throws, so the button is never left
					// disabled and the busy cursor never stays on.
					fetchButton.IsEnabled = true;
					this.Cursor = null;
				}
			}
		}

		/*  Methods - General   */
        private RequestGenerator GenerateRequest(AppCache parentItem)
        {
			// Establish the parent path
			// The parent path will start at the app repo base and will end with the tree item selected.
			// We need to be sure we trim it... so that the format is what the service expects.  The
			// service also expects the path to start at the path repo base (hence the Substring), because
			// the Repo will be  passed in  as its own physical argument.  
			string parentPath = string.Empty;
            if(parentItem != null)
            {
                string path = parentItem.Key;
                path = HrefOptions.PathTrim(path);
                int index = path.IndexOf(StringConsts.AppPathRepoAnchorToken);
                // The anchor must occur after position 0; at 0 or when absent the path stays empty
                // and the request falls back to the repository top level.
                if (index > 0)
                {
					// Keeps the anchor token itself, e.g. a key "prefix/ANCHOR/a/b" yields
					// "ANCHOR/a/b" after trimming.
					parentPath = path.Substring(index);
					parentPath = HrefOptions.PathTrim(parentPath);
                }
            }

            RequestGenerator request = new RequestGenerator(PrototypeModules.FileSystem, PrototypeAction.Browse, ServiceConsts.browseapp);
			RepositoryInfo repository = (RepositoryInfo)repoComboBox.SelectedItem;

			request.AddItem(ServiceConsts.repo, repository.RepoName);
			request.AddItem(ServiceConsts.version, repository.GetRepoId());
			request.AddItem(ServiceConsts.path, parentPath);

            return request;
        }

		private void PerformBrowse(string dataToParse, string displayTitle)
		{
			// Give the collection to the tree view control prior loading it with items..
			// We want to dynamically parse out the children of the tree so the collection must
			// be bound to the presentation control prior to us loading it with items.
			appTree.ItemsSource = _treeViewItemCollection;
			_treeViewItemCollection.Clear();

			XmlDocument doc=new XmlDocument();
			// With no resolver, external entities and DTDs in the service response are not fetched
			// while loading.
			doc.XmlResolver = null;
			doc.LoadXml(dataToParse);
			XmlNode rootNode = doc.DocumentElement;
			for ( int i = 0; i < rootNode.ChildNodes.Count; i++ )
			{
				XmlNode elementNode = rootNode.ChildNodes[i];
				// Stamps the repository title onto each top-level element so the key built for it
				// can include the repository.
				XMLQuery.SetAttribute(elementNode, ServiceConsts.repo, displayTitle);
				ParseBrowseConfig(elementNode, null);
			}
		}

		private void ParseBrowseConfig(string showConfigResponse, AppCache parentItem)
		{
			// Walk the top level of the browse response.
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(showConfigResponse);
			XmlNode rootNode = doc.DocumentElement;

			for ( int i = 0; i < rootNode.ChildNodes.Count; i++ )
			{
				XmlNode elementNode = rootNode.ChildNodes[i];
				ParseBrowseConfig(elementNode, parentItem);
			}
		}

		// Load the node data from the server into a tree item and then
		// adds the tree node into the tree control.
		private void ParseBrowseConfig(XmlNode elementNode, AppCache parentItem)
		{
			AppCache itemData = new AppCache();
			itemData.Text = XMLQuery.GetAttribute(elementNode, ServiceConsts.name);
			itemData.Type = XMLQuery.GetAttribute(elementNode, ServiceConsts.type);
			// The "sub" attribute must be an integer; a missing or non-numeric value makes
			// int.Parse throw, which aborts the whole browse or load.
			itemData.Count = int.Parse(XMLQuery.GetAttribute(elementNode, ServiceConsts.sub));

			// If this is a top level node, add it to the tree control contents directly
			if ( parentItem == null )
			{
				// Top-level keys start from the hosted-environment marker and repository title;
				// every child key extends its parent's key, so a key is the full path from the
				// root.
				string repo = StringConsts.KeyOpenPart + XMLQuery.GetAttribute(elementNode, ServiceConsts.repo) + StringConsts.KeyClosePart;
				itemData.Key = repo + StringConsts.KeyClosePartSeparator + itemData.Text;
				_treeViewItemCollection.Add(itemData);
			}
			else
			{
				// Otherwise, add it to the parent's child member list instead.
				itemData.Key = parentItem.Key + StringConsts.KeyClosePartSeparator + itemData.Text;
				itemData.SetParent(parentItem);
				// Adding to ChildList shows the node under its parent, because the tree's template
				// binds to ChildList.
				parentItem.ChildList.Add(itemData);
			}

			// Nested elements in the same response are added as deeper levels, so one response can
			// fill several tiers.
			for ( int i = 0; i < elementNode.ChildNodes.Count; i++ )
			{
				// Invoke the root tree view item containing the children list at this tier as the
				// parent of all children tier to creates "sub-sub" entries.
				XmlNode childNode = elementNode.ChildNodes[i];
				ParseBrowseConfig(childNode, itemData);
			}
		}

		// The user has selected a tree item; show its path and load its children on demand.
		private void TreeSelection_Changed(object sender, RoutedPropertyChangedEventArgs<Object> e)
		{
			try
			{
                // Populate the textbox so the user can see the directory path.
				AppCache item = (AppCache)appTree.SelectedItem;
				// When the selection is cleared, item is null and the Count test below throws; the
				// empty catch absorbs it.
				if ( item != null )
				{
					keyTextBox.Text = item.Key;
				}
				else
				{
					keyTextBox.Text = string.Empty;
				}

				// Loads children only when the server reports some and none are loaded yet, so
				// each branch is fetched at most once per browse.
				if(item.Count > 0 && item.ChildList.Count == 0 )
				{
					RequestGenerator request = GenerateRequest(item);

                    ServiceRequestHandler manager = new ServiceRequestHandler();
                    ResponseReader reader = manager.SendRequest(request, true);
                    if(reader.IsSuccess)
                    {
                        // This parse is item specific -- not the top level root at all
                        ParseBrowseConfig(reader.Response, item);
                        // Called only after a successful parse, so a failed request leaves the
                        // branch empty and a later reselect retries it.
                        item.RefreshChildren();
                    }
				}
			}
			catch 
			{
			}
		}
	}
}
