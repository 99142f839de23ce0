/*
 * Adds a MenuNode to the host's default items, or edits one. The name is stored through SetLevel
 * and the folder through SetFlags. The name combobox lists the sorted, distinct, non-blank levels
 * of the existing default items, then the host's "DictionaryText01" attribute values. ValuesOK
 * requires a name of 1–255 trimmed characters and a folder that stays non-empty after
 * Get64BitFolderName. A level already used by another default item is refused, while a reused
 * folder needs Yes/No confirmation. OK_Click writes both values back, appending a new node first
 * when none was passed in. The copy button fills the folder box from the name.
 */
using System;
using System.Collections.Generic;
using Prototype_Main.Actions;
using System.Windows;
using System.Windows.Input;
using Prototype.Business.Model.Lib;
using Prototype.Business.QueryRepository.Lib;
using Prototype.Business.QueryRepository.Lib.Horizons;

namespace Prototype
{
    /// <summary>
    /// Dialog add or edit ich indication.
    /// </summary>
    public sealed partial class DlgAddEditIchIndication : Window
    {
        #region Private Fields

        /// <summary>
        /// Null means add mode; otherwise the node edited in place and excluded from the duplicate
        /// checks.
        /// </summary>
        private MenuNode mySourceTherapeuticIndication = null;
        private SequenceHost myMainWindow = null;
        #endregion

        #region Constructor

        public DlgAddEditIchIndication( SequenceHost src , MenuNode srcTher )
        {
            InitializeComponent();
            this.Owner = src.SequenceStep2Dialog;
            this.ResizeMode = ResizeMode.NoResize;
            mySourceTherapeuticIndication = srcTher;
            myMainWindow = src;

            // The combobox is filled before the edit values are set, so the Text assignment below
            // is not cleared by Items.Clear.
            LoadAdditioButtonComboBox();
            if ( mySourceTherapeuticIndication == null )
                Title = MyCommon.UI_LangItem( ctlUIItem.Add2 );
            else
            {
                Title = MyCommon.UI_LangItem( ctlUIItem.Edit );
                NameComboBox.Text = srcTher.GetLevel();
                FolderTextBox.Text = srcTher.GetFlags();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clears the items, then adds cmbData sorted in place with blank and exactly repeated
        /// strings removed. The host values are appended unsorted and may repeat earlier entries.
        /// Example: cmbData {"y","x","y"} and host values {""} give just "x","y".
        /// </summary>
        private void LoadAdditioButtonComboBox( string srcPropName , System.Windows.Controls.ComboBox src , List<string> cmbData )
        {
            src.Items.Clear();
            List<string> idlst = myMainWindow.ReadNodeAttributes( srcPropName );
            if ( cmbData != null )
            {
                cmbData.Sort();
                // Serves as a set of strings already added; the stored values are never read.
                Dictionary<string , string> cmbList = new Dictionary<string , string>();
                for ( int i = 0 ; i < cmbData.Count ; i++ )
                {
                    string cdv = cmbData[ i ];
                    if ( cdv.Trim().Length == 0 )
                        continue;
                    if ( cmbList.ContainsKey( cdv ) == false )
                    {
                        src.Items.Add( cdv );
                        cmbList.Add( cdv , string.Empty );
                    }
                }
            }
            for ( int i = 0 ; i < idlst.Count ; i++ )
            {
                string adId = idlst[ i ];
                if ( adId.Trim().Length == 0 )
                    continue;
                src.Items.Add( adId );
            }

        }
        /// <summary>
        /// Load the existing values to the ComboBox.
        /// </summary>
        private void LoadAdditioButtonComboBox()
        {
            // Collects the level of every default item, including the one being edited.
            List<string> idxmcAppBtonNu = new List<string>();
            for ( int i = 0 ; i < myMainWindow.GetDefaultItems().Count ; i++ )
            {
                MenuNode aIch = myMainWindow.GetDefaultItems()[ i ];
                idxmcAppBtonNu.Add( aIch.GetLevel() );
            }
            LoadAdditioButtonComboBox( "DictionaryText01" , NameComboBox , idxmcAppBtonNu );
        }

        private void btnCancel_Click( object sender , RoutedEventArgs e )
        {
            Close();
        }

        private bool ValuesOK()
        {
            if ( NameComboBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchTherapeuticIndicationText ) );
                NameComboBox.Focus();
                return false;
            }
            // The limit applies to the trimmed text, so padding around 255 characters of content
            // is accepted.
            if ( NameComboBox.Text.Trim().Length > 255 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchTherapeuticIndicationTextLong ) );
                NameComboBox.Focus();
                return false;
            }

