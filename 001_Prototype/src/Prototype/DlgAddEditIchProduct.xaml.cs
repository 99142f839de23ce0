/*
 * Adds a MenuNode to the host's column items, or edits one. It uses three editable comboboxes
 * (title, link, icon), a folder box and a choice of primary items shown in ExcipientListBox. The
 * primary items' Selected flags carry that choice: the constructor sets them from the edited
 * node's children, and OK_Click reads them back to rebuild the children. Each combobox is filled
 * from the matching value of every column item plus its own host attribute list. ValuesOK checks
 * the length of all three values and normalizes the folder. It rejects a title/link/icon
 * combination already used by another column item, and asks for confirmation when the folder is
 * reused.
 */
using System;
using System.Collections.Generic;
using Prototype_Main.Actions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prototype.Business.Model.Lib;
using Prototype.Business.QueryRepository.Lib;
using Prototype.Business.QueryRepository.Lib.Horizons;

namespace Prototype
{
    /// <summary>
    /// Dialog add or edit ich product.
    /// </summary>
    public sealed partial class DlgAddEditIchProduct : Window
    {
        #region Private Fields
        #endregion

        #region Public Fields
        #endregion

        #region Private Internal Fields

        /// <summary>
        /// Null means add mode; otherwise this node is edited in place and skipped by the duplicate
        /// checks.
        /// </summary>
        private MenuNode mySourceProductItem = null;
        private SequenceHost myMainWindow = null;

        #endregion

        #region Constructor

