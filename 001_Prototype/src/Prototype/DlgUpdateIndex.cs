/*
 * Moves a tree node among its siblings of the same node type, placing it before or after a chosen
 * sibling. The constructor scans the owner's children once. It collects the other same-type
 * siblings into moveToItemList and notes the one just before the node (higherParent) and the one
 * just after it (equalParent). The position combo lists those siblings minus one neighbour, chosen
 * by the before/after radio, because that target would leave the node where it is.
 * findSelectedLocation maps the combo index back through the same exclusion, and Save sends node,
 * target and the after flag to SubmitNodeMove.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Item;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for DlgUpdateIndex.xaml
    /// </summary>
    public sealed partial class DlgUpdateIndex : Window
    {
        private TreeNode2 selectItem = null;
        private UCtrBuilderWorkspace builderWs = null;
        /// <summary>
        /// Same-type siblings of the node in tree order, excluding the node itself.
        /// </summary>
        private List<TreeNode2> moveToItemList = null;
        /// <summary>
        /// First same-type sibling after the node; stays null when the node is the last of its
        /// type.
        /// </summary>
        private TreeNode2 equalParent = null;
        /// <summary>
        /// Same-type sibling just before the node; stays null when the node is the first of its
        /// type.
        /// </summary>
        private TreeNode2 higherParent = null;

        public DlgUpdateIndex(Window parent, UCtrBuilderWorkspace builderWs,
                TreeNode2 selItem)
                : base()
        {
            this.InitializeComponent();
            this.ResizeMode = ResizeMode.NoResize;
            this.Owner = parent;
            this.builderWs = builderWs;
            this.selectItem = selItem;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            this.moveToItemList = new List<TreeNode2>();

            // Create the values for parent items in this dialog
            FillInBuilderItems();
        }

        /// <summary>
        /// Example: siblings A, B (selected), C and D of one type give moveToItemList [A, C, D],
        /// higherParent A and equalParent C. The combo starts with A and D, the list
        /// findSelectedLocation uses when beforeRadio is checked. Children of any other type are
        /// skipped entirely.
        /// </summary>
        private void FillInBuilderItems()
        {
            this.moveToItemList.Clear();
            this.indexNameBox.Text = this.selectItem.Text;
            TreeNode2 holder = this.selectItem.Owner();
            bool afterSelected = false;
            int a = 0;
            for ( ; a < holder.ChildList.Count; a++)
            {
                TreeNode2 bi = holder.ChildList[a];
                if (bi.NodeType() != this.selectItem.NodeType())
                {
                    continue;
                }
                if (bi.Equals(this.selectItem))
                {
                    afterSelected = true;
                    if (this.moveToItemList.Count > 0)
                    {
                        this.higherParent = this.moveToItemList[this.moveToItemList.Count - 1];
                    }
                }
                else
                {
                    this.moveToItemList.Add(bi);
                    if (afterSelected)
                    {
                        this.equalParent = bi;
                        afterSelected = false;
                    }
                    else
                    {
                        this.positionCombo.Items.Add(bi.Text);
                    }
                }
            }
        }
        // If no location has been selected, show a warning
        private bool isLocationSelected()
        {
            // A negative index means nothing is selected.
            bool result;
            if (this.positionCombo.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation(RString.TIP_SELECT_LOCATION);
                this.positionCombo.Focus();
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!isLocationSelected())
                {
                    return;
                }
                TreeNode2 toPosition = this.findSelectedLocation();
                // The window closes only when the workspace accepts the move; otherwise it stays
                // open for another choice.
                if (this.builderWs.SubmitNodeMove(this.selectItem, toPosition, this.afterRadio.IsChecked == true))
                {
                    this.Close();
                }
            }
            finally
            {
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void window_loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch
            {
            }
        }

        /// <summary>
        /// The null test covers radio events raised before the constructor creates moveToItemList,
        /// such as while InitializeComponent applies the initial check state. This list drops
        /// higherParent, matching findSelectedLocation when beforeRadio is not checked; in the
        /// example it shows C and D.
        /// </summary>
        private void RadioParentLocs(object sender, RoutedEventArgs e)
        {
            if (this.moveToItemList == null)
            {
                return;
            }
            this.positionCombo.Items.Clear();
            int i = 0;
            while (i < this.moveToItemList.Count)
            {
                TreeNode2 bi = this.moveToItemList[i];
                bool isHigherParent = this.higherParent != null && bi.Equals(this.higherParent);
                if (!isHigherParent)
                {
                    this.positionCombo.Items.Add(bi.Text);
                }
                i++;
            }
        }

        /// <summary>
        /// Drops equalParent, the list findSelectedLocation uses when beforeRadio is checked; in
        /// the example it shows A and D.
        /// </summary>
        private void RadioEqualLocs(object sender, RoutedEventArgs e)
        {
            if (this.moveToItemList == null)
            {
                return;
            }
            this.positionCombo.Items.Clear();
            int i = 0;
            while (i < this.moveToItemList.Count)
            {
                TreeNode2 bi = this.moveToItemList[i];
                bool isEqualParent = this.equalParent != null && bi.Equals(this.equalParent);
                if (!isEqualParent)
                {
                    this.positionCombo.Items.Add(bi.Text);
                }
                i++;
            }
        }

        /// <summary>
        /// Walks moveToItemList with the same exclusion as the visible list and counts x over the
        /// remaining items only. In before mode on the example, combo index 1 skips C and yields D.
        /// Returns null when no item reaches the index.
        /// </summary>
        private TreeNode2 findSelectedLocation()
        {
            int findIndex = this.positionCombo.SelectedIndex;
            TreeNode2 retItem = null;
            int x = -1;
            for (int i = 0; i < this.moveToItemList.Count; i++)
            {
                TreeNode2 bi = this.moveToItemList[i];
                if (this.beforeRadio.IsChecked == true)
                {
                    if (this.equalParent != null && bi.Equals(this.equalParent))
                    {
                        continue;
                    }
                }
                else
                {
                    if (this.higherParent != null && bi.Equals(this.higherParent))
                    {
                        continue;
                    }
                }
                x++;
                if (x == findIndex)
                {
                    retItem = bi;
                    break;
                }
            }
            return retItem;
        }
    }
}
