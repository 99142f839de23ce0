/*
 * A dialog for picking one or more recipients from a supplied list of lookup items, entering a
 * subject and a body, and sending them as one create request to the user-management service. The
 * constructor binds the list and stores the base title in Tag, so that selection changes can add a
 * count to the title. The create handler checks the input and builds a request with one indexed
 * target key per selected recipient. It sends the request and closes the dialog only on success.
 */
using System;
using System.Windows;
using Prototype.Business.Model.Transport;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgNewMessage.xaml
    /// </summary>
    public sealed partial class DlgNewMessage : Window
    {
        private ObservableCollection<LookupItem> liAvailUserObjects = null;
        public DlgNewMessage(ObservableCollection<LookupItem> liAvailUserObjects)
        {
            InitializeComponent();
            this.Title = "New message";
            // The base title is kept in Tag so that MessageList_SelectionChanged can rebuild the
            // title without adding the count more than once.
            this.Tag = this.Title;
            this.Title = this.Tag.ToString();
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.Owner = MainWindow.Instance;  
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.liAvailUserObjects = liAvailUserObjects;
            MessageList.ItemsSource = liAvailUserObjects;
            // Items are shown by their Text property, while their Key is what goes into the
            // request in btnCreate_Click.
            MessageList.DisplayMemberPath = "Text";
        }
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in the order recipients, subject, body. The first one that fails
            // focuses its control and stops, and whitespace-only text counts as empty.
            if(MessageList.SelectedItems.Count <= 0)
            {
                MessageDialog.ShowInformation("Please select a recipient(s)");
                MessageList.Focus();
                return;
            }
            if(SubjectBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Enter a message subject");
                SubjectBox.Focus();
                return;
            }
            if (ContentBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation("Enter a message contents");
                ContentBox.Focus();
                return;
            }
            // Disabled so the request cannot be submitted twice while it is pending; it is enabled
            // again at the end of the handler.
            this.SendButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            MainWindow.Instance.Cursor = System.Windows.Input.Cursors.AppStarting;
            RequestGenerator request = new RequestGenerator(PrototypeModules.UserManagement, 
                PrototypeAction.Create,"UDMessage");
            request.AddItem("UDMessageTitle", SubjectBox.Text.Trim());
            request.AddItem("UDMessage", ContentBox.Text.Trim());
            // Targets are numbered from zero in SelectedItems order, e.g. two selected users give
            // UDTargetCount "2", UDTarget_0 and UDTarget_1.
            request.AddItem("UDTargetCount", MessageList.SelectedItems.Count.ToString());
            for(int i = 0; i < MessageList.SelectedItems.Count; i++)
            {
                LookupItem aUser = (LookupItem)MessageList.SelectedItems[i];
                request.AddItem("UDTarget_" + i.ToString(), aUser.Key);
            }
            ServiceRequestHandler ume = new ServiceRequestHandler();
            ResponseReader response = ume.SendRequest(request, true);
            if(response.IsSuccess)
            {
                MessageDialog.ShowInformation("You message has been sent successfully to the recipient(s).");
                this.Close();
                
            }
            // Also reached after a failed send, so the cursors and button are restored and the
            // user can retry.
            this.Cursor = null;
            MainWindow.Instance.Cursor = null;
            this.SendButton.IsEnabled = true;
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MessageList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // For example, with three items selected the base title "New message" becomes "New
            // message (3 selected)".
            if(MessageList.SelectedItems.Count <= 0)
                this.Title = this.Tag.ToString();
            else
                this.Title = this.Tag.ToString() + " (" + MessageList.SelectedItems.Count.ToString() + " selected)";
        }
        
    }
}
