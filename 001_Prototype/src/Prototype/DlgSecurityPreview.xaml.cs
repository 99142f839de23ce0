/*
 * Shows which applications a chosen user can reach, as a tree built from the service's security
 * report. Preview sends a Report request for the selected user and parses the returned XML into
 * AppCache nodes under a synthetic root labelled with the user's name, and the tree is bound to
 * the items collection. Selecting a tree node fills the details grid with every application node
 * found at or below it. Both collections are created once in the constructor and refilled in
 * place, so the grid binding set there stays valid.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Prototype
{
    public sealed partial class DlgSecurityPreview : Window
    {
        ObservableCollection<AppCache> items = null;
        ObservableCollection<ApplicationItem> authorizations = null;


        public DlgSecurityPreview(Window aw, ObservableCollection<UserRecord> users)
        {
            
            InitializeComponent();

            Title = GlobalConstants.appTitle + StringTable.GetString(-20685325);

            ResizeMode = System.Windows.ResizeMode.NoResize;
            this.Owner = aw;
            // The dialog is sized 50 units smaller than its owner in each direction and centered
            // on it.
            this.Height = aw.Height - 50;
            this.Width = aw.Width - 50;
            
            items = new ObservableCollection<AppCache>();
            authorizations = new ObservableCollection<ApplicationItem>();

            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            UserComboBox.DisplayMemberPath = StringTable.GetString(-20666334);
            UserComboBox.ItemsSource = users;
            DetailsGrid.ItemsSource = authorizations;
        }
        
        

        private void privLoad_Click(object sender, RoutedEventArgs e)
        {
            if (UserComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowWarning(StringTable.GetString(-20685355));
                UserComboBox.Focus();
                return;
            }

            PreviewButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;

            try
            {

                UserRecord user = (UserRecord)UserComboBox.SelectedItem;

                // Clearing the shared collection drops the previous user's tree before the new
                // report arrives, even if the request then fails.
                items.Clear();
                PolicyTree.ItemsSource = items;

                RequestGenerator rg =
                        new RequestGenerator(
                            PrototypeModules.Security, PrototypeAction.Report, StringTable.GetString(-20645378));

                    // The request identifies the user by both id and user name.
                    rg.AddItem(StringTable.GetString(-20685365), user.GetUserId());
                    rg.AddItem(StringTable.GetString(-20685273), user.UserName);

                ServiceRequestHandler sc = new ServiceRequestHandler();
                ResponseReader rr = sc.SendRequest(rg, true);
                if (rr.IsSuccess == true)
                {
                    String html = rr.Response;
                    SecurityReporter(html, user.UserName);
                }
            }
            finally
            {
                PreviewButton.IsEnabled = true;
                this.Cursor = null;
            }
        }

        void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog; false is reported
            // whatever was viewed.
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                UserComboBox.Focus();
            }
            catch { }
        }

        void privTree_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

         /// <summary>
         /// Rebuilds the details grid on every selection change. A null selection leaves it empty,
         /// and any error while building is swallowed, leaving a partial or empty list.
         /// </summary>
         private void SelChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            authorizations.Clear();
            try
            {
              AppCache item = (AppCache)PolicyTree.SelectedItem;
              if (item != null) 
              {
                  BuildAuthList(item);
              }
            }
            catch {}
        }

        private void SecurityReporter(String XmlData, String UserName)
        {
            XmlDocument xdocument = new XmlDocument();
            xdocument.XmlResolver = null;
            xdocument.LoadXml(XmlData);

            XmlNode root = xdocument.DocumentElement;

            // The synthetic root wraps the document element itself, and the report's top-level
            // children become its children.
            AppCache rootItem = new AppCache(
                StringTable.GetString(-20645722),
                StringTable.GetString(-20685283) + UserName + StringTable.GetString(-20691118), 
                StringTable.GetString(-20645719), root);

            rootItem.SetPath(StringTable.GetString(-20685310));

             items.Add(rootItem);
            for (Int32 i = 0; i < root.ChildNodes.Count; i++)
            {
                XmlNode node = root.ChildNodes[i];
                NodeTree(node, rootItem);
            }
            rootItem.IsExpanded = true;
        }

        /// <summary>
        /// Creates an AppCache from three attributes of the node, then recurses depth-first through
        /// all its child nodes. Each path is the parent's path, a separator and the node's name, so
        /// node b under node a under root path R gets R+S+a+S+b. With no parent, the node starts
        /// its own path and is added to the top-level items.
        /// </summary>
        private void NodeTree(XmlNode aNode, AppCache aParent)
        {
            String name  = XMLQuery.GetAttribute(aNode, StringTable.GetString(-20650015));
            String dName = XMLQuery.GetAttribute(aNode, StringTable.GetString(-20645730));
            String type  = XMLQuery.GetAttribute(aNode, StringTable.GetString(-20645759));

            AppCache item = new AppCache(name, dName, type, aNode);
            if (aParent == null)
            {
                item.SetPath(name);
                items.Add(item);
            }
            else
            {
                item.SetPath(aParent.GetPath() + StringTable.GetString(-20655259) + name);
                aParent.ChildList.Add(item);
            }

            for (Int32 i = 0; i < aNode.ChildNodes.Count; i++)
            {
                XmlNode node = aNode.ChildNodes[i];
                NodeTree(node, item);
            }
        }

        private void privExpandAll_Click(object sender, RoutedEventArgs e)
        {
            AppCache item = (AppCache)PolicyTree.SelectedItem;
            ExpandCollapseAll(item, true);
        }

        private void privCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            AppCache item = (AppCache)PolicyTree.SelectedItem;
            ExpandCollapseAll(item, false);
        }

        /// <summary>
        /// Sets the expansion state on the node and every descendant; a null node, as when nothing
        /// is selected, does nothing.
        /// </summary>
        private void ExpandCollapseAll(AppCache aNode, bool aExpand)
        {
            if (aNode == null)
                return;

            aNode.IsExpanded = aExpand;
            for (Int32 i = 0; i < aNode.ChildList.Count; i++)
            {
                AppCache node = aNode.ChildList[i];
                ExpandCollapseAll(node, aExpand);
            }
        }

        /// <summary>
        /// A depth-first search for nodes of one kind. Each match becomes an ApplicationItem filled
        /// from its XML attributes and added to the grid, and the search does not go below a match.
        /// Other nodes pass the search on to their children.
        /// </summary>
        private void BuildAuthList(AppCache aNode)
        {
            if (TextOption.TextEquals(aNode.GetKind(), StringTable.GetString(-20645691)))
            {
                ApplicationItem item = new ApplicationItem();
                item.SetItemId(XMLQuery.GetAttribute(aNode.GetNode(), StringTable.GetString(-20650015)));
                item.AppName = XMLQuery.GetAttribute(aNode.GetNode(), StringTable.GetString(-20645730));
                item.AppNumber = XMLQuery.GetAttribute(aNode.GetNode(), StringTable.GetString(-20665232));
                item.RCode = XMLQuery.GetAttribute(aNode.GetNode(), StringTable.GetString(-20665316));
                item.Path = XMLQuery.GetAttribute(aNode.GetNode(), StringTable.GetString(-20665242));
                authorizations.Add(item);
            }
            else
            {
                if (aNode.ChildList != null && aNode.ChildList.Count > 0)
                {
                    for (int i = 0; i < aNode.ChildList.Count; i++)
                    {
                        BuildAuthList(aNode.ChildList[i]);
                    }

                }
            }
        }
    }
}
