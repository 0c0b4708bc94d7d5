using System;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;

namespace CustomComponents.Example
{
    /// <summary>
    /// One window with both controls: a list whose last row holds a TextBox in a cell, and a shell
    /// box talking to the process served at the host and port given on the command line.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example.exe HOST PORT");
                return 2;
            }
            TcpClient client = new TcpClient(args[0], int.Parse(args[1]));

            ListView list = new ListView();
            list.View = View.Details;
            list.FullRowSelect = true;
            list.Dock = DockStyle.Top;
            list.Height = 150;
            list.AllowCopyPaste = true;
            list.ColumnsAutoResize = true;
            list.Columns.Add("Name", 150);
            list.Columns.Add("Value", 150);
            list.Columns.Add("Note", 250);
            list.Items.Add("alpha").SubItems.Add("1");
            list.Items.Add("beta").SubItems.Add("2");
            ListViewItem row = new ListViewItem("gamma");
            row.SubItems.Add("3");
            row.SubItems.Add(new ListViewItem.ListViewSubItem(row, "", new TextBox()));
            list.Items.Add(row);

            ShellTextBox shell = new ShellTextBox();
            shell.Dock = DockStyle.Fill;
            shell.ScrollBars = ScrollBars.Vertical;
            shell.DataStream = client.GetStream();

            Form form = new Form();
            form.Text = "CustomComponents";
            form.ClientSize = new Size(600, 400);
            form.Controls.Add(shell);
            form.Controls.Add(list);
            // The receive loop hands data to the window, so it starts once the window is shown.
            form.Shown += delegate
            {
                shell.ReceiveStart();
                shell.Focus();
            };
            Application.Run(form);
            client.Close();
            return 0;
        }
    }
}
