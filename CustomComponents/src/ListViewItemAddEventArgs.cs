using System;

namespace CustomComponents
{
    /// <summary>
    /// Carries the item that was added to or removed from a ListViewItemCollection.
    /// </summary>
    public class ListViewItemAddEventArgs : EventArgs
    {
        private System.Windows.Forms.ListViewItem m_listViewItem;

        public ListViewItemAddEventArgs(System.Windows.Forms.ListViewItem listViewItem)
        {
            m_listViewItem = listViewItem;
        }

        public System.Windows.Forms.ListViewItem ListViewItem
        {
            get { return m_listViewItem; }
        }
    }
}
