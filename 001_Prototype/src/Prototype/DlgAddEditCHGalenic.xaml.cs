/*
 * Creates a new GalenicItem or edits the one passed in, using three text boxes and a form
 * combobox. The constructor binds the combobox to the caller's lookup list. In edit mode it also
 * fills the text boxes from the item's first three values and selects the lookup entry whose Key
 * matches the item's fifth value. OK_Click runs ValuesOK, which stops at the first empty field or
 * missing selection, then writes the trimmed values back to the item. A new item is added to the
 * host's group items before its values are set. Cancel closes without touching the item.
 */
using System;
using System.Collections.ObjectModel;
using Prototype_Main.Actions;
using System.Windows;
using System.Windows.Input;
using Prototype.Business.Model.Lib;
using Prototype.Business.QueryRepository.Lib;
using Prototype.Business.QueryRepository.Lib.Horizons;

namespace Prototype
{
    /// <summary>
    /// Dialog add or edit ich galenic.
    /// </summary>
    public sealed partial class DlgAddEditCHGalenic : Window
    {
        #region Private Fields

        /// <summary>
        /// Null means add mode; otherwise this exact instance is changed in place by OK_Click.
        /// </summary>
        private GalenicItem mySourceGalenicItem = null;
        private SequenceHost myMainWindow = null;
        /// <summary>
        /// The same list is the combobox's ItemsSource, so an index i here is also the combobox
        /// index i.
        /// </summary>
        private ObservableCollection<LookupItem> myGalenicRuleItemList = null;
        #endregion

        #region Constructor

        public DlgAddEditCHGalenic( SequenceHost src, GalenicItem srcLic, ObservableCollection<LookupItem> rspr )
        {
            InitializeComponent();
            this.Owner = src.SequenceStep2Dialog;
            this.ResizeMode = ResizeMode.NoResize;
            mySourceGalenicItem = srcLic;
            myMainWindow = src;
            myGalenicRuleItemList = rspr;
            FormComboBox.ItemsSource = rspr;
            // The property path comes from a UI language entry rather than a literal, so that
            // entry must name a LookupItem property for the entries to show text.
            FormComboBox.DisplayMemberPath = MyCommon.UI_LangItem( ctlUIItem.Ich4AdaGalenicFormDesc );
            if ( mySourceGalenicItem == null )
                Title = MyCommon.UI_LangItem( ctlUIItem.Add2 );
            else
            {
                Title = MyCommon.UI_LangItem( ctlUIItem.Edit );
                NameTextBox.Text = srcLic.GetFirst();
                ValueTextBox.Text = srcLic.GetSecond();
                DescriptionTextBox.Text = srcLic.GetThird();

                // Linear search where the first matching Key wins. For keys "A","B" and a fifth
                // value of "B", index 1 is selected. If nothing matches, SelectedIndex stays -1
                // and ValuesOK forces the user to pick a form.
                for ( int i = 0 ; i < myGalenicRuleItemList.Count ; i++ )
                {
                    if ( TextOption.TextEquals( myGalenicRuleItemList[ i ].Key, srcLic.GetFifth() ) )
                    {
                        FormComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Event Handlers

        private void valBtnCancel_Click( object sender, RoutedEventArgs e )
        {
            Close();
        }
        /// <summary>
        /// Fields are checked top to bottom. The first failure shows its message, focuses that
        /// control and returns false. Text that is only whitespace counts as empty because it is
        /// trimmed first.
        /// </summary>
        private bool ValuesOK()
        {
            if ( NameTextBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_EditIchGalenicFormCode ) );
                NameTextBox.Focus();
                return false;
            }
            if ( ValueTextBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_EditIchGalenicFormAuthNumMed ) );
                ValueTextBox.Focus();
                return false;
            }
            if ( DescriptionTextBox.Text.Trim().Length <= 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_EditIchGalenicFormAuthNumVet ) );
                DescriptionTextBox.Focus();
                return false;
            }
            if ( FormComboBox.SelectedIndex < 0 )
            {
                MessageDialog.ShowInformation( MyCommon.UI_LangItem( ctlUIItem.msg_EditIchGalenicFormSel ) );
                FormComboBox.Focus();
                return false;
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
            // The button is disabled and the cursor changed while validating, and both are
            // restored only on the failure path. On success the window closes instead.
            OkButton.IsEnabled = false;
            Cursor = Cursors.AppStarting;

            if ( !ValuesOK() )
            {
                Cursor = null;
                OkButton.IsEnabled = true;
                return;
            }

            GalenicItem rsprEx = mySourceGalenicItem;
            if ( mySourceGalenicItem == null )
            {
                // value is null, so lets create a new object instance.
                rsprEx = new GalenicItem();
                // The new item joins the host collection before its values are filled, so it is
                // briefly present there with default values.
                myMainWindow.GetGroupItems().Add( rsprEx );
            }
            // The cast relies on ValuesOK having rejected SelectedIndex < 0, and on every combobox
            // entry coming from the LookupItem list.
            LookupItem rspr = (LookupItem)FormComboBox.SelectedItem;
            // fetch the values from the controls and fill
            // it into the backed dataclass instance.

            rsprEx.SetFirst( NameTextBox.Text.Trim() );
            rsprEx.SetSecond( ValueTextBox.Text.Trim() );
            rsprEx.SetThird( DescriptionTextBox.Text.Trim() );
            // The display text is stored as the fourth value and the key as the fifth. The
            // constructor matches on the key when the item is reopened.
            rsprEx.SetFourth( rspr.Text.Trim() );
            rsprEx.SetFifth( rspr.Key.Trim() );

            Close();
        }
        #endregion
    }
}
