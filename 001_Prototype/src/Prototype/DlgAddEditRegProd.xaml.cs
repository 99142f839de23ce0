/*
 * Adds or edits a MenuNode in the host's filtered list, taking its path from four fixed type
 * entries and its title from the host's column titles or from typed text. Init fills both combo
 * boxes before the constructor writes any edited values into them. Saving requires a selected type
 * and a non-empty name, and rejects a path/title pair that another node already uses. It then
 * updates the node in place, or appends a new one, and closes without sending any request.
 */
namespace Prototype
{
    using Business.Model.Lib;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for DlgAddEditRegProd.xaml
    /// </summary>
    public sealed partial class DlgAddEditRegProd : Window
    {
        private MenuNode editedNode = null;
        private SequenceHost host = null;

        public DlgAddEditRegProd(SequenceHost owner, MenuNode value)
        {
            this.InitializeComponent();
            // The dialog is owned by the host's StepDialog window, not by the host itself.
            this.Owner = owner.StepDialog;
            this.ResizeMode = ResizeMode.NoResize;

            this.editedNode = value;
            this.host = owner;
            // Init has to run before the edit branch sets the combo box text, so the lists are
            // already filled by then.
            this.Init();
            
            if (this.editedNode == null)
            {
                this.Title = ConstantValue.ADD_TITLE;
            }
            else
            {
                this.Title = ConstantValue.EDIT_TITLE;
                this.TypeComboBox.Text = value.GetPath();
                this.NameComboBox.Text = value.GetTitle();
            }
        }

        private void Init()
        {
            this.NameComboBox.Items.Clear();
            for (int i = 0; i < this.host.GetColumnItems().Count; i++)
            {
                string version = this.host.GetColumnItems()[i].GetTitle();
                // Blank column titles are skipped, so they never appear as choices.
                if (version.Trim().Length == 0)
                {
                    continue;
                }
                this.NameComboBox.Items.Add(version);
            }

            this.TypeComboBox.Items.Clear();
            this.TypeComboBox.Items.Add(ConstantValue.PROD_MANAGEMENT);
            this.TypeComboBox.Items.Add(ConstantValue.PROD_REPORT);
            this.TypeComboBox.Items.Add(ConstantValue.PROD_SUPPLICANT);
            this.TypeComboBox.Items.Add(ConstantValue.PROD_PATCH_PARSER);
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private bool ValidateInput()
        {
            if (this.TypeComboBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(ConstantValue.ERR_MESSAGE_PROD_SEL);
                this.TypeComboBox.Focus();
                return false;
            }

            if (this.NameComboBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(ConstantValue.ERR_MESSAGE_VER_ADD);
                this.NameComboBox.Focus();
                return false;
            }

            string prd = this.TypeComboBox.SelectedItem.ToString();
            string vrs = this.NameComboBox.Text.Trim();

            // The duplicate check skips the node being edited, so saving an edit without changes
            // passes. Both path and title are compared with TextOption.TextEquals.
            for (int i = 0; i < this.host.GetFilteredItems().Count; i++)
            {
                MenuNode node = this.host.GetFilteredItems()[i];
                if (this.editedNode != null)
                {
                    if (this.editedNode.Equals(node)) 
                    {
                        continue;
                    }
                }
                if (TextOption.TextEquals(node.GetPath(), prd) && TextOption.TextEquals(node.GetTitle(), vrs))
                {
                    MessageDialog.ShowInformation(ConstantValue.ERR_MESSAGE_PROD_EXIST);
                    this.NameComboBox.Focus();
                    return false;
                }
            }

            return true;
        }

        private void OnSaveCloseClick(object sender, RoutedEventArgs e)
        {
            this.OkButton.IsEnabled = false;
            this.Cursor = Cursors.AppStarting;

            // There is no try/finally here, so the cursor and button are restored by hand on
            // failure; on success the dialog closes.
            if (!this.ValidateInput())
            {
                this.Cursor = null;
                this.OkButton.IsEnabled = true;
                return;
            }

            MenuNode tp = this.editedNode;
            if (tp == null)
            {
                tp = new MenuNode();
                // A new node joins the filtered list before its path and title are set below; the
                // same object is updated, so the list holds the final values.
                this.host.GetFilteredItems().Add(tp);
            }

            string prd = this.TypeComboBox.SelectedItem.ToString();
            string vrs = this.NameComboBox.Text.Trim();
            
            tp.SetPath(prd);
            tp.SetTitle(vrs);
            this.Close();
        }
    }
}
