/*
 * Lets the user enter one or more IP addresses, or fill in the current session's address, and
 * returns them as a parsed list in Addresses with DialogResult set to true. When isAllowed is
 * false, the dialog starts from an existing address kept in the text box's Tag, and Save stays
 * disabled until the text differs from it. When isAllowed is true, Save is always enabled.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;


namespace Prototype
{
	/// <summary>
	/// Interaction logic for DlgInputIPAddress.xaml
	/// </summary>
	public sealed partial class DlgInputIPAddress : Window {


        /// <summary>
        /// Holds the isAllowed argument. When it is true, Save is enabled whatever the text.
        /// </summary>
        private bool isModify = false;    
        /// <summary>
        /// Null until OK succeeds. The caller reads it after ShowDialog returns true.
        /// </summary>
        public List<string> Addresses = null;



        public DlgInputIPAddress(AdmFirewallSettings parentForm, bool isAllowed, string currentIPAddress, bool useWhatIHave)
        {
            InitializeComponent();
            this.Owner = parentForm;
            this.ResizeMode = ResizeMode.NoResize;
            this.isModify = isAllowed;
            if (useWhatIHave == true)
            {
                this.Title = "View IP Address";
                this.UseSessionAddressButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Title = "Input IP Address";
            }
            if (isAllowed == false)
            {
                this.IpAddressTextBox.Text = currentIPAddress;
                this.IpAddressTextBox.Tag = currentIPAddress;
            }
            // Called once with null arguments to set the Save state for the initial text. The
            // handler does not use either argument.
            this.IPAddress_TextChanged(null, null);

        }



        
        
        
        #region Event Handlers
        
        private void btnOK_Clicked(object sender, RoutedEventArgs e)
        {
            if (this.IpAddressTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Please enter an IP address to work with.");
                this.IpAddressTextBox.Focus();
                return;
            }
            var temp = this.IpAddressTextBox.Text.Trim();
            // Each newline becomes a comma before the text is split on
            // StringResource.ValueDelimiter. For example, "a", a newline, "b" becomes "a,b".
            temp = temp.Replace('\n', ',');
            List<string> parsed = TextOption.ParseStringComponentsFromDelimeter(temp, StringResource.ValueDelimiter, true);
            this.Addresses = parsed;

            // Setting DialogResult closes a window that was opened with ShowDialog.
            this.DialogResult = true;
        }



		private void btnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }



		private void IPAddress_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (this.isModify == false)
            {
                var original = (string)IpAddressTextBox.Tag;
                // A case-sensitive comparison with the starting address. Unchanged text keeps Save
                // disabled.
                var isSame = TextOption.TextEqualsWithCase(IpAddressTextBox.Text, original);
                if (isSame == true)
                {
                    this.SaveButton.IsEnabled = false;
                }
                else
                {
                    this.SaveButton.IsEnabled = true;
                }
            }
            else
            {
                this.SaveButton.IsEnabled = true;
            }
        }



        #endregion






        private void Window_Activated(object sender, EventArgs e)
        {
            IpAddressTextBox.Focus();
        }

        private void btnIP_Clicked(object sender, RoutedEventArgs e)
        {
            // Overwrites any typed text with the session's address. The text-changed handler then
            // updates the Save state.
            this.IpAddressTextBox.Text = ActiveSession.Instance.Session.IPAddress;
        }
    }
}