            eCTDQuery qry = new eCTDQuery();
            // The box is replaced with the normalized name before testing it, so the saved folder
            // is always what Get64BitFolderName returned.
            FolderTextBox.Text = qry.Get64BitFolderName( FolderTextBox.Text.Trim() );
            if ( FolderTextBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchTherapeuticIndicationCode ) );
                FolderTextBox.Focus();
                return false;
            }

            string info = NameComboBox.Text.Trim();
            string suCoInfo = FolderTextBox.Text.Trim();

            bool idNotGood = false;
            string idMsg = string.Empty;
            // Walks every other default item. A matching level returns false immediately; a
            // matching folder only records the message, and the user confirms it once after the
            // loop ends.
            for ( int i = 0 ; i < myMainWindow.GetDefaultItems().Count ; i++ )
            {
                MenuNode acmc = myMainWindow.GetDefaultItems()[ i ];

                // Equals identifies the edited node, so keeping its own name or folder is not
                // reported as a clash.
                if ( mySourceTherapeuticIndication != null )
                    if ( mySourceTherapeuticIndication.Equals( acmc ) )
                        continue; // same, so ignore

                // Checking duplicated Name:
                if ( TextOption.TextEquals( acmc.GetLevel(), info ) )
                {
                    MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchTherapeuticIndicationText ) );
                    NameComboBox.Focus();
                    return false;
                }

                // Checking duplicated ID:
                if ( TextOption.TextEquals( acmc.GetFlags(), suCoInfo ) )
                {
                    idNotGood = true;
                    idMsg = MyCommon.UI_LangItem( ctlUIItem.ItemName_Itsml_Identifier ) + suCoInfo + CommonHelpers.NewLine2;
                    idMsg = idMsg + MyCommon.UI_LangItem( ctlUIItem.msg_IchTherapeuticIndicationCodeUsed );
                }
            }

            if ( idNotGood == true )
            {
                // Yes keeps a folder shared with another item; No returns focus to the folder box
                // and blocks the save.
                bool res = MessageDialog.ConfirmYesNo( idMsg );
                if ( res == false )
                {
                    FolderTextBox.Focus();
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Handles the Click event of the OK control.
        /// </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> The <see cref="RoutedEventArgs"/> instance containing the event
        /// data. </param>
        private void OK_Click( object sender, RoutedEventArgs e )
        {
            // Disabled during validation and re-enabled only when validation fails; on success the
            // window closes.
            OkButton.IsEnabled = false;
            Cursor = Cursors.AppStarting;

            if ( !ValuesOK() )
            {
                Cursor = null;
                OkButton.IsEnabled = true;
                return;
            }

            MenuNode rsprEx = mySourceTherapeuticIndication;
            if ( mySourceTherapeuticIndication == null )
            {
                // value is null, so lets create a new object instance.
                rsprEx = new MenuNode();
                // The node is added to the host list before SetLevel and SetFlags run, so it is
                // briefly empty there.
                myMainWindow.GetDefaultItems().Add( rsprEx );
            }
            // fetch the values from the controls and fill
            // it into the backed dataclass instance.

            rsprEx.SetLevel( NameComboBox.Text.Trim() );
            // The folder is stored as the node's flags, matching GetFlags in the constructor.
            rsprEx.SetFlags( FolderTextBox.Text.Trim() );

            Close();
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Replaces the folder box with the name after normalization; OK_Click normalizes the
        /// folder once more during validation.
        /// </summary>
        private void btnCopyTherapeutic_Click( object sender , RoutedEventArgs e )
        {
            string info = NameComboBox.Text.Trim();
            string cInfo = info;
            // Make the String an valid Filename (remove invalid chars):
            eCTDQuery qry = new eCTDQuery();
            FolderTextBox.Text = qry.Get64BitFolderName( cInfo );
        }
        #endregion
    }
}
