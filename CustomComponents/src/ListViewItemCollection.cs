using System;

namespace CustomComponents
{
    /// <summary>
    /// The rows of a CustomComponents.ListView. They are kept in the owner's own collection, so
    /// they show and select as any other row, and each add, remove and clear is told through an
    /// event.
    /// </summary>
    public class ListViewItemCollection
    {
        private System.Windows.Forms.ListView.ListViewItemCollection m_items;

        public event EventHandler OnAdded;
        public event EventHandler OnClear;
        public event EventHandler OnRemoved;

        public ListViewItemCollection(System.Windows.Forms.ListView owner)
        {
            m_items = owner.Items;
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public System.Windows.Forms.ListViewItem this[int index]
        {
            get { return m_items[index]; }
            set { m_items[index] = value; }
        }

        public ListViewItem Add(string text)
        {
            return Add(new ListViewItem(text));
        }

        public ListViewItem Add(ListViewItem item)
        {
            m_items.Add(item);
            if (OnAdded != null)
                OnAdded(this, new ListViewItemAddEventArgs(item));
            return item;
        }

        public void Remove(System.Windows.Forms.ListViewItem item)
        {
            m_items.Remove(item);
            if (OnRemoved != null)
                OnRemoved(this, new ListViewItemAddEventArgs(item));
        }

        public void Clear()
        {
            m_items.Clear();
            if (OnClear != null)
                OnClear(this, EventArgs.Empty);
        }

        /// <summary>
        /// The owner's own collection, holding the same rows.
        /// </summary>
        public static implicit operator System.Windows.Forms.ListView.ListViewItemCollection(ListViewItemCollection items)
        {
            return items.m_items;
        }
    }
}
