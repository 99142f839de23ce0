/*
 * Adds a MenuNode to the host's primary items, or edits one, from an editable name combobox and a
 * folder text box. The combobox offers the sorted, distinct, non-blank names of the existing
 * primary items, followed by the host's "DictionaryText01" attribute values. ValuesOK requires a
 * name of 1–255 trimmed characters and a non-empty folder after Get64BitFolderName has normalized
 * it. It rejects a name already used by another primary item, and asks for Yes/No confirmation
 * when the folder is already used. SaveSettings_Click then stores the name and folder, appending a
 * new node first in add mode. The copy button derives the folder from the name.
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
    /// Dialog add or edit ich excipient.
    /// </summary>
    public sealed partial class DlgAddEditIchExcipient : Window
    {
        #region Private Fields

        /// <summary>
        /// Null means add mode; otherwise the node being edited, which ValuesOK skips when checking
        /// for duplicates.
        /// </summary>
        private MenuNode mySourceIchExcipient = null;
        private SequenceHost myMainWindow = null;
        #endregion

        #region Constructor

        public DlgAddEditIchExcipient( SequenceHost src , MenuNode srcExc )
        {
            InitializeComponent();
            this.Owner = src.SequenceStep2Dialog;
            this.ResizeMode = ResizeMode.NoResize;
            mySourceIchExcipient = srcExc;
            myMainWindow = src;

            LoadExcipientComboBox();
            if ( mySourceIchExcipient == null )
                Title = MyCommon.UI_LangItem( ctlUIItem.Add2 );
            else
            {
                Title = MyCommon.UI_LangItem( ctlUIItem.Edit );
                NameComboBox.Text = srcExc.ExcipientName;
                FolderTextBox.Text = srcExc.GetNote();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Items are cleared first so that a reload does not stack entries. cmbData is sorted in
        /// place, blanks are dropped and exact repeats removed. The host values are appended
        /// afterwards, unsorted and not checked against cmbData. Example: cmbData {"b","a","a"," "}
        /// and host values {"a"} give "a","b","a".
        /// </summary>
        private void LoadExcipientComboBox( string srcPropName , System.Windows.Controls.ComboBox src , List<string> cmbData )
        {
            src.Items.Clear();
            List<string> idlst = myMainWindow.ReadNodeAttributes( srcPropName );
            if ( cmbData != null )
            {
                cmbData.Sort();
                // Used only as a set of strings already added; the values are ignored. The default
                // string comparer makes "A" and "a" distinct entries.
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
        private void LoadExcipientComboBox()
        {
            // This includes the name of the node being edited, so its current name appears among
            // the choices.
            List<string> idxmcExciName = new List<string>();
            for ( int i = 0 ; i < myMainWindow.GetPrimaryItems().Count ; i++ )
            {
                MenuNode exc = myMainWindow.GetPrimaryItems()[ i ];
                idxmcExciName.Add( exc.ExcipientName );
            }
            LoadExcipientComboBox( "DictionaryText01" , NameComboBox , idxmcExciName );
        }

        private void btnCancel_Click( object sender , RoutedEventArgs e )
        {
            Close();
        }
        private bool ValuesOK()
        {
            if ( NameComboBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_EditIchExcipient ) );
                NameComboBox.Focus();
                return false;
            }
            if ( NameComboBox.Text.Trim().Length > 255 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_ExcipientTextLong ) );
                NameComboBox.Focus();
                return false;
            }

            eCTDQuery qry = new eCTDQuery();
            // The normalized folder name is written back into the box before the emptiness test,
            // so the user sees the value that will be saved. Input that normalizes to nothing
            // fails here.
            FolderTextBox.Text = qry.Get64BitFolderName( FolderTextBox.Text.Trim() );
            if ( FolderTextBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_ExcipientCmdCode ) );
                FolderTextBox.Focus();
                return false;
            }

            string info = NameComboBox.Text.Trim();
            string suCoInfo = FolderTextBox.Text.Trim();

            bool idNotGood = false;
            string idMsg = string.Empty;

            // A duplicate name among the other nodes is a hard error that returns at once. A
            // duplicate folder only sets a flag, so the confirmation is asked at most once, after
            // the loop.
            for ( int i = 0 ; i < myMainWindow.GetPrimaryItems().Count ; i++ )
            {
                MenuNode adai = myMainWindow.GetPrimaryItems()[ i ];

                // Compares by Equals, so the edited node does not clash with its own unchanged
                // name or folder.
                if ( mySourceIchExcipient != null )
                    if ( mySourceIchExcipient.Equals( adai ) )
                        continue; // same, so ignore

                // Checking duplicated Name:
                if ( TextOption.TextEquals( adai.ExcipientName, info ) )
                {
                    MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchExcipientTxtDouble ) );
                    NameComboBox.Focus();
                    return false;
                }

                // Checking duplicated ID:
                if ( TextOption.TextEquals( adai.GetNote(), suCoInfo ) )
                {
                    idNotGood = true;
                    idMsg = MyCommon.UI_LangItem( ctlUIItem.Folder_Name ) + suCoInfo + CommonHelpers.NewLine2;
                    idMsg = idMsg + MyCommon.UI_LangItem( ctlUIItem.msg_ExcipientCmdCodeUse );
                }
            }

            if ( idNotGood == true )
            {
                // Answering Yes accepts a folder shared with another node; No sends focus back to
                // the folder box.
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
        private void SaveSettings_Click( object sender , RoutedEventArgs e )
        {
            // The button stays disabled until validation fails or the window closes, which blocks
            // a second save from a double click.
            OkButton.IsEnabled = false;
            Cursor = Cursors.AppStarting;

            if ( !ValuesOK() )
            {
                Cursor = null;
                OkButton.IsEnabled = true;
                return;
            }

            MenuNode deyn = mySourceIchExcipient;
            if ( deyn == null )
            {
                // value is null, so lets create a new object instance.
                deyn = new MenuNode();
                // Appended before its fields are set, so the host list briefly holds an empty
                // node.
                myMainWindow.GetPrimaryItems().Add( deyn );
            }
            // fetch the values from the controls and fill
            // it into the backed dataclass instance.

            deyn.ExcipientName = NameComboBox.Text.Trim();
            // The folder is kept as the node's note, which the constructor reads back with GetNote
            // in edit mode.
            deyn.SetNote( FolderTextBox.Text.Trim() );

            Close();
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Overwrites any typed folder with the normalized name. ValuesOK normalizes the folder
        /// again on save, so editing the result by hand is still checked.
        /// </summary>
        private void btnCopyComp_Click( object sender , RoutedEventArgs e )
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
