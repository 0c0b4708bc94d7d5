/*
 * Tests ShellTextBox against a loopback TCP connection. ShowBox gives the box one end as its
 * DataStream and returns the other end as a socket that the test reads or writes. Lines typed
 * after the "> " prompt are sent down the stream, with history, a protected prompt and HEX[[...]]
 * byte input. Received bytes show as text or as a hex dump, and closing the stream raises
 * OnDisconnected. WaitFor keeps the message loop running while the box catches up.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using CustomComponents;
using Xunit;

namespace Tests
{
    public class ShellTextBoxTests
    {
        /// <summary>
        /// A box that takes key messages one at a time, as its window hands them on.
        /// </summary>
        private class KeyedShellTextBox : ShellTextBox
        {
            /// <summary>
            /// Hands WndProc a key message and, when typed is given, a second message carrying the
            /// character, so both the key handling and the character handling run.
            /// </summary>
            public void Press(Keys key, char typed = '\0')
            {
                Message msg = Message.Create(Handle, 0x100, (IntPtr)key, IntPtr.Zero);
                WndProc(ref msg);
                if (typed != '\0')
                {
                    msg = Message.Create(Handle, 0x102, (IntPtr)typed, IntPtr.Zero);
                    WndProc(ref msg);
                }
            }

            public void Type(string text)
            {
                foreach (char c in text)
                {
                    // For letters, the upper-case character equals its Keys value.
                    Press((Keys)char.ToUpperInvariant(c), c);
                }
                // Enter with a carriage return submits the line.
                Press(Keys.Enter, '\r');
            }

            public string LastLine
            {
                get { return Lines[Lines.Length - 1]; }
            }
        }

        /// <summary>
        /// Shows a box whose DataStream is a connection on loopback; remote is the other end.
        /// </summary>
        private static KeyedShellTextBox ShowBox(Form form, out Socket remote)
        {
            // Port 0 lets the system pick a free port; the listener stops once its one connection
            // is accepted.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TcpClient client = new TcpClient();
            client.Connect((IPEndPoint)listener.LocalEndpoint);
            remote = listener.AcceptSocket();
            listener.Stop();

            KeyedShellTextBox box = new KeyedShellTextBox();
            box.Dock = DockStyle.Fill;
            box.DataStream = client.GetStream();
            form.Controls.Add(box);
            form.Show();
            Application.DoEvents();
            return box;
        }

        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Pumps messages for up to five seconds, and the final assert fails if the condition
            // never held.
            while (!condition() && watch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
            }
            Assert.True(condition());
        }

        private static string Read(Socket socket, int length)
        {
            byte[] bytes = new byte[length];
            int read = 0;
            socket.ReceiveTimeout = 5000;
            while (read < length)
            {
                // Receive may return fewer bytes than asked for, so the loop runs until length
                // bytes have come; a five-second silence throws.
                read += socket.Receive(bytes, read, length - read, SocketFlags.None);
            }
            return Encoding.ASCII.GetString(bytes);
        }

        [Fact]
        public void CommandsAfterThePromptReachTheStream()
        {
            Socket remote;
            using (Form form = new Form())
            using (KeyedShellTextBox box = ShowBox(form, out remote))
            using (remote)
            {
                box.Type("echo hi");
                box.Type("HEX[[0x01 0x0A]]");
                box.Type("HEX[[zz]]");
                box.Type("ls");
                box.Type("clear");
                // The 22 bytes are "echo hi\r\n", the two HEX bytes without a line end, "ls\r\n"
                // and "clear\r\n"; HEX[[zz]] sends nothing.
                Assert.Equal("echo hi\r\n\x01\x0Als\r\nclear\r\n", Read(remote, 22));
                Assert.Equal("> \r\n> ", box.Text);

                // Backspace cannot erase the prompt.
                box.Press(Keys.Back, '\b');
                Assert.Equal("> \r\n> ", box.Text);

                // Up steps back through the sent lines from the newest, and Down steps forward
                // again.
                box.Press(Keys.Up);
                Assert.Equal("> clear", box.LastLine);
                box.Press(Keys.Up);
                Assert.Equal("> ls", box.LastLine);
                box.Press(Keys.Down);
                Assert.Equal("> clear", box.LastLine);

                // Home puts the caret just after the prompt, and Left cannot move it into the
                // prompt.
                box.Press(Keys.Home);
                Assert.Equal(box.Text.Length - "clear".Length, box.SelectionStart);
                box.Press(Keys.Left);
                Assert.Equal(box.Text.Length - "clear".Length, box.SelectionStart);
                box.DataStream.Close();
            }
        }

        [Fact]
        public void ReceivedBytesShowAsTextOrHexUntilTheStreamCloses()
        {
            Socket remote;
            using (Form form = new Form())
            using (KeyedShellTextBox box = ShowBox(form, out remote))
            using (remote)
            {
                bool disconnected = false;
                box.OnDisconnected += delegate { disconnected = true; };
                box.ReceiveStart();

                remote.Send(Encoding.ASCII.GetBytes("hi"));
                WaitFor(() => box.Text.EndsWith("> hi"));

                box.ShowHex = true;
                remote.Send(new byte[] { 0x41, 0x0A });
                // In hex view, the two bytes are padded with 14 blanks of three characters each to
                // fill a row of 16. The row then shows the printable form, with 0A as a dot, and a
                // new prompt follows.
                WaitFor(() => box.Text.Contains("41 0A " + new string(' ', 14 * 3) + " | A.\r\n> "));

                box.DataStream.Close();
                // Closing the stream raises OnDisconnected.
                WaitFor(() => disconnected);
            }
        }
    }
}