        public DlgAddEditIchProduct( SequenceHost src , MenuNode srcPdt )
        {
            InitializeComponent();
            this.Owner = src.SequenceStep2Dialog;
            this.ResizeMode = ResizeMode.NoResize;
            mySourceProductItem = srcPdt;
            myMainWindow = src;

            // Every flag is reset first, so selections left on the shared primary items by an
            // earlier dialog do not carry over. In add mode all flags end up false.
            for ( int i = 0 ; i < myMainWindow.GetPrimaryItems().Count ; i++ )
            {
                MenuNode tmpExec = myMainWindow.GetPrimaryItems()[ i ];
                tmpExec.Selected = false;
                if ( srcPdt != null )
                    if ( srcPdt.GetChildren() != null )
                        if ( srcPdt.GetChildren().Contains( tmpExec ) )
                            tmpExec.Selected = true;
            }

            // The list box shows the host's own primary items, so any Selected change it makes
            // lands on the objects OK_Click reads.
            ExcipientListBox.ItemsSource = myMainWindow.GetPrimaryItems();

            LoadProductComboBox();

            if ( mySourceProductItem == null )
                Title = MyCommon.UI_LangItem( ctlUIItem.Add );
            else
            {
                Title = MyCommon.UI_LangItem( ctlUIItem.Edit );
                // Runs after LoadProductComboBox so that clearing the items does not wipe these
                // texts.
                FirstComboBox.Text = srcPdt.GetTitle();
                SecondComboBox.Text = srcPdt.GetLink();
                ThirdComboBox.Text = srcPdt.GetIcon();
                FolderTextBox.Text = srcPdt.GetGroup();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clears the combobox, adds cmbData sorted in place with blank and exactly repeated
        /// strings dropped, then appends the host values without sorting or checking for repeats.
        /// </summary>
        private void LoadProductComboBox( string srcPropName , System.Windows.Controls.ComboBox src , List<string> cmbData )
        {
            src.Items.Clear();
            List<string> idlst = myMainWindow.ReadNodeAttributes( srcPropName );
            if ( cmbData != null )
            {
                cmbData.Sort();
                // A set of strings already added; only the keys matter.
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
        /// Load the existing values to the ComboBoxes.
        /// </summary>
        private void LoadProductComboBox()
        {
            // Three parallel lists, one per combobox, filled in the same pass over the column
            // items.
            List<string> idxmcName = new List<string>();
            List<string> idxmcTerm = new List<string>();
            List<string> idxmcUnit = new List<string>();
            for ( int i = 0 ; i < myMainWindow.GetColumnItems().Count ; i++ )
            {
                MenuNode aIch = myMainWindow.GetColumnItems()[ i ];
                idxmcName.Add( aIch.GetTitle() );
                idxmcTerm.Add( aIch.GetLink() );
                idxmcUnit.Add( aIch.GetIcon() );
            }
            // Each combobox is paired with its own attribute name: "DictionaryText01" for the
            // title box, "DictionaryText02" for the link box and "DictionaryText03" for the icon
            // box.
            LoadProductComboBox( "DictionaryText01" , FirstComboBox , idxmcName );
            LoadProductComboBox( "DictionaryText02" , SecondComboBox , idxmcTerm );
            LoadProductComboBox( "DictionaryText03" , ThirdComboBox , idxmcUnit );
        }

        private void btnCancel_Click( object sender , RoutedEventArgs e )
        {
            Close();
        }

        private bool ValuesOK()
        {
            // Each of the three boxes must hold 1–255 trimmed characters, checked in order. The
            // first failure focuses that box and returns false.
            if ( FirstComboBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchActiveIngerdient ) );
                FirstComboBox.Focus();
                return false;
            }
            if ( FirstComboBox.Text.Trim().Length > 255 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchActiveIngerdientTextLong ) );
                FirstComboBox.Focus();
                return false;
            }
            if ( SecondComboBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchStrength ) );
                SecondComboBox.Focus();
                return false;
            }
            if ( SecondComboBox.Text.Trim().Length > 255 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchStrengthTextLong ) );
                SecondComboBox.Focus();
                return false;
            }
            if ( ThirdComboBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchCompositionDescription ) );
                ThirdComboBox.Focus();
                return false;
            }
            if ( ThirdComboBox.Text.Trim().Length > 255 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchCompositionDescriptionTextLong ) );
                ThirdComboBox.Focus();
                return false;
            }

            eCTDQuery qry = new eCTDQuery();
            // The folder box is replaced by its normalized form before the emptiness test, so what
            // the user sees is what gets saved.
            FolderTextBox.Text = qry.Get64BitFolderName( FolderTextBox.Text.Trim() );
            if ( FolderTextBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_MlpCmpCodeSpec ) );
                FolderTextBox.Focus();
                return false;
            }

            // The three values are joined with CommonHelpers.__DoNotTranslate__ as the separator,
            // so only a match on all three counts as a duplicate. For example, "X","10 mg","tab"
            // clashes with an existing "X","10 mg","tab" but not with "X","20 mg","tab".
            string atecAI = FirstComboBox.Text.Trim() + CommonHelpers.__DoNotTranslate__ + SecondComboBox.Text.Trim() + CommonHelpers.__DoNotTranslate__ + ThirdComboBox.Text.Trim();
            string suCoAi = FolderTextBox.Text.Trim();

            bool idNotGood = false;
            string idMsg = string.Empty;
            // A matching combination rejects at once. A matching folder only records the message,
            // which is confirmed once after the loop.
            for ( int i = 0 ; i < myMainWindow.GetColumnItems().Count ; i++ )
            {
                MenuNode pdCmc = myMainWindow.GetColumnItems()[ i ];

                // Equals excludes the edited node, so saving it unchanged does not clash with
                // itself.
                if ( mySourceProductItem != null )
                    if ( mySourceProductItem.Equals( pdCmc ) )
                        continue; // same, so ignore

                // Checking duplicated Code:
                string pdCmcAI = pdCmc.GetTitle() + CommonHelpers.__DoNotTranslate__ + pdCmc.GetLink() + CommonHelpers.__DoNotTranslate__ + pdCmc.GetIcon();
                if ( TextOption.TextEquals( pdCmcAI, atecAI ) )
                {
                    MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_IchActiveIngerdientList ) );
                    FirstComboBox.Focus();
                    return false;
                }

                // Checking duplicated ID:
                if ( TextOption.TextEquals( pdCmc.GetGroup(), suCoAi ) )
                {
                    idNotGood = true;
                    idMsg = MyCommon.UI_LangItem( ctlUIItem.ItemName_Itsml_Identifier ) + suCoAi + CommonHelpers.NewLine2;
                    idMsg = idMsg + MyCommon.UI_LangItem( ctlUIItem.msg_EditIchProductCMDCodeUse );
                }
            }

            if ( idNotGood == true )
            {
                // Yes accepts a folder already used by another column item; No refocuses the
                // folder box and blocks the save.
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
        private void OK_Click( object sender , RoutedEventArgs e )
        {
            // Stays disabled unless validation fails, which guards against a repeated save.
            OkButton.IsEnabled = false;
            Cursor = Cursors.AppStarting;

            if ( !ValuesOK() )
            {
                Cursor = null;
                OkButton.IsEnabled = true;
                return;
            }

            MenuNode pdt = mySourceProductItem;
            if ( pdt == null )
            {
                // value is null, so lets create a new object instance.
                pdt = new MenuNode();
                // Appended before any value is set, so the host list briefly holds an empty node.
                myMainWindow.GetColumnItems().Add( pdt );
            }
            // fetch the values from the controls and fill
            // it into the backed dataclass instance.

            pdt.SetTitle( FirstComboBox.Text.Trim() );
            pdt.SetLink( SecondComboBox.Text.Trim() );
            pdt.SetIcon( ThirdComboBox.Text.Trim() );
            // A fresh list replaces the old children, so unticked items are dropped. The new
            // children follow primary-item order, not the order in which they were ticked.
            pdt.SetChildren( new List<MenuNode>() );
            // Builds the joined names of the selected items. The first one is stored alone,
            // because the children count is 1 at that point, and each later one is added after the
            // separator. Selecting "A" and "C" gives "A", separator, "C".
            string QQCE = string.Empty;
            for ( int i = 0 ; i < myMainWindow.GetPrimaryItems().Count ; i++ )
            {
                bool isSelected = myMainWindow.GetPrimaryItems()[ i ].Selected;
                if ( isSelected == true )
                {
                    string excName = myMainWindow.GetPrimaryItems()[ i ].ExcipientName;
                    pdt.GetChildren().Add( myMainWindow.GetPrimaryItems()[ i ] );
                    if ( pdt.GetChildren().Count == 1 )
                        QQCE = excName;
                    else
                        QQCE = QQCE + CommonHelpers.__DoNotTranslate__ + excName;
                }
            }
            // Ends up empty when no primary item is selected.
            pdt.SetSource( QQCE );

            pdt.SetGroup( FolderTextBox.Text.Trim() );

            Close();
        }
        #endregion

        #region EventHandlers

        private void btnCopyIdentifier_Click( object sender , RoutedEventArgs e )
        {
            // Builds the folder from the same three-part string used for the duplicate check, then
            // normalizes it with Get64BitFolderName.
            string atecAI = FirstComboBox.Text.Trim() + CommonHelpers.__DoNotTranslate__ + SecondComboBox.Text.Trim() + CommonHelpers.__DoNotTranslate__ + ThirdComboBox.Text.Trim();
            string cInfo = atecAI;
            // Make the String an valid Filename (remove invalid chars):
            eCTDQuery qry = new eCTDQuery();
            FolderTextBox.Text = qry.Get64BitFolderName( cInfo );
        }
        private void Excipient_Checked( object sender , RoutedEventArgs e )
        {
        }
        #endregion
    }
}
