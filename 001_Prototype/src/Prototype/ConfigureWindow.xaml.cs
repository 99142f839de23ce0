/*
 * Shows a status message about the service connection and lets the user continue to login or close
 * the window. The message comes from three checks made in order on the ServiceRequestHandler
 * passed in. Connect hands that same handler to a new LoginWindow, which then replaces this
 * window.
 */
using Prototype.Business.Model.Config;
using System.Windows;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for ConfigureWindow.xaml
    /// </summary>
    public sealed partial class ConfigureWindow : Window
    {
        //============================================================================================
        #region PRIVATE MEMBERS
        private ServiceRequestHandler communicator = null;
        #endregion
        //============================================================================================

        //============================================================================================
        #region CONSTRUCTORS
        public ConfigureWindow(ServiceRequestHandler comm)
        {
            InitializeComponent();
            // The title comes from the product description rather than a fixed string.
            Title = GlobalConstants.GetProductDescription();
            ResizeMode = ResizeMode.NoResize;

            communicator = comm;
            // The handler must be stored first, because ConfigureStatus queries it right away.
            ConfigureStatus();
        }//method
        #endregion
        //============================================================================================

        //============================================================================================
        #region PRIVATE METHODS
        private void ConfigureStatus()
        {
            // The checks run in order and the first match wins; if none match, the label keeps the
            // content it was given in XAML.
            if (communicator.GetRequestInProgress() == false)
            {
                StatusLabel.Content = "The web service is not accessible. Fix web service access before continuing.";
            }
            else if (communicator.GetRemoteCallMade() == false)
            {
                StatusLabel.Content = "Login with you username and password before connecting.";
            }
            else if (communicator.GetRetryEnabled())
            {
                // In the third case the label shows the handler's pending message as it is, with
                // no text added.
                StatusLabel.Content = communicator.GetPendingMessage();
            }
        }//method
        #endregion
        //============================================================================================

        //============================================================================================
        #region EVENT HANDLERS
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            // The login window gets the same handler instance, so any state it holds carries over;
            // this window closes after the new one is shown.
            LoginWindow lw = new LoginWindow(communicator);
            lw.Show();
            this.Close();
        }//method

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }//method
        #endregion
        //============================================================================================
    }//class
}//namespace
