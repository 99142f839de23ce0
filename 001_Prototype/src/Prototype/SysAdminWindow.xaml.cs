/*
 * Edits a company record and a separate credentials option through a modal WPF window, loading
 * both from XML that OpenWindow fetches from the service and saving each back through its own
 * request. The company node (nodeCompany) and the credentials dictionary (dictionaryCompanyData)
 * hold the last saved values. TextChanged and toggle handlers compare the controls against them to
 * enable the Save and Apply buttons. Saving the company sends two requests in a row and may prompt
 * once for credentials, which are cached in userName and userPassword. Saving credentials replaces
 * the dictionary with the values the service returns and redraws the credential controls from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Windows.Forms;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Lib;

namespace Prototype {
    /// <summary>
    /// Interaction logic for SysAdminWindow.xaml
    /// </summary>
    public sealed partial class SysAdminWindow : System.Windows.Window {
        /// <summary>
        /// Saved credential settings keyed by the Tags.KEY_* constants; isChangedCompanyRemote
        /// compares the credential controls against it, and notifyInformationCompany rebuilds it
        /// after each successful save.
        /// </summary>
        private Dictionary<string, string> dictionaryCompanyData = null;
        /// <summary>
        /// Saved company node, or null when no company exists yet; null makes the company counted
        /// as changed and makes the save request create a new record instead of updating one by id.
        /// </summary>
        private XmlNode nodeCompany = null;
        /// <summary>
        /// Credentials taken from CredentialsWindow during company validation and kept across
        /// saves, so the dialog appears again only after buttonSaveCompany_Click clears them on an
        /// access error.
        /// </summary>
        private String userName = null;
        private String userPassword = null;

        /// <summary>
        /// companyData is XML for the credentials dictionary and helpText is XML whose root's first
        /// child is the company node; malformed XML makes XmlDocument.LoadXml throw out of this
        /// constructor.
        /// </summary>
        public SysAdminWindow(String companyData, String helpText) {
            this.InitializeComponent();
            this.Title = GlobalConstants.appTitle + Properties.Resources.Prototype_SysAdminWindow_tle_00;
            // The folder browse button starts collapsed and is shown only when
            // GlobalConstants.IsDesktopEdition reports the desktop edition.
            this.BrowsePathButton.Visibility = System.Windows.Visibility.Collapsed;
            bool isDesktop = GlobalConstants.IsDesktopEdition();
            if (isDesktop) {
                this.BrowsePathButton.Visibility = System.Windows.Visibility.Visible;
            }
            this.EditPathButton.Visibility = System.Windows.Visibility.Collapsed;
            // With no main window yet this is the first-run window and is centred on screen;
            // otherwise it is owned by the main window.
            if (MainWindow.Instance == null) {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            } else {
                this.Owner = MainWindow.Instance;
            }
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            // Setting the toggle to true and then to false leaves it unchecked after passing
            // through both states, so attached Checked and Unchecked handlers both run and the
            // credential controls end disabled with their Tag backups filled.
            this.CredentialsToggle.IsChecked = true;
            this.CredentialsToggle.IsChecked = false;
            // DisabledRadio is set last, so it is the one left checked before any company data is
            // loaded.
            this.EnabledRadio.IsChecked = true;
            this.DisabledRadio.IsChecked = true;
            // Tag tle_01 is the state in which buttonModify_Click unlocks the path field on its
            // next click.
            this.EditPathButton.Tag = Properties.Resources.Prototype_SysAdminWindow_tle_01;
            // Both Apply buttons start collapsed; the load methods called next make them visible
            // only when saved data exists.
            this.ApplyNodeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.ApplyCredentialsButton.Visibility = System.Windows.Visibility.Collapsed;
            // Loading runs last so the stored data overrides every default set above.
            setCompanyAndHelpIntoComponents(companyData, helpText);
        }

        /// <summary>
        /// Parses both XML strings, fills the company fields from the help XML and then the
        /// credential fields from the dictionary.
        /// </summary>
        private void setCompanyAndHelpIntoComponents(String companyData, String helpText) {
            this.dictionaryCompanyData = new Dictionary<string, string>();
            XmlDocument xmlCompanyDoc = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as DTDs named in
            // the XML.
            xmlCompanyDoc.XmlResolver = null;
            xmlCompanyDoc.LoadXml(companyData);
            // The dictionary built by XMLQuery.GetDictionary from the root element, using
            // TAG_NUMBER and TAG_VALUE, replaces the empty one allocated above.
            this.dictionaryCompanyData = XMLQuery.GetDictionary(xmlCompanyDoc.DocumentElement, Tags.TAG_NUMBER, Tags.TAG_VALUE);

            XmlDocument xmlDocHelp = new XmlDocument();
            xmlDocHelp.XmlResolver = null;
            xmlDocHelp.LoadXml(helpText);
            // Only the first child of the help root is used; with no child, setHelpIntoComponents
            // is never called, nodeCompany stays null and the next company save creates a new
            // record.
            if (xmlDocHelp.DocumentElement.ChildNodes.Count > 0) {
                XmlNode nodeHelp = xmlDocHelp.DocumentElement.ChildNodes[0];
                setHelpIntoComponents(nodeHelp);
            }

            this.setCompanyIntoViewComponents();
        }

        /// <summary>
        /// Stores nodeHelp as the saved company and copies its attributes into the company
        /// controls; with a null node it only resets the buttons, leaving Save enabled and Apply
        /// and Edit collapsed.
        /// </summary>
        private void setHelpIntoComponents(XmlNode nodeHelp) {
            this.nodeCompany = nodeHelp;
            this.SaveNodeButton.IsEnabled = true;
            this.ApplyNodeButton.Visibility = System.Windows.Visibility.Collapsed;
            this.EditPathButton.Visibility = System.Windows.Visibility.Collapsed;
            bool isExistCompany = nodeHelp != null;
            if (isExistCompany) {
                String number = XMLQuery.GetAttribute(nodeHelp, Tags.TAG_NUMBER);
                String corporateName = XMLQuery.GetAttribute(nodeHelp, Tags.TAG_CORPORATE_NAME);
                string aliasUpperCase = XMLQuery.GetAttribute(nodeHelp, Tags.TAG_ALIAS_UPPER_CASE);
                String taxIdentifier = XMLQuery.GetAttribute(nodeHelp, Tags.TAG_TAX_IDENTIFIER);

                // Any alias value that TextEquals does not match to VALUE_YES is replaced by
                // VALUE_NO, so the option counts as on only for a YES value.
                bool isNoNewCompanyNumber = TextOption.TextEquals(aliasUpperCase, Tags.VALUE_YES);
                if (!isNoNewCompanyNumber) {
                    aliasUpperCase = Tags.VALUE_NO;
                }
                bool isNoNewCompanyCode = TextOption.TextEquals(aliasUpperCase, Tags.VALUE_YES);

                // The controls map by position: HostBox shows the number, PathBox the corporate
                // name and NameBox the tax identifier.
                this.HostBox.Text = number;
                this.PathBox.Text = corporateName;
                this.NameBox.Text = taxIdentifier;

                this.EnabledRadio.IsChecked = isNoNewCompanyCode;
                this.DisabledRadio.IsChecked = !isNoNewCompanyCode;

                // The four numbering fields are filled only when the option is on: PortBox last
                // company number, UserBox last used number, DomainBox and SecretBox the two size
                // values. Otherwise they are cleared.
                if (isNoNewCompanyCode) {
                    this.PortBox.Text = XMLQuery.GetAttribute(nodeHelp, Tags.TAG_LAST_COMPANY_NUMBER);
                    this.UserBox.Text = XMLQuery.GetAttribute(nodeHelp, Tags.TAG_LAST_USED_NUMBER);
                    this.DomainBox.Text = XMLQuery.GetAttribute(nodeHelp, Tags.TAG_LAST_COMPANY_NUMBER_SIZES);
                    this.SecretBox.Text = XMLQuery.GetAttribute(nodeHelp, Tags.TAG_LAST_USED_NUMBER_SIZES);
                } else {
                    this.PortBox.Text = string.Empty;
                    this.UserBox.Text = string.Empty;
                    this.DomainBox.Text = string.Empty;
                    this.SecretBox.Text = string.Empty;
                }

                // Freshly loaded values equal the saved ones, so Save and Apply stay disabled
                // until componentSaveCompanyValidate sees an edit.
                this.SaveNodeButton.IsEnabled = false;
                this.ApplyNodeButton.Visibility = System.Windows.Visibility.Visible;
                this.ApplyNodeButton.IsEnabled = false;
                // Setting Tag to tle_02 before calling buttonModify_Click sends it down its
                // locking branch, which disables the path field and resets it to the saved
                // corporate name.
                this.EditPathButton.Tag = Properties.Resources.Prototype_SysAdminWindow_tle_02;
                this.EditPathButton.Visibility = System.Windows.Visibility.Visible;
                this.buttonModify_Click(null, null);
            }
        }

        /// <summary>
        /// Returns true when any company control differs from nodeCompany, or when there is no
        /// saved company. The numbering fields are compared only if the saved option is on.
        /// </summary>
        private bool isChangedCompany() {
            bool isChanged = false;
            bool isExistCompany = this.nodeCompany != null;
            if (isExistCompany) {
                String number = XMLQuery.GetAttribute(this.nodeCompany, Tags.TAG_NUMBER);
                String corporateName = XMLQuery.GetAttribute(this.nodeCompany, Tags.TAG_CORPORATE_NAME);
                string aliasUpperCase = XMLQuery.GetAttribute(this.nodeCompany, Tags.TAG_ALIAS_UPPER_CASE);
                String taxIdentifier = XMLQuery.GetAttribute(this.nodeCompany, Tags.TAG_TAX_IDENTIFIER);

                bool isNoNewCompanyNumber = TextOption.TextEquals(aliasUpperCase, Tags.VALUE_YES);
                if (!isNoNewCompanyNumber) {
                    aliasUpperCase = Tags.VALUE_NO;
                }

                bool isCheckedCompanyNumber = TextOption.TextEquals(aliasUpperCase, Tags.VALUE_YES);

                // TextEqualsWithCase is used here, while the alias check above uses TextEquals.
                bool isChangedNumber = !TextOption.TextEqualsWithCase(this.HostBox.Text, number);
                bool isChangedCorporateName = !TextOption.TextEqualsWithCase(this.PathBox.Text, corporateName);
                bool isChangedFiscalInfo = !TextOption.TextEqualsWithCase(this.NameBox.Text, taxIdentifier);
                // EnabledRadio.IsChecked is a nullable bool, so a null state also counts as a
                // change against the saved option.
                bool isChangedCompanyNumberOption = this.EnabledRadio.IsChecked != isCheckedCompanyNumber;
                isChanged = isChanged || isChangedNumber || isChangedCorporateName || isChangedFiscalInfo || isChangedCompanyNumberOption;

                // With the saved option off, the numbering fields are not compared, so edits to
                // them alone do not enable Save.
                if (isCheckedCompanyNumber) {
                    bool isChangedLastCompanyNumber = !TextOption.TextEqualsWithCase(this.PortBox.Text, XMLQuery.GetAttribute(this.nodeCompany, Tags.TAG_LAST_COMPANY_NUMBER));
                    bool isChangedLastUsedNumber = !TextOption.TextEqualsWithCase(this.UserBox.Text, XMLQuery.GetAttribute(this.nodeCompany, Tags.TAG_LAST_USED_NUMBER));
                    bool isChangedLastCompanyNumberSizes = !TextOption.TextEqualsWithCase(this.DomainBox.Text, XMLQuery.GetAttribute(this.nodeCompany, Tags.TAG_LAST_COMPANY_NUMBER_SIZES));
                    bool isChangedLastCompanyNumberUsed = !TextOption.TextEqualsWithCase(this.SecretBox.Text, XMLQuery.GetAttribute(this.nodeCompany, Tags.TAG_LAST_USED_NUMBER_SIZES));
                    isChanged = isChanged || isChangedLastCompanyNumber || isChangedLastUsedNumber || isChangedLastCompanyNumberSizes || isChangedLastCompanyNumberUsed;
                }
            } else {
                isChanged = true;
            }

            return isChanged;
        }

        /// <summary>
        /// Clears the credential controls and then refills them from dictionaryCompanyData when it
        /// holds KEY_CREDENTIALS; otherwise the controls stay empty with Save enabled and Apply
        /// hidden.
        /// </summary>
        private void setCompanyIntoViewComponents() {
            this.PasswordBox.Password = string.Empty;
            this.UserNameBox.Text = string.Empty;
            this.FirstNameBox.Text = string.Empty;
            this.LastNameBox.Text = string.Empty;
            this.AdminCheckBox.IsChecked = false;
            this.SaveCredentialsButton.IsEnabled = true;
            this.ApplyCredentialsButton.Visibility = System.Windows.Visibility.Collapsed;
            // KEY_CREDENTIALS marks credential data as saved; notifyInformationCompany always adds
            // it, so after a credentials save this branch is taken.
            bool isExistCompany = this.dictionaryCompanyData.ContainsKey(Tags.KEY_CREDENTIALS);
            if (isExistCompany) {
                string strBoolOption = TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_CREDENTIALS);
                // The toggle is set before the fields are filled, so values that an attached
                // Checked handler restores from Tag backups are overwritten by the stored ones
                // below.
                this.CredentialsToggle.IsChecked = TextOption.GetBoolFromString(strBoolOption);
                bool isCheckedCredentials = this.CredentialsToggle.IsChecked == true;
                if (isCheckedCredentials) {
                    this.PasswordBox.Password = TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_PASSWORD);
                    this.UserNameBox.Text = TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_USER_NAME);
                    this.FirstNameBox.Text = TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_FIRST_NAME);
                    this.LastNameBox.Text = TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_LAST_NAME);
                    string strBoolAdmin = TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_ADMIN);
                    this.AdminCheckBox.IsChecked = TextOption.GetBoolFromString(strBoolAdmin);
                }
                // Stored data matches the controls now, so Apply is shown but disabled and Save is
                // disabled until componentCompanyValidate sees a change.
                this.ApplyCredentialsButton.Visibility = System.Windows.Visibility.Visible;
                this.ApplyCredentialsButton.IsEnabled = false;
                this.SaveCredentialsButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enables the credential controls and restores the values that CredentialsToggle_Unchecked
        /// backed up in each control's Tag.
        /// </summary>
        private void CredentialsToggle_Checked(object sender, RoutedEventArgs e) {
            this.PasswordBox.IsEnabled = true;
            this.UserNameBox.IsEnabled = true;
            this.LastNameBox.IsEnabled = true;
            this.FirstNameBox.IsEnabled = true;
            this.AdminCheckBox.IsEnabled = true;
            this.PasswordLabel.IsEnabled = true;
            this.UserNameLabel.IsEnabled = true;
            this.LastNameLabel.IsEnabled = true;
            this.FirstNameLabel.IsEnabled = true;
            this.AdminLabel.IsEnabled = true;
            try {
                // UserNameBox.Tag stays null until the first uncheck, so the first check restores
                // nothing.
                bool isStored = this.UserNameBox.Tag != null;
                if (isStored) {
                    this.PasswordBox.Password = this.PasswordBox.Tag.ToString();
                    this.UserNameBox.Text = this.UserNameBox.Tag.ToString();
                    this.LastNameBox.Text = this.LastNameBox.Tag.ToString();
                    this.FirstNameBox.Text = this.FirstNameBox.Tag.ToString();
                    // The Tag holds the nullable IsChecked value; a null backup gives an empty
                    // string, bool.Parse throws, and the catch leaves the text fields already
                    // restored.
                    this.AdminCheckBox.IsChecked = bool.Parse(this.AdminCheckBox.Tag.ToString());
                }
            } catch {
                // Nothing to do
            }
        }

        /// <summary>
        /// Disables the credential controls, backs up their values into Tag and clears them, so a
        /// later check can bring the typed values back.
        /// </summary>
        private void CredentialsToggle_Unchecked(object sender, RoutedEventArgs e) {
            try {
                this.PasswordBox.IsEnabled = false;
                this.UserNameBox.IsEnabled = false;
                this.LastNameBox.IsEnabled = false;
                this.FirstNameBox.IsEnabled = false;
                this.AdminCheckBox.IsEnabled = false;
                this.PasswordLabel.IsEnabled = false;
                this.UserNameLabel.IsEnabled = false;
                this.LastNameLabel.IsEnabled = false;
                this.FirstNameLabel.IsEnabled = false;
                this.AdminLabel.IsEnabled = false;

                // Backups must be taken before the clearing below, or the restore in
                // CredentialsToggle_Checked would only return empty values.
                this.PasswordBox.Tag = this.PasswordBox.Password;
                this.UserNameBox.Tag = this.UserNameBox.Text;
                this.LastNameBox.Tag = this.LastNameBox.Text;
                this.FirstNameBox.Tag = this.FirstNameBox.Text;
                this.AdminCheckBox.Tag = this.AdminCheckBox.IsChecked;

                this.PasswordBox.Password = string.Empty;
                this.UserNameBox.Text = string.Empty;
                this.LastNameBox.Text = string.Empty;
                this.FirstNameBox.Text = string.Empty;
                this.AdminCheckBox.IsChecked = false;
            } catch {
                // Nothing to do
            }
        }

        /// <summary>
        /// Builds the company save request. isDefault appends TAG_CREDENTIAL_DATA to the action
        /// text, so buttonSaveCompany_Click builds two requests differing only in that suffix.
        /// </summary>
        private RequestGenerator generateRequestModuleSysAdmin(bool isDefault) {
            RequestGenerator request = null;
            string moduleData = string.Empty;
            if (isDefault) {
                moduleData = Tags.TAG_CREDENTIAL_DATA;
            }

            // A null nodeCompany selects TAG_SAVE_NEW without an id; otherwise TAG_SAVE_ONE is
            // used and the saved node's id identifies the record to update.
            bool isNewCompany = this.nodeCompany == null;
            if (isNewCompany) {
                request = new RequestGenerator(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, Tags.TAG_SAVE_NEW + moduleData);
            } else {
                request = new RequestGenerator(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, Tags.TAG_SAVE_ONE + moduleData);
                string id = XMLQuery.GetAttribute(this.nodeCompany, Tags.TAG_ID);
                request.AddItem(Tags.TAG_ID, id);
            }

            request.AddItem(Tags.TAG_NUMBER, this.HostBox.Text.Trim());
            request.AddItem(Tags.TAG_CORPORATE_NAME, this.PathBox.Text.Trim());
            // The tax identifier goes under a key from StringTable rather than a Tags constant.
            request.AddItem(StringTable.Get(1595422885), this.NameBox.Text.Trim());

            // Only a definite false counts as off here; a null radio state is sent as YES together
            // with the numbering fields.
            bool isNotCheckedCompanyNumber = this.EnabledRadio.IsChecked == false;
            if (isNotCheckedCompanyNumber) {
                request.AddItem(Tags.TAG_ALIAS_UPPER_CASE, Tags.VALUE_NO);
            } else {
                request.AddItem(Tags.TAG_ALIAS_UPPER_CASE, Tags.VALUE_YES);
                request.AddItem(Tags.TAG_LAST_COMPANY_NUMBER, this.PortBox.Text.Trim());
                request.AddItem(Tags.TAG_LAST_USED_NUMBER, this.UserBox.Text.Trim());
                request.AddItem(Tags.TAG_LAST_COMPANY_NUMBER_SIZES, this.DomainBox.Text.Trim());
                request.AddItem(Tags.TAG_LAST_USED_NUMBER_SIZES, this.SecretBox.Text.Trim());
                // userName and userPassword are read only in this branch, the same case in which
                // validateNewCompany asks for them through CredentialsWindow when userName is
                // empty.
                request.AddItem(StringTable.Get(1595410430), this.userName.Trim());

                DateFormatter encrypter = new DateFormatter();
                // The password is sent as encrypted by Encrypt,
                // after trimming; it is never sent as plain text.
                string encryptedPassword = encrypter.Encrypt(this.userPassword.Trim());
                request.AddItem(StringTable.Get(1595410323), encryptedPassword);
            }

            return request;
        }

        /// <summary>
        /// Reloads the controls from the saved node, dropping unsaved edits; with no saved node it
        /// only resets the buttons.
        /// </summary>
        private void buttonCancelInfo_Click(object sender, RoutedEventArgs e) {
            setHelpIntoComponents(this.nodeCompany);
        }

        /// <summary>
        /// Hides the four numbering fields and their labels, then rechecks whether Save should be
        /// enabled.
        /// </summary>
        private void buttonClearInfo_Click(object sender, RoutedEventArgs e) {
            try {
                this.DomainBox.Visibility = Visibility.Collapsed;
                this.PortBox.Visibility = Visibility.Collapsed;
                this.UserBox.Visibility = Visibility.Collapsed;
                this.SecretBox.Visibility = Visibility.Collapsed;

                this.DomainLabel.Visibility = Visibility.Collapsed;
                this.PortLabel.Visibility = Visibility.Collapsed;
                this.UserLabel.Visibility = Visibility.Collapsed;
                this.SecretLabel.Visibility = Visibility.Collapsed;
                this.NoteLabel.Visibility = Visibility.Collapsed;

                // Called with null arguments because componentSaveCompanyValidate reads neither.
                this.componentSaveCompanyValidate(null, null);
            } catch {
                // Nothing to do
            }
        }

        /// <summary>
        /// Shows the four numbering fields and their labels again, then rechecks the Save state.
        /// </summary>
        private void buttonGetInfo_Click(object sender, RoutedEventArgs e) {
            try {
                this.DomainBox.Visibility = Visibility.Visible;
                this.PortBox.Visibility = Visibility.Visible;
                this.UserBox.Visibility = Visibility.Visible;
                this.SecretBox.Visibility = Visibility.Visible;

                this.DomainLabel.Visibility = Visibility.Visible;
                this.PortLabel.Visibility = Visibility.Visible;
                this.UserLabel.Visibility = Visibility.Visible;
                this.SecretLabel.Visibility = Visibility.Visible;
                this.NoteLabel.Visibility = Visibility.Visible;

                this.componentSaveCompanyValidate(null, null);
            } catch {
                // Nothing to do
            }
        }

        /// <summary>
        /// Lets the user pick a folder and writes its path into PathBox, which raises TextChanged
        /// like typing does.
        /// </summary>
        private void buttonCompanyFolder_Click(object sender, RoutedEventArgs e) {
            try {
                FolderBrowserDialog fb = new FolderBrowserDialog();
                fb.Description = Properties.Resources.Prototype_SysAdminWindow_tle_03;

                // Any result other than OK, such as Cancel, leaves PathBox unchanged.
                System.Windows.Forms.DialogResult result = fb.ShowDialog();
                bool isOk = result == System.Windows.Forms.DialogResult.OK;
                if (isOk) {
                    this.PathBox.Text = fb.SelectedPath;
                }
            } catch {
                // Nothing to do
            }
        }

        /// <summary>
        /// Toggles the path field between locked and editable, using EditPathButton.Tag as the
        /// state flag.
        /// </summary>
        private void buttonModify_Click(object sender, RoutedEventArgs e) {
            try {
                // With tle_01 in Tag the field is unlocked and Tag becomes tle_02; with tle_02 it
                // is locked and Tag returns to tle_01. A null Tag throws here and the catch leaves
                // everything as it was.
                bool isToActivateToModify = TextOption.TextEquals(this.EditPathButton.Tag.ToString(), Properties.Resources.Prototype_SysAdminWindow_tle_02);
                if (!isToActivateToModify) {
                    this.EditPathButton.Content = Properties.Resources.Prototype_SysAdminWindow_tle_05;
                    this.PathBox.IsEnabled = true;
                    this.BrowsePathButton.IsEnabled = true;
                    this.EditPathButton.Tag = Properties.Resources.Prototype_SysAdminWindow_tle_02;
                } else {
                    this.PathBox.IsEnabled = false;
                    this.BrowsePathButton.IsEnabled = false;
                    this.EditPathButton.Content = Properties.Resources.Prototype_SysAdminWindow_tle_04;
                    this.EditPathButton.Tag = Properties.Resources.Prototype_SysAdminWindow_tle_01;
                    // Locking discards any edit to the path and shows the saved corporate name;
                    // with a null nodeCompany the catch absorbs any exception that GetAttribute
                    // raises.
                    String monitorCompanyFolder = XMLQuery.GetAttribute(this.nodeCompany, Tags.TAG_CORPORATE_NAME);
                    this.PathBox.Text = monitorCompanyFolder;
                }
            } catch {
                // Nothing to do
            }
        }

        /// <summary>
        /// Checks the company fields in order and stops at the first problem, showing a message and
        /// focusing that field; returns true only when every check passes.
        /// </summary>
        private bool validateNewCompany() {
            bool isValid = false;
            // Text is trimmed first, so a value of only spaces counts as empty.
            bool isInvalid = this.HostBox.Text.Trim().Length <= 0;
            if (isInvalid) {
                MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_tle_06);
                this.HostBox.Focus();
            } else {
                isInvalid = this.PathBox.Text.Trim().Length <= 0;
                if (isInvalid) {
                    MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_tle_07);
                    this.PathBox.Focus();
                } else {
                    // When EnabledRadio is checked, the numbering fields and the cached
                    // credentials are also required, and each failure returns false at once.
                    bool isRequiredUserData = this.EnabledRadio.IsChecked == true;
                    if (isRequiredUserData) {
                        int val;
                        isInvalid = this.PortBox.Text.Trim().Length <= 0;
                        if (isInvalid) {
                            MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_tle_08);
                            this.PortBox.Focus();
                            return false;
                        }

                        isInvalid = this.UserBox.Text.Trim().Length <= 0;
                        if (isInvalid) {
                            MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_tle_09);
                            this.UserBox.Focus();
                            return false;
                        }

                        // Only UserBox has to parse as an int: " 42 " trims to 42 and passes,
                        // while "12a" fails and shows tle_10. The other numbering fields only need
                        // to be non-empty.
                        isInvalid = !int.TryParse(this.UserBox.Text.Trim(), out val);
                        if (isInvalid) {
                            MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_tle_10);
                            this.UserBox.Focus();
                            return false;
                        }

                        isInvalid = this.SecretBox.Text.Trim().Length <= 0;
                        if (isInvalid) {
                            MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_tle_11);
                            this.SecretBox.Focus();
                            return false;
                        }

                        isInvalid = this.DomainBox.Text.Trim().Length <= 0;
                        if (isInvalid) {
                            MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_tle_12);
                            this.DomainBox.Focus();
                            return false;
                        }

                        // The credentials dialog opens only while TextOption.IsEmpty reports
                        // userName as empty, so after one confirmation later saves reuse the
                        // cached pair.
                        bool isInvalidCredemtialData = TextOption.IsEmpty(this.userName);
                        if (isInvalidCredemtialData) {
                            CredentialsWindow credentials = new CredentialsWindow(Properties.Resources.Prototype_SysAdminWindow_tle_13, this);
                            bool? result = credentials.ShowDialog();
                            // ShowDialog returns a nullable bool; only an explicit true counts as
                            // confirmed, and a close or cancel rejects the save.
                            bool isConfirmed = result.HasValue && result.Value;
                            if (isConfirmed) {
                                this.userName = credentials.UserName;
                                this.userPassword = credentials.GetPassword();
                            } else {
                                return false;
                            }
                        }
                    }
                    // Reached when the first two fields are filled and either EnabledRadio is not
                    // checked or every numbering check and the credentials prompt passed.
                    isValid = true;
                }
            }

            return isValid;
        }

        // Event
        private void buttonSaveCompany_Click(object sender, RoutedEventArgs e) {
            // Save is disabled and the busy cursor is shown while requests run; the finally block
            // undoes both on every path, including the early return after failed validation.
            this.SaveNodeButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            try {
                bool isValid = this.validateNewCompany();
                if (!isValid) {
                    return;
                }

                // Both requests are built before sending, so they carry the same control values
                // and credentials.
                RequestGenerator requestSave = generateRequestModuleSysAdmin(true);
                RequestGenerator requestQuery = generateRequestModuleSysAdmin(false);

                ServiceRequestHandler client = new ServiceRequestHandler();
                // The second request is sent only after the first succeeds; if the second fails,
                // the window stays open without a message.
                ResponseReader response = client.SendRequest(requestSave, true);
                bool isSuccess = response.IsSuccess;
                if (isSuccess) {
                    client = new ServiceRequestHandler();
                    response = client.SendRequest(requestQuery, true);
                    bool isDefaultHelpCompanyOk = response.IsSuccess;
                    if (isDefaultHelpCompanyOk) {
                        // With no main window yet this window was the first-run setup, so success
                        // opens the main window instead of showing a message.
                        bool isFirstTime = MainWindow.Instance == null;
                        if (isFirstTime) {
                            MainWindow window = new MainWindow();
                            window.Show();
                            this.Close();
                        } else {
                            MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_tle_14);
                            this.Close();
                        }
                    }
                } else {
                    // For a business exception whose upper-cased error code contains
                    // INVALID_ACCESS_USER_DATA, the cached credentials are cleared so the next
                    // save prompts for them again.
                    bool isInvalidAccess = response.IsBusinessException;
                    if (isInvalidAccess) {
                        bool isInvalidAccessUserData = response.ErrorCode.ToUpper().Contains(TransportMessages.INVALID_ACCESS_USER_DATA);
                        if (isInvalidAccessUserData) {
                            this.userName = string.Empty;
                            this.userPassword = string.Empty;
                        }
                    }
                }
            } finally {
                this.SaveNodeButton.IsEnabled = true;
                this.Cursor = null;
            }
        }

        /// <summary>
        /// Closes the window without saving; unsaved edits are lost.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// TextChanged handler for the company fields: Save is enabled while isChangedCompany
        /// reports a difference, and Apply mirrors Save.
        /// </summary>
        private void componentSaveCompanyValidate(object sender, TextChangedEventArgs e) {
            this.SaveNodeButton.IsEnabled = this.isChangedCompany();
            this.ApplyNodeButton.IsEnabled = this.SaveNodeButton.IsEnabled;
        }

        /// <summary>
        /// TextChanged handler for the credential fields; Apply mirrors Save and follows
        /// isChangedCompanyRemote.
        /// </summary>
        private void componentCompanyValidate(object sender, TextChangedEventArgs e) {
            this.SaveCredentialsButton.IsEnabled = this.isChangedCompanyRemote();
            this.ApplyCredentialsButton.IsEnabled = this.SaveCredentialsButton.IsEnabled;
        }

        /// <summary>
        /// PasswordBox does not raise TextChanged, so its change event is routed to the same check.
        /// </summary>
        private void passwordCredentials_Changed(object sender, RoutedEventArgs e) {
            componentCompanyValidate(null, null);
        }

        private void checkAdmin_Changed(object sender, RoutedEventArgs e) {
            componentCompanyValidate(null, null);
        }

        /// <summary>
        /// Returns true when there is no saved credential data. Otherwise it compares the toggle
        /// and, if the saved option is on, the names, password and admin flag.
        /// </summary>
        private bool isChangedCompanyRemote() {
            bool isChanged = true;
            bool isExistCompany = this.dictionaryCompanyData.ContainsKey(Tags.KEY_CREDENTIALS);
            if (isExistCompany) {
                isChanged = false;
                string strBoolOption = TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_CREDENTIALS);
                bool isCheckedCompanyOption = TextOption.GetBoolFromString(strBoolOption);
                // IsChecked is a nullable bool, so a null toggle state counts as different from
                // either saved value.
                bool isChangedCompanyOption = this.CredentialsToggle.IsChecked != isCheckedCompanyOption;
                isChanged = isChanged || isChangedCompanyOption;

                // With the saved option off, only the toggle is compared, so typing into the
                // disabled fields cannot enable Save.
                if (isCheckedCompanyOption) {
                    isChanged = isChanged || !TextOption.TextEqualsWithCase(this.FirstNameBox.Text, TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_FIRST_NAME));
                    isChanged = isChanged || !TextOption.TextEqualsWithCase(this.LastNameBox.Text, TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_LAST_NAME));
                    isChanged = isChanged || !TextOption.TextEqualsWithCase(this.UserNameBox.Text, TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_USER_NAME));
                    isChanged = isChanged || !TextOption.TextEqualsWithCase(this.PasswordBox.Password, TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_PASSWORD));

                    string strBoolValidate = TextOption.GetDictionaryText(this.dictionaryCompanyData, Tags.KEY_ADMIN);
                    bool isCheckedValidate = TextOption.GetBoolFromString(strBoolValidate);
                    bool isChangedValidate = this.AdminCheckBox.IsChecked != isCheckedValidate;
                    isChanged = isChanged || isChangedValidate;
                }
            }
            return isChanged;
        }

        /// <summary>
        /// With credentials off there is nothing to check. Otherwise first name, last name, user
        /// name and password must be non-blank, checked in that order, with the first failure shown
        /// and focused.
        /// </summary>
        private bool validateCompanyRemote() {
            bool isValid = false;
            bool isNotChecked = this.CredentialsToggle.IsChecked == false;
            if (isNotChecked) {
                isValid = true;
            } else {
                bool isInvalidFirstName = this.FirstNameBox.Text.Trim().Length <= 0;
                if (isInvalidFirstName) {
                    MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_msg_00);
                    this.FirstNameBox.Focus();
                } else {
                    bool isInvalidLastName = this.LastNameBox.Text.Trim().Length <= 0;
                    if (isInvalidLastName) {
                        MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_msg_01);
                        this.LastNameBox.Focus();
                    } else {
                        bool isInvalidUserName = this.UserNameBox.Text.Trim().Length <= 0;
                        if (isInvalidUserName) {
                            MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_msg_02);
                            this.UserNameBox.Focus();
                        } else {
                            // A password of only spaces counts as empty, since the request sends
                            // the trimmed password.
                            bool isInvalidClient = this.PasswordBox.Password.Trim().Length <= 0;
                            if (isInvalidClient) {
                                MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_msg_04);
                                this.PasswordBox.Focus();
                            } else {
                                isValid = true;
                            }
                        }
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Builds the credentials save request under TAG_SAVE_FOR_OPTION; with the toggle off only
        /// the false flag is sent.
        /// </summary>
        private RequestGenerator generateRequestModuleSysAdminRemote() {
            RequestGenerator request = null;
            request = new RequestGenerator(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, Tags.TAG_SAVE_FOR_OPTION);

            // Only a definite false is treated as off; a null toggle state sends the full
            // credential set.
            bool isVoid = this.CredentialsToggle.IsChecked == false;
            if (isVoid) {
                request.AddItem(Tags.TAG_CREDENTIALS, Tags.VALUE_FALSE);
            } else {
                request.AddItem(Tags.TAG_CREDENTIALS, Tags.VALUE_TRUE);
                request.AddItem(Tags.TAG_FIRST_NAME, this.FirstNameBox.Text.Trim());
                request.AddItem(Tags.TAG_LAST_NAME, this.LastNameBox.Text.Trim());
                request.AddItem(Tags.TAG_USER_NAME, this.UserNameBox.Text.Trim());

                DateFormatter encrypter = new DateFormatter();
                string encryptedPassword = encrypter.Encrypt(this.PasswordBox.Password.Trim());
                request.AddItem(Tags.TAG_USER_PASSWORD, encryptedPassword);
                // The admin flag is sent as lower-case text, for example "true" or "false"; a null
                // state gives an empty string.
                request.AddItem(Tags.TAG_ADMIN, this.AdminCheckBox.IsChecked.ToString().ToLower());
            }

            return request;
        }

        /// <summary>
        /// Rebuilds dictionaryCompanyData from the attributes of the save response, so later change
        /// checks compare against what the service returned, then redraws the credential controls.
        /// </summary>
        private void notifyInformationCompany(ResponseReader response) {
            string validate = response.GetAttributeValue(Tags.TAG_CREDENTIALS);
            bool isValidateOn = TextOption.GetBoolFromString(validate);
            // Clearing first keeps Dictionary.Add from throwing on keys already present.
            this.dictionaryCompanyData.Clear();
            this.dictionaryCompanyData.Add(Tags.KEY_CREDENTIALS, validate);
            // Name, user, password and admin entries are added only when the returned flag is on,
            // matching what setCompanyIntoViewComponents and isChangedCompanyRemote read.
            if (isValidateOn) {
                string firstName = response.GetAttributeValue(Tags.TAG_FIRST_NAME);
                string lastName = response.GetAttributeValue(Tags.TAG_LAST_NAME);
                string credentialUser = response.GetAttributeValue(Tags.TAG_USER_NAME);
                string credentialPassword = response.GetAttributeValue(Tags.TAG_USER_PASSWORD);
                string admin = response.GetAttributeValue(Tags.TAG_ADMIN);
                this.dictionaryCompanyData.Add(Tags.KEY_FIRST_NAME, firstName);
                this.dictionaryCompanyData.Add(Tags.KEY_LAST_NAME, lastName);
                this.dictionaryCompanyData.Add(Tags.KEY_ADMIN, admin);
                this.dictionaryCompanyData.Add(Tags.KEY_USER_NAME, credentialUser);
                this.dictionaryCompanyData.Add(Tags.KEY_PASSWORD, credentialPassword);
            }

            // KEY_CREDENTIALS was just added, so the redraw disables Save and shows a disabled
            // Apply.
            this.setCompanyIntoViewComponents();
        }

        // Events
        private void buttonClearOption_Click(object sender, RoutedEventArgs e) {
            // Discards credential edits by redrawing the controls from the saved dictionary.
            this.setCompanyIntoViewComponents();
        }

        /// <summary>
        /// Validates, sends the credentials request and on success stores the returned values. Save
        /// is re-enabled in finally only when the save did not complete, because the redraw after
        /// success disables it.
        /// </summary>
        private void buttonSaveOption_Click(object sender, RoutedEventArgs e) {
            this.SaveCredentialsButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            bool isDoOperation = false;
            try {
                bool isValid = this.validateCompanyRemote();
                if (!isValid) {
                    return;
                }

                RequestGenerator requestCompany = this.generateRequestModuleSysAdminRemote();
                ServiceRequestHandler tClient = new ServiceRequestHandler();
                ResponseReader rReader = tClient.SendRequest(requestCompany, true);
                bool isSuccess = rReader.IsSuccess;
                if (isSuccess) {
                    // This repeats the success check above, so a success always shows the message
                    // and updates the stored data.
                    bool isShowingInfoCompany = rReader.IsSuccess;
                    if (isShowingInfoCompany) {
                        MessageDialog.ShowInformation(Properties.Resources.Prototype_SysAdminWindow_tle_14);
                        this.notifyInformationCompany(rReader);
                        isDoOperation = true;
                    }
                }
            } finally {
                if (!isDoOperation) {
                    this.SaveCredentialsButton.IsEnabled = true;
                }
                this.Cursor = null;
            }
        }

        /// <summary>
        /// Closes the window without saving the credential settings.
        /// </summary>
        private void CancelButtonOption_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Entry point: fetches both company XML strings from the service and opens the window
        /// modally; if the request fails, no window is shown.
        /// </summary>
        public static void OpenWindow() {
            RequestGenerator request = new RequestGenerator(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES, Tags.TAG_BASE);
            ServiceRequestHandler client = new ServiceRequestHandler();
            ResponseReader response = client.SendRequest(request, true);
            bool isProperResponse = response.IsSuccess;
            if (isProperResponse) {
                // Data1 is the credentials dictionary XML and Response is the company help XML, in
                // the order the constructor expects.
                SysAdminWindow window = new SysAdminWindow(response.Data1, response.Response);
                window.ShowDialog();
            }
        }
    }
}
