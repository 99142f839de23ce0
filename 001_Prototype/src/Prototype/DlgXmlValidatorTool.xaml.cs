/*
 * Lets the user pick an XML file and checks it against its declared references, showing the
 * outcome in a result text box. Browsing remembers the last chosen file in user settings and
 * reopens the file dialog at that folder. Validation first requires the typed path to exist. It
 * then asks XMLQuery whether the document uses a schema: if so, XMLValidator checks it against the
 * schema, otherwise against its DTD. Failures and exceptions are written into the result box
 * rather than shown as message boxes.
 */
using System;
using Prototype.Business;
using System.Windows;
using System.Windows.Input;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    /// <summary>
    /// Interaction logic
    /// </summary>
    public sealed partial class DlgXmlValidatorTool : Window
    {
        #region constructor
        /// <summary>
        ///   Constructor
        /// </summary>
        public DlgXmlValidatorTool()
        {
            InitializeComponent();

            Title = "Validate XML";
            ResizeMode = System.Windows.ResizeMode.CanResize;

            Owner = (Window) MainWindow.Instance;
            if(MainWindow.Instance == null)
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            }
        }
        #endregion
        /// <summary>
        /// Button-Click event handler for cancel button...
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        ///     Called when the window is loaded;
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Puts the cursor in the path box so a path can be typed straight away; any
                // failure to focus is ignored.
                FilePathTextBox.Focus();
            }
            catch
            {
            }
        }


        /// <summary>
        ///  Button Clicked and we are trying to display a dailogue to get one
        ///  file
        /// </summary>
        private void Button_Browse_Click(object sender, RoutedEventArgs e)
        {
            UserSettings _UseSetting = new UserSettings();
            // The same settings key is used to read the last path here and to store the new one
            // after a successful selection.
            string _varNameInUserSettings = _UseSetting.XmlValidatorFileKey;

            string LastXmlFile = _UseSetting.GetSetting(_varNameInUserSettings);

            //configure open file dialog box
            System.Windows.Forms.OpenFileDialog uiSaveFileDialogBox
              = new System.Windows.Forms.OpenFileDialog();

            uiSaveFileDialogBox.Filter = "XML Files (.xml)|*.xml|All Files (*.*)|*.*";

            // If last file exists in user settings for validator file path
            // pre-fill the dialogue with it...
            if(!TextOption.IsEmpty(LastXmlFile))
            {
                // The stored full path is split so the dialog opens in that folder with the file
                // name already filled in.
                string dir = PathOptions.GetFolderPath(LastXmlFile);
                uiSaveFileDialogBox.InitialDirectory = dir;
                uiSaveFileDialogBox.FileName
                  = PathOptions.GetLowestPathEntry(LastXmlFile);
            }

            System.Windows.Forms.DialogResult result =
              uiSaveFileDialogBox.ShowDialog();

            // if something was selected save it in user settings
            if(result == System.Windows.Forms.DialogResult.OK)
            {
                _UseSetting.SetSetting(_varNameInUserSettings,
                  uiSaveFileDialogBox.FileName);

                this.FilePathTextBox.Text = uiSaveFileDialogBox.FileName;
                // Clears the previous run's output so it is not mistaken for the result of the
                // newly chosen file.
                this.ResultTextBox.Text = string.Empty;
            }
        }


        /// <summary>
        ///  Button Clicked and we are tring to validate a file
        /// </summary>
        private void Button_Validate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ResultTextBox.Text = string.Empty;
                this.ValidateButton.IsEnabled = false;
                // The button and cursor are restored in the finally block, which also runs on the
                // early return for a missing file.
                this.Cursor = Cursors.AppStarting;

                string VarName = FilePathTextBox.Text.Trim();

                if(!FileSystemOptions.VerifyFileExists(VarName))
                {
                    MessageDialog.ShowInformation("Cannot validate:File does not exist");
                    FilePathTextBox.Focus();
                    return;
                }

                // Schema use decides the check: a document with a schema is validated only against
                // that schema, and any other document only against its DTD.
                bool schemaDefined = XMLQuery.IsSchemaUsed(VarName);
                XMLValidator validator = new XMLValidator();
                bool validationResult = false;

                if(schemaDefined)
                {
                    validationResult = validator.ValidateXMLConfirmsToSchema(VarName);
                }
                else
                {
                    validationResult = validator.ValidateXMLConfirmsToDTD(VarName);
                }

                if(validationResult)
                {
                    this.ResultTextBox.Text
                      = "** Document is valid against relevant References";
                }
                else
                {
                    // The validator's validationError text explains the failed check; an exception
                    // shows its own message instead.
                    this.ResultTextBox.Text
                      = "** Error" + System.Environment.NewLine +
                        validator.validationError;
                }
            }
            catch(Exception ex)
            {
                this.ResultTextBox.Text
                  = "** Error" + System.Environment.NewLine + ex.Message;
            }
            finally
            {
                this.Cursor = null;
                this.ValidateButton.IsEnabled = true;
            }
        }
    }
}
