/*
 * Registers an application with the service from a dialog owned by an AdmManageApp window, whose
 * Model supplies the application, product and version choices. Picking an application narrows the
 * product list, and picking a product narrows the version list, by matching separator-wrapped
 * identifier lists. Populate must run before OK, because it stores the path text and the
 * RepositoryInfo in PathTextBox.Tag that the request builder reads. On OK the fields are checked
 * and sent as a Validate request, and a successful reply becomes an ApplicationItem appended to
 * the model's application items.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prototype
{
    public sealed partial class DlgRegisterApplication : Window
    {
        /// <summary>
        /// The owning window, kept to reach its Model for the lookup lists and for the application
        /// items that a successful reply adds to.
        /// </summary>
        AdmManageApp window = null;
        /// <summary>
        /// Taken from the owner's Model in the constructor; the methods below go through
        /// window.Model instead.
        /// </summary>
        AddressRuleSet manager = null;

        public DlgRegisterApplication(AdmManageApp aw)
        {
            InitializeComponent();

            this.Owner = aw;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;

            window = aw;
            manager = aw.Model;

            Title = StringTable.GetString(-20686518);

            InitItemSource();

        }
        
        void InitItemSource()
        {
          // Application choices come straight from the model's named items, shown through the same
          // display member path used for the product and version lists.
          ApplicationComboBox.ItemsSource = window.Model.GetNamedItems();
          ApplicationComboBox.DisplayMemberPath = StringTable.GetString(-20654439);
        }

        void btnPromptClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnPromptOk_Click(object sender, RoutedEventArgs e)
        {
            // OK is disabled and the busy cursor shown while the request blocks; the finally block
            // restores both on every exit, including failed validation and exceptions.
            OkButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try
            {
                if (!IsValidationValid())
                    return;

                RequestGenerator rg = validationRequestGenerator();

                ServiceRequestHandler sc = new ServiceRequestHandler();
                ResponseReader rr = sc.SendRequest(rg, true);
                // On a failed reply the dialog stays open so the user can change the input; on
                // success it closes even when ValidationResponseReader added nothing.
                if (rr.IsSuccess == true)
                {
                    ValidationResponseReader(rr);
                    this.Close();
                }
            }
            finally
            {
                this.Cursor = null;
                OkButton.IsEnabled = true;
            }
        }

        RequestGenerator validationRequestGenerator()
        {
            RequestGenerator rg =
                 new RequestGenerator(
                   PrototypeModules.ManageApp, PrototypeAction.Validate, StringTable.GetString(-20686442));

            // The casts assume the three selections exist and that PathTextBox.Tag holds a
            // RepositoryInfo set by Populate; IsValidationValid checks the selections but not the
            // Tag.
            NamedItem org = (NamedItem)ApplicationComboBox.SelectedItem;
            PFMember pro  = (PFMember)ProductComboBox.SelectedItem;
            MemberProduct ver = (MemberProduct)VersionComboBox.SelectedItem;

            RepositoryInfo std = (RepositoryInfo)PathTextBox.Tag;

            String path = PathTextBox.Text.Trim();
            // Keeps the path from the first occurrence of the separator onward, separator
            // included. If the separator is absent, IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException, which leaves the OK handler after its finally block
            // runs.
            String standard = path.Substring(path.IndexOf(StringTable.GetString(-20655259)));
            standard = HrefOptions.PathTrim(standard);

            // The code is sent trimmed and upper-cased; it is the one text field IsValidationValid
            // does not require.
            rg.AddItem(StringTable.GetString(-20665316), CodeTextBox.Text.Trim().ToUpper());
            rg.AddItem(StringTable.GetString(-20665343), NameTextBox.Text.Trim());
            rg.AddItem(StringTable.GetString(-20665232), NumberTextBox.Text.Trim());
            rg.AddItem(StringTable.GetString(-20668970), org.GetValue());
            rg.AddItem(StringTable.GetString(-20668757), pro.GetIdentifier());
            rg.AddItem(StringTable.GetString(-20669140), ver.GetIdentifier());
            rg.AddItem(StringTable.GetString(-20672472), std.GetRepoId());
            rg.AddItem(StringTable.GetString(-20665242), standard);
           

            // The last two items are sent with a fixed value and an empty value, whatever the user
            // entered.
            rg.AddItem(StringTable.GetString(-20672386), StringTable.GetString(-20651086));
            rg.AddItem(StringTable.GetString(-20667074), string.Empty);

            return rg;
        }

        void ValidationResponseReader(ResponseReader rr)
        {

            // A zero or negative record count returns without adding anything, and the caller
            // still closes the dialog.
            if (rr.RecordsAffected <= 0)
            {
                return;
            }

            // Each local receives the value sent under the same key as a request field: launcher
            // the code, version the name, organization the number, then Org, Prod, Ver, Std and
            // href for application, product, version, repository and path. The constructor
            // argument order below is what places them.
            String launcher = rr.GetAttributeValue(StringTable.GetString(-20665316));
            String version = rr.GetAttributeValue(StringTable.GetString(-20665343));
            String organization = rr.GetAttributeValue(StringTable.GetString(-20665232));
            String Org = rr.GetAttributeValue(StringTable.GetString(-20668970));
            String Prod = rr.GetAttributeValue(StringTable.GetString(-20668757));
            String Ver = rr.GetAttributeValue(StringTable.GetString(-20669140));
            String Std = rr.GetAttributeValue(StringTable.GetString(-20672472));
            string href = rr.GetAttributeValue(StringTable.GetString(-20665242));
            href = HrefOptions.PathTrim(href);

            // Boolean.Parse accepts only "True" or "False", ignoring case; any other text throws
            // FormatException, which is not caught in the OK handler.
            bool IsUserRegistration = Boolean.Parse(rr.GetAttributeValue(StringTable.GetString(-20672386)));
            String id = rr.GetAttributeValue(StringTable.GetString(-20675367));
            bool assigned = Boolean.Parse(rr.GetAttributeValue(StringTable.GetString(-20686352)));

            ApplicationItem item = new ApplicationItem(Std, href, IsUserRegistration, id, version, organization, Org, Prod, Ver, launcher, assigned, window.Model);
            window.Model.GetApplicationItems().Add(item);
        }


        bool IsValidationValid()
        {

            // Checks run in screen order and stop at the first failure, showing its message and
            // moving focus to the control involved.
            if (ApplicationComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20674272));
                ApplicationComboBox.Focus();
                return false;
            }

            if (ProductComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20674296));
                ProductComboBox.Focus();
                return false;
            }

            if (VersionComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20674199));
                VersionComboBox.Focus();
                return false;
            }

            // The path is filled by Populate, so an empty path sends focus to the Browse button
            // rather than the text box.
            if (PathTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20667102));
                BrowseButton.Focus();
                return false;
            }

            if (NumberTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20667053));
                NumberTextBox.Focus();
                return false;
            }

            if (NameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20666970));
                NameTextBox.Focus();
                return false;
            }

            return true;
        }

        void privOrganization_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var products = new ObservableCollection<PFMember>();
            if (ApplicationComboBox.SelectedIndex >= 0)
            {
                NamedItem ot = (NamedItem)ApplicationComboBox.SelectedItem;
                // The key and each candidate list are both wrapped in the same separator and
                // lower-cased, so Contains matches whole list entries without regard to case: key
                // ab becomes S+ab+S, which is found in S+ab+S+abc+S but not in S+abc+S.
                String key = StringTable.GetString(-20654842) + ot.GetValue().ToLower().Trim() + StringTable.GetString(-20654842);
                ObservableCollection<PFMember> productItems = window.Model.GetMembers();
                for (int i = 0; i < productItems.Count; i++)
                {
                    PFMember item = productItems[i];
                    String child = StringTable.GetString(-20654842) + item.GetProdList().ToLower().Trim() + StringTable.GetString(-20654842);
                    if (child.Contains(key))
                    {
                        products.Add(item);
                    }
                }
            }

            // The old selection is cleared before the filtered list replaces the source; with no
            // application selected, the product list becomes empty.
            ProductComboBox.SelectedIndex = -1;
            ProductComboBox.ItemsSource = products;
            ProductComboBox.DisplayMemberPath = StringTable.GetString(-20654439);
        }

        void privProduct_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vers = new ObservableCollection<MemberProduct>();

            if (ProductComboBox.SelectedIndex >= 0)
            {
                PFMember pro = (PFMember)ProductComboBox.SelectedItem;
                // The same whole-entry match as for products, keyed on the selected product's
                // identifier and tested against each version's product list.
                String pkey = StringTable.GetString(-20654842) + pro.GetIdentifier().ToLower().Trim() + StringTable.GetString(-20654842);
                ObservableCollection<MemberProduct> vl = window.Model.GetProducts();
                for (int i = 0; i < vl.Count; i++)
                {
                    MemberProduct item = vl[i];
                    String child = StringTable.GetString(-20654842) + item.GetProdList().ToLower().Trim() + StringTable.GetString(-20654842);
                    if (child.Contains(pkey))
                    {
                        vers.Add(item);
                    }
                }
            }
            VersionComboBox.SelectedIndex = -1;
            VersionComboBox.ItemsSource = vers;
            VersionComboBox.DisplayMemberPath = StringTable.GetString(-20654439);
        }

        private void privVersion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void btnPromptStdBrowse_Click(object sender, RoutedEventArgs e)
        {
        }

        public void Populate(RepositoryInfo aso, String path, String doc, String or)
        {
            // The path is shown trimmed by HrefOptions.PathTrim, while the RepositoryInfo travels
            // in the Tag for the request builder.
            PathTextBox.Text = HrefOptions.PathTrim(path);
            CodeTextBox.Text = or;
            PathTextBox.Tag = aso;

            XmlDocument xdocument = new XmlDocument();
            // A null XmlResolver stops the document from resolving external resources such as DTDs
            // or entities while loading; LoadXml throws XmlException on malformed text.
            xdocument.XmlResolver = null;
            xdocument.LoadXml(doc);

            XmlNode root = xdocument.DocumentElement;
            // Walks only the root's direct children, reading one attribute from each.
            for (int i = 0; i < root.ChildNodes.Count; i++)
            {
                XmlNode node = root.ChildNodes[i];
                String name = XMLQuery.GetAttribute(node, StringTable.GetString(-20645730));
                SequenceLabel vi = new SequenceLabel(name);
            }
        }

    }
}
