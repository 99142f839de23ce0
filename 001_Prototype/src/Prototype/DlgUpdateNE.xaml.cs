/*
 * Collects a description and a value for a network element tree node and hands them to the owning
 * builder workspace, which performs the actual create or update. The constructor stores the node,
 * the workspace and a modify flag. In modify mode it prefills the description from the node
 * source's "description" attribute. On OK the description is validated, then SubmitNodeUpdate
 * receives the node, both trimmed texts and the flag, and the dialog closes only if that call
 * returns true.
 */
using System;
using System.Windows;
using Prototype.Business;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Lib;

namespace Prototype
{
    /*
      This dialogbox is used to create or update a Network Element.
    */

    public sealed partial class DlgUpdateNE : Window
    {
        /*
           Class member attributes
        */
        #region Member_Attributes
        private TreeNode2 _NE = null;
        private UCtrBuilderWorkspace _parent = null;
        /// <summary>
        /// Chooses between update and create: it sets the title, decides whether the description is
        /// prefilled, and is passed unchanged to SubmitNodeUpdate.
        /// </summary>
        private bool _neModify = false;
        #endregion

        #region constructor
        /// <summary>
        ///   Constructor
        /// </summary>
        /// <param name="wnd">Window owner</param>
        /// <param name="ownerObj"></param>
        /// <param name="ne"></param>
        /// <param name="modify"></param>
        public DlgUpdateNE(Window wnd, UCtrBuilderWorkspace ownerObj, TreeNode2 ne, bool modify)
        {
            this.InitializeComponent();

            ResizeMode = System.Windows.ResizeMode.NoResize;
            Owner = wnd;

            _parent = ownerObj;
            _NE = ne;
            _neModify = modify;

            WindowStartupLocation =
              System.Windows.WindowStartupLocation.CenterOwner;

            if(modify)
            {
                Title = GlobalConstants.appTitle + " ( Update Network Element )";
                this.NameTextBox.Text = XMLQuery.GetAttribute(ne.Source(),
                  "description");
            }
            else
            {
                Title = GlobalConstants.appTitle + " ( New Network Element )";
            }

        }
        #endregion


        /// <summary>
        ///     Validate UI fields
        /// </summary>
        private bool ValidateUIFields()
        {
            // Whitespace-only input counts as empty, which matches the trimmed text that is later
            // submitted.
            if(NameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Descritption field is mandatory");
                NameTextBox.Focus();
                return false;
            }
            return true;
        }
        /// <summary>
        ///   Button-Click Event handler for OK button
        /// </summary>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            bool dlgResult = false;

            try
            {
                if(!ValidateUIFields()) return;

                dlgResult = _parent.SubmitNodeUpdate(_NE, NameTextBox.Text.Trim(),
                  ValueTextBox.Text.Trim(), _neModify);

                // On a false result the dialog stays open with the entered text, so the user can
                // correct it and try again.
                if(dlgResult) this.Close();
            }
            finally
            {
            }
        }

        /// <summary>
        ///     Button-Click Event handler for Cancel button
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog without calling the workspace, so nothing is created or changed.
            this.DialogResult = false;
        }

        /// <summary>
        ///     Called when the dialog is loaded
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try {
            }
            catch
            {
            }
        }
    }
}
