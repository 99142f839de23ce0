/*
 * Lists login sessions returned by one service request in a grid and lets the signed-in user end
 * another user's session. Loading and refreshing both go through btRefresh_Click, which wraps
 * ReloadSessions with a busy cursor and a disabled refresh button. Ending a session sends a
 * request whose response is parsed as the new session list and replaces the grid's contents. The
 * terminate button is enabled only while exactly one row is selected.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    public partial class AdmUserSession : Window
    {
        public Boolean HasChanges = false;
        internal AddressRuleSet Model = null;
        CurstomDateTimeConverter dt = null;
        public AdmUserSession()
        {
            InitializeComponent();
            this.Owner = MainWindow.Instance;
            this.ResizeMode = ResizeMode.NoResize;
            this.Model = new AddressRuleSet();
            this.dt = (CurstomDateTimeConverter)this.Resources[CD.stf];
            LoadComponents();
        }
        private void LoadComponents()
        {
            this.Model.ClearAll();
            // The window is 250 units narrower and 300 shorter than the main window's restore
            // size, e.g. 1280 x 800 gives 1030 x 500.
            this.Width = MainWindow.RestoreWidth - 250d;
            this.Height = MainWindow.RestoreHeight - 300d;
            TerminateSessionButton.IsEnabled = false;
            // Called with null arguments to reuse the refresh handler's cursor and button handling
            // for the first load.
            btRefresh_Click(null, null);
        }
        /// <summary>
        /// Clearing drops any selection, so the terminate button is turned off too; a failed
        /// request leaves the grid empty.
        /// </summary>
        public void ReloadSessions()
        {
            this.Model.GF_GET_ListOf_UserSessions().Clear();
            this.TerminateSessionButton.IsEnabled = false; 
            RequestGenerator _reqResponse = new RequestGenerator(PrototypeModules._CommonDataServices, PrototypeAction._Create, CD.gussm);
            ServiceRequestHandler _execDet = new ServiceRequestHandler();
            ResponseReader _responseData = _execDet.SendRequest(_reqResponse, true);
            if (_responseData.IsSuccess == true)
            {
                GF_Parse_Response(_responseData.Response);
            }
        }
        /// <summary>
        /// Appends to the session list without clearing it, so both callers clear first. The grid
        /// is bound to the list again after filling.
        /// </summary>
        private void GF_Parse_Response(String _Records)
        {
            XmlDocument _DOC = new XmlDocument();
            _DOC.XmlResolver = null;
            _DOC.LoadXml(_Records);
            XmlNode _TS = _DOC.DocumentElement;
            for (int i = 0; i < _TS.ChildNodes.Count; i++)
            {
                XmlNode _TBL = _TS.ChildNodes[i];
                UserSession _SLoginSession = new UserSession(_TBL);
                this.Model.GF_GET_ListOf_UserSessions().Add(_SLoginSession);
            }
            SessionsGrid.ItemsSource = this.Model.GF_GET_ListOf_UserSessions();
        }
        private void btRefresh_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshSessionsButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try
            {
                ReloadSessions();
            }
            finally
            {
                this.Cursor = null;
                RefreshSessionsButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Needs exactly one selected row and refuses to end the user's own session. Every exit,
        /// including the early returns, passes through finally, which recomputes the terminate
        /// button from the current selection.
        /// </summary>
        private void btUserDetTerminate_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            TerminateSessionButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try
            {
                if (SessionsGrid.SelectedItems.Count != 1)
                {
                    MessageDialog.ShowInformation(CD.UseTerminate_W3);
                    return;
                }
                UserSession _SLoginSession = (UserSession)SessionsGrid.SelectedItems[0] ;
                if (TextOption.TextEquals(_SLoginSession.GetUserId(), Prototype.Business.Model.Transport.ActiveSession.Instance.Session.UserID))
                {
                    MessageDialog.ShowInformation(CD.UserTerminate_W2);
                    return;
                }
                String _DeleteWarn = CD.UseTerminate_W1 + _SLoginSession.UserName + CD.OnetimeResume;
                Boolean _isSuccess = MessageDialog.ConfirmYesNo(_DeleteWarn);
                if (_isSuccess == true)
                {
                    GF_RemoveSession(_SLoginSession);
                }
            }
            finally
            {
                this.Cursor = null;
                dgLoginSession_SelectionChanged(null, null);
            }
        }
        private void dgLoginSession_SelectionChanged(System.Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                TerminateSessionButton.IsEnabled = false;
                if (SessionsGrid.SelectedItems.Count == 1)
                {
                    TerminateSessionButton.IsEnabled = true;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Sends the row's GetUserId value under the session-id key, along with the user name and
        /// computer name. On success the response is parsed as the new session list and replaces
        /// the old one.
        /// </summary>
        private void GF_RemoveSession(UserSession _SLoginSession)
        {
            RequestGenerator _reqResponse = new RequestGenerator(PrototypeModules._CommonDataServices, PrototypeAction._Create, CD.glssp);
            _reqResponse.AddItem(CD.gssm_SessionID, _SLoginSession.GetUserId());
            _reqResponse.AddItem(CD.gssm_UserName, _SLoginSession.UserName);
            _reqResponse.AddItem(CD.gssm_ComputerName, _SLoginSession.GetComputerName());
            ServiceRequestHandler _execDet = new ServiceRequestHandler();
            ResponseReader _responseData = _execDet.SendRequest(_reqResponse, true);
            if (_responseData.IsSuccess == true)
            {
                this.Model.GF_GET_ListOf_UserSessions().Clear();
                GF_Parse_Response(_responseData.Response);
            }
        }
        private void btCancel_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
