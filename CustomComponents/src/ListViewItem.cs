using System;
using System.Windows.Forms;

namespace CustomComponents
{
    /// <summary>
    /// A row of CustomComponents.ListView, whose cells may carry embedded controls.
    /// </summary>
    public class ListViewItem : System.Windows.Forms.ListViewItem
    {
        public ListViewItem()
        {
        }

        public ListViewItem(string text) : base(text)
        {
        }

        /// <summary>
        /// A cell whose control the list shows over the cell's bounds in Details view.
        /// </summary>
        public new class ListViewSubItem : System.Windows.Forms.ListViewItem.ListViewSubItem
        {
            private Control m_control;

            public ListViewSubItem(System.Windows.Forms.ListViewItem owner, string text, Control control) : base(owner, text)
            {
                m_control = control;
            }

            public Control Control
            {
                get { return m_control; }
            }
        }
    }
}
