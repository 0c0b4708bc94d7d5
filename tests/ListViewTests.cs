/*
 * Tests the custom ListView in details view: controls embedded in cells, proportional column
 * auto-resize, clipboard copy and paste, the select-all and delete keys, and moving selected rows
 * as a block. Each test builds a list with NewList and puts it on a visible form with Show, so
 * that handles and layout exist. It then drives the list with Press or direct property changes and
 * checks rows and selection through Texts. The assembly attribute keeps the tests from running in
 * parallel, since they share the clipboard and the message loop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using ListView = CustomComponents.ListView;
using ListViewItem = CustomComponents.ListViewItem;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ListViewTests
    {
        /// <summary>
        /// A list that takes keys as its window hands them on, with their modifiers.
        /// </summary>
        private class KeyedListView : ListView
        {
            /// <summary>
            /// Builds a message whose parameter holds only the key-code part of keys, with the
            /// modifiers masked off. The full keys, modifiers included, go to ProcessCmdKey, so
            /// shortcuts such as Control+C reach the list's command-key handling without a
            /// keyboard.
            /// </summary>
            public void Press(Keys keys)
            {
                Message msg = Message.Create(IntPtr.Zero, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero);
                ProcessCmdKey(ref msg, keys);
            }
        }

        /// <summary>
        /// Three columns of 100, 100 and 200 pixels in a list 405 wide. Each row's text is its
        /// first cell and that text plus "2" its second, so "a" gives cells "a" and "a2"; the third
        /// column stays empty.
        /// </summary>
        private static KeyedListView NewList(params string[] rows)
        {
            KeyedListView list = new KeyedListView();
            list.View = View.Details;
            list.Bounds = new Rectangle(0, 0, 405, 200);
            list.Columns.Add("one", 100);
            list.Columns.Add("two", 100);
            list.Columns.Add("three", 200);
            foreach (string row in rows)
            {
                list.Items.Add(row).SubItems.Add(row + "2");
            }
            return list;
        }

        /// <summary>
        /// Cell bounds and client width are read only after the form is shown and its pending
        /// messages have run.
        /// </summary>
        private static KeyedListView Show(Form form, KeyedListView list)
        {
            form.ClientSize = new Size(500, 300);
            form.Controls.Add(list);
            form.Show();
            Application.DoEvents();
            return list;
        }

        /// <summary>
        /// Joins the row texts in order and marks each selected row with a star, so rows a, b, c
        /// with only b selected give "ab*c".
        /// </summary>
        private static string Texts(ListView list)
        {
            string texts = "";
            for (int i = 0; i < list.Items.Count; i++)
            {
                texts += list.Items[i].Text + (list.Items[i].Selected ? "*" : "");
            }
            return texts;
        }

        [Fact]
        public void EmbeddedControlLiesOnItsCellUntilItsRowGoes()
        {
            using (Form form = new Form())
            {
                KeyedListView list = NewList("a");
                ListViewItem item = new ListViewItem("b");
                TextBox box = new TextBox();
                ListViewItem.ListViewSubItem cell = new ListViewItem.ListViewSubItem(item, "cell", box);
                item.SubItems.Add(cell);
                list.Items.Add(item);
                // The box joins the list's controls as soon as its row is added, before the list
                // is shown.
                Assert.True(list.Controls.Contains(box));

                Show(form, list);
                // The second cell starts after the first column's 100 pixels, and the box takes
                // the cell's place and width.
                Assert.Equal(100, cell.Bounds.X);
                Assert.Equal(cell.Bounds.Location, box.Location);
                Assert.Equal(cell.Bounds.Width, box.Width);

                list.Items.Remove(item);
                Assert.False(list.Controls.Contains(box));
                Assert.Equal(1, list.Items.Count);

                list.Items.Add(item);
                list.Items.Clear();
                Assert.False(list.Controls.Contains(box));
                Assert.Equal(0, list.Items.Count);
            }
        }

        /// <summary>
        /// After the list widens, the column widths fill the client width minus one, less up to
        /// three pixels. Setting column 0 to 200 shares what is left between the other two by their
        /// earlier ratio, each truncated. For example, a rest of 300 with earlier widths 100 and
        /// 200 gives 100 and 200.
        /// </summary>
        [Fact]
        public void AutoResizeSharesTheRestOfTheWidthInProportion()
        {
            using (Form form = new Form())
            {
                ListView list = Show(form, NewList());
                list.ColumnsAutoResize = true;
                list.Width += 100;
                int sum = list.Columns[0].Width + list.Columns[1].Width + list.Columns[2].Width;
                Assert.InRange(sum, list.ClientSize.Width - 4, list.ClientSize.Width - 1);

                // Read before column 0 changes, so the expected shares use the old ratio.
                float one = list.Columns[1].Width;
                float two = list.Columns[2].Width;
                list.Columns[0].Width = 200;

                int rest = list.ClientSize.Width - 1 - 200;
                Assert.Equal(200, list.Columns[0].Width);
                Assert.Equal((int)(rest * (one / (one + two))), list.Columns[1].Width);
                Assert.Equal((int)(rest * (two / (one + two))), list.Columns[2].Width);

                list.Width -= 100;
                sum = list.Columns[0].Width + list.Columns[1].Width + list.Columns[2].Width;
                Assert.InRange(sum, list.ClientSize.Width - 4, list.ClientSize.Width - 1);
            }
        }

        [Fact]
        public void CopyAndPasteGoThroughTheClipboardOnlyWhenAllowed()
        {
            using (Form form = new Form())
            {
                KeyedListView list = Show(form, NewList("a", "b", "c"));
                list.Items[0].Selected = true;
                list.Items[2].Selected = true;

                // Without AllowCopyPaste, both shortcuts leave the clipboard's "z" and the three
                // rows as they were.
                Clipboard.SetText("z");
                list.Press(Keys.Control | Keys.C);
                list.Press(Keys.Control | Keys.V);
                Assert.Equal("z", Clipboard.GetText());
                Assert.Equal(3, list.Items.Count);

                list.AllowCopyPaste = true;
                list.Press(Keys.Control | Keys.C);
                // Only selected rows are copied, with cells joined by tabs and rows by a newline.
                Assert.Equal("a\ta2\nc\tc2", Clipboard.GetText());

                Clipboard.SetText("p\tq\r\nr");
                list.Press(Keys.Control | Keys.V);
                // Paste splits on line breaks, "\r\n" included, and appends one row per line; the
                // old selection stays and the new rows p and r are unselected.
                Assert.Equal("a*bc*pr", Texts(list));
                Assert.Equal("q", list.Items[3].SubItems[1].Text);
                // A pasted line with no tab gives a row with only its text.
                Assert.Single(list.Items[4].SubItems);
            }
        }

        [Fact]
        public void SelectAllAndDeleteActOnTheRows()
        {
            using (Form form = new Form())
            {
                KeyedListView list = Show(form, NewList("a", "b"));
                ListViewItem item = new ListViewItem("c");
                TextBox box = new TextBox();
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, "cell", box));
                list.Items.Add(item);

                list.Press(Keys.Control | Keys.A);
                Assert.Equal("a*b*c*", Texts(list));

                // Delete typed in the embedded box edits the box, not the rows.
                box.Focus();
                // Delete is offered to the focused box first, and the rows stay as they were.
                Message msg = Message.Create(box.Handle, 0x100, (IntPtr)Keys.Delete, IntPtr.Zero);
                box.PreProcessMessage(ref msg);
                Assert.Equal("a*b*c*", Texts(list));
                list.Focus();

                // With b deselected, Delete removes a and c, and c's embedded box leaves the
                // list's controls with its row.
                list.Items[1].Selected = false;
                list.Press(Keys.Delete);
                Assert.Equal("b", Texts(list));
                Assert.False(list.Controls.Contains(box));
            }
        }

        [Fact]
        public void SelectedRowsMoveOnePlaceAsABlock()
        {
            using (Form form = new Form())
            {
                ListView list = Show(form, NewList("a", "b", "c", "d"));
                // ItemSelected is null with nothing selected, then gives the first selected row,
                // b.
                Assert.Null(list.ItemSelected);
                list.Items[1].Selected = true;
                list.Items[2].Selected = true;
                Assert.Equal("b", list.ItemSelected.Text);

                list.ItemsMoveUp();
                Assert.Equal("b*c*ad", Texts(list));
                // The block b, c is already at the top, so a second move up changes nothing; the
                // selection moves with the rows.
                list.ItemsMoveUp();
                Assert.Equal("b*c*ad", Texts(list));
                list.ItemsMoveDown();
                Assert.Equal("ab*c*d", Texts(list));
            }
        }
    }
}
