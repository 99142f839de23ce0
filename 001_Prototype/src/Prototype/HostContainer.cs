using System.Windows;
using System.Windows.Controls;

namespace Prototype
{
    /// <summary>
    /// A workspace tab of the main window. Its Tag holds the linked submission, its Content the
    /// workspace, and its header is a CloseableHeader showing Title; the header's close button
    /// removes the tab.
    /// </summary>
    public sealed class HostContainer : TabItem
    {
        private CloseableHeader header = new CloseableHeader();

        public HostContainer()
        {
            Header = header;
            header.CloseButton.Click += new RoutedEventHandler(CloseButton_Click);
        }

        public string Title
        {
            get { return (string)header.TitleLabel.Content; }
            set { header.TitleLabel.Content = value; }
        }

        /// <summary>
        /// Key of the linked submission, or empty when the tab has none.
        /// </summary>
        public string GetSubmissionKey()
        {
            MdLinkedSubmission submission = Tag as MdLinkedSubmission;
            if (submission == null)
            {
                return string.Empty;
            }
            return submission.Key;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            TabControl tabs = Parent as TabControl;
            if (tabs != null)
            {
                tabs.Items.Remove(this);
            }
        }
    }
}
