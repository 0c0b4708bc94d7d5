using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CustomComponents
{
    public class ListView : System.Windows.Forms.ListView
    {
        private const int WM_PAINT = 0xF;
        private IContainer components = null;

        private Dictionary<Control, ListViewItem.ListViewSubItem> m_embeddedControls = new Dictionary<Control, ListViewItem.ListViewSubItem>();

        protected bool m_columnsAutoResize = false;
        protected bool m_allowCopyAndPaste = false;

        private CustomComponents.ListViewItemCollection m_items;

        public ListView()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (components != null)))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Under Mono the windows that draw the header and the rows cover the list's own window,
        /// which then gets no first paint; one is asked for here, so that embedded controls lie on
        /// their cells from the start.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Invalidate();
        }

        public CustomComponents.ListViewItemCollection Items
        {
            get
            {
                // The collection is created on first access, and the add, clear and remove
                // handlers are hooked to it once.
                if (m_items == null)
                {
                    m_items = new CustomComponents.ListViewItemCollection(this);
                    m_items.OnAdded += ProcessOnItemsAdded;
                    m_items.OnClear += ProcessOnItemsClear;
                    m_items.OnRemoved += ProcessOnItemsRemoved;
                }
                return m_items;
            }
        }

        /// <summary>
        /// Sets columns auto resize feature
        /// </summary>
        [
            Category("Behavior"), 
            Browsable(true), 
            System.ComponentModel.Description("Sets columns to auto resize"), 
            DefaultValue(false)
        ]
        public bool ColumnsAutoResize
        {
            get
            {
                return m_columnsAutoResize;
            }
            set
            {
                m_columnsAutoResize = value;
                if (m_columnsAutoResize)
                {
                    // The columns follow both a column's new width and the control's size.
                    this.SizeChanged += ColumnsResize;
                    ColumnWidthChanged += ProcessOnColumnWidthChanged;
                }
                else
                {
                    this.SizeChanged -= ColumnsResize;
                    this.ColumnWidthChanged -= ProcessOnColumnWidthChanged;
                }

            }
        }

        /// <summary>
        /// Sets if can Copy and Paste to clipboard allowed
        /// </summary>
        [
            Category("Behavior"), 
            Browsable(true), 
            System.ComponentModel.Description("Allows to copy and paste to clip board"), 
            DefaultValue(false)
        ]
        public bool AllowCopyPaste
        {
            get { return m_allowCopyAndPaste; }
            set { m_allowCopyAndPaste = value; }
        }

        /// <summary>
        /// Only key-down messages (WM_KEYDOWN 0x100, WM_SYSKEYDOWN 0x104) trigger the shortcuts, and
        /// only while the list itself has the focus, not a label edit box or an embedded control.
        /// The key is still passed on to the base class afterwards.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((msg.Msg == 0x100 | msg.Msg == 0x104) && Focused)
            {
                switch (keyData)
                {
                    case Keys.A | Keys.Control:
                        ItemsSelectAll();
                        break;
                    case Keys.C | Keys.Control:
                        ItemsCopySelectedToClipboard();
                        break;
                    case Keys.V | Keys.Control:
                        ItemsPasteFromClipboard();
                        break;
                    case Keys.Delete:
                        ItemsDeleteSelected();
                        break;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }


        private void ColumnsResize(Object sender, EventArgs e)
        {
            if (!ColumnsAutoResize) return;

            lock (this)
            {
                // optimize call 
                ListView lstVw = (ListView)sender;
                lstVw.SizeChanged -= ColumnsResize;
                lstVw.ColumnWidthChanged -= ProcessOnColumnWidthChanged;
                int changedColumn = -1;
                float totalSum = 0;
                float curPercentage = 0;
                // Example: ClientSize.Width 601 gives 600. Columns of 100, 100 and 200 (sum 400)
                // become 150, 150 and 300.
                int controlWidth = lstVw.ClientSize.Width - 1;
                if (e is ColumnWidthChangedEventArgs)
                {
                    changedColumn = ((ColumnWidthChangedEventArgs)e).ColumnIndex;
                }

                // With no usable width the handlers are reattached and the columns are left
                // unchanged.
                if (controlWidth <= 0)
                {
                    lstVw.SizeChanged += ColumnsResize;
                    lstVw.ColumnWidthChanged += ProcessOnColumnWidthChanged;
                    return;
                }

                for (int i = 0; i < lstVw.Columns.Count; i++)
                {
                    totalSum += lstVw.Columns[i].Width;
                }

                // The column the user just resized keeps its width. The others share what remains,
                // none if it is wider than the list, and equally if they all have no width.
                // Example: width 600, columns 200 (changed), 100 and 200. The others split 400 in
                // the ratio 100:200, giving 133 and 266. The cast truncates.
                if (changedColumn >= 0)
                {
                    controlWidth = Math.Max(controlWidth - lstVw.Columns[changedColumn].Width, 0);
                    totalSum -= lstVw.Columns[changedColumn].Width;
                }

                for (int i = 0; i < lstVw.Columns.Count; i++)
                {
                    if (i != changedColumn)
                    {
                        curPercentage = totalSum > 0 ? (float)lstVw.Columns[i].Width / totalSum
                            : 1f / (lstVw.Columns.Count - (changedColumn >= 0 ? 1 : 0));
                        lstVw.Columns[i].Width = (int)(controlWidth * curPercentage);
                    }
                }
                lstVw.SizeChanged += ColumnsResize;
                lstVw.ColumnWidthChanged += ProcessOnColumnWidthChanged;
            }
        }

        private void ProcessOnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            ColumnsResize(sender, e);
        }

        private void ProcessOnItemsRemoved(Object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.ListViewItem lvi = ((ListViewItemAddEventArgs)e).ListViewItem;
                foreach (System.Windows.Forms.ListViewItem.ListViewSubItem sub in lvi.SubItems)
                {
                    if (sub is ListViewItem.ListViewSubItem)
                    {
                        Control cont = ((ListViewItem.ListViewSubItem)sub).Control;
                        if (cont == null) continue;
                        m_embeddedControls.Remove(cont);
                        this.Controls.Remove(cont);
                    }
                }
            }
            catch (Exception)
            {
                // catch to prevent exceptions
            }
        }

        /// <summary>
        /// This clears every child control of the list, not only the embedded ones.
        /// </summary>
        private void ProcessOnItemsClear(Object sender, EventArgs e)
        {
            m_embeddedControls.Clear();
            this.Controls.Clear();
        }

        /// <summary>
        /// Each sub-item's control is both recorded for repositioning and added as a child control.
        /// A sub-item with no control, or with one that is already embedded, is passed over.
        /// </summary>
        private void ProcessOnItemsAdded(Object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.ListViewItem lvi = ((ListViewItemAddEventArgs)e).ListViewItem;
                foreach (System.Windows.Forms.ListViewItem.ListViewSubItem sub in lvi.SubItems)
                {
                    if (sub is ListViewItem.ListViewSubItem)
                    {
                        Control cont = ((ListViewItem.ListViewSubItem)sub).Control;
                        if (cont == null || m_embeddedControls.ContainsKey(cont)) continue;
                        m_embeddedControls.Add(cont, (ListViewItem.ListViewSubItem)sub);
                        this.Controls.Add(cont);
                    }
                }
            }
            catch (Exception)
            {
                // catch to prevent exceptions
            }
        }

        public void ItemsSelectAll()
        {
            ListViewItemCollection items = Items;
            foreach (ListViewItem item in items)
            {
                item.Selected = true;
            }
        }

        public void ItemsPasteFromClipboard()
        {
            if (!AllowCopyPaste) return;

            String contents = Clipboard.GetText();
            // Empty clipboard text adds nothing.
            if (contents.Length > 0)
            {
                // CR is turned into LF, so CRLF text yields empty rows, and those are skipped.
                // Example: "a\tb\r\nc" gives rows "a\tb", "" and "c", which add two items. The
                // first tab field becomes the item text and the rest become sub-items.
                contents = contents.Replace('\r', '\n');
                String[] rows = contents.Split(new char[] {'\n'});
                foreach (String row in rows)
                {
                    if (row.Length > 0)
                    {
                        String[] cols = row.Split(new char[] {'\t'});
                        Items.Add(cols[0]);
                        for (int i = 1; i < cols.Length; i++)
                        {
                            Items[Items.Count - 1].SubItems.Add(cols[i]);
                        }
                    }
                }
            }
        }

        public void ItemsCopySelectedToClipboard()
        {
            if (!AllowCopyPaste) return;

            // Rows are joined with LF and cells with tab, the same layout that
            // ItemsPasteFromClipboard reads.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            SelectedListViewItemCollection items = SelectedItems;
            try
            {
                foreach (ListViewItem item in items)
                {
                    if (sb.Length > 0) sb.Append("\n");
                    bool first = true;
                    foreach (System.Windows.Forms.ListViewItem.ListViewSubItem subItem in item.SubItems)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            sb.Append('\t');
                        }
                        sb.Append(subItem.Text);
                    }
                }
            }
            catch (OutOfMemoryException)
            {
            }

            // Nothing is placed on the clipboard when the built text is empty. If
            // OutOfMemoryException is thrown, the text built up to that point is still copied.
            if (sb.Length > 0)
            {
                Clipboard.SetText(sb.ToString());
            }
        }

        public void ItemsDeleteSelected()
        {
            SelectedListViewItemCollection items = SelectedItems;
            foreach (System.Windows.Forms.ListViewItem item in items)
            {
                Items.Remove(item);
            }
        }

        public void ItemsMoveUp()
        {
            SelectedIndexCollection indices = SelectedIndices;
            foreach (int index in indices)
            {
                // A row moves up only if the row above it is unselected. A selected block already
                // at the top therefore stays in place.
                if ((index > 0) && !indices.Contains(index - 1))
                {
                    ListViewItem upper = (ListViewItem)Items[index];
                    ListViewItem lower = (ListViewItem)Items[index - 1];
                    // Upper's slot is emptied first so the same item is never held at two indices
                    // at once.
                    Items[index] = new ListViewItem();
                    Items[index - 1] = upper;
                    Items[index] = lower;
                }
            }
        }

        public void ItemsMoveDown()
        {
            SelectedIndexCollection indices = SelectedIndices;
            // The selection is walked from the bottom. A row moves down only if the row below is
            // unselected and it is not already the last row.
            for (int i = indices.Count - 1; i >= 0; i--)
            {
                int index = indices[i];
                if ((index < (Items.Count - 1)) && !indices.Contains(index + 1))
                {
                    ListViewItem upper = (ListViewItem)Items[index];
                    ListViewItem lower = (ListViewItem)Items[index + 1];
                    Items[index] = new ListViewItem();
                    Items[index + 1] = upper;
                    Items[index] = lower;
                }
            }
        }

        /// <summary>
        /// Returns the first selected item, or null when nothing is selected.
        /// </summary>
        public ListViewItem ItemSelected
        {
            get
            {
                ListViewItem item = null;
                SelectedListViewItemCollection selItems = SelectedItems;
                if (selItems.Count > 0)
                {
                    item = (ListViewItem)selItems[0];
                }
                return item;
            }
        }
        #region item change events

        public enum ItemChange
        {
            Added,
            Deleted,
            Changed
        }

        /// <summary>
        /// Carries the kind of change and the item it applies to.
        /// </summary>
        public class ItemChangedArgs
        {
            private ListViewItem m_item;
            private ListView.ItemChange m_change;


            public ListView.ItemChange Change
            {
                get { return m_change; }
                set { m_change = value; }
            }
            public ListViewItem Item
            {
                get { return m_item; }
                set { m_item = value; }
            }
            public ItemChangedArgs(ListView.ItemChange change, ListViewItem item)
            {
                this.m_change = change;
                this.m_item = item;
            }
        }

        #endregion

        /// <summary>
        /// Before each paint, every embedded control is moved onto the bounds of its sub-item. This
        /// happens only in Details view, where sub-items are laid out as columns.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_PAINT:
                    if (this.View == View.Details)
                    {
                        foreach (KeyValuePair<Control, ListViewItem.ListViewSubItem> pair in m_embeddedControls)
                        {
                            Rectangle rect = pair.Value.Bounds;
                            pair.Key.Bounds = rect;
                        }
                    }
                    break;
            }
            base.WndProc(ref m);
        }

        private delegate void ItemChangedDelegate(Object sender);

    }
}
