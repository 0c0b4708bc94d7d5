/*
 * A multiline TextBox that works as a terminal for a Stream: text typed after the prompt is sent
 * to the stream when Enter is pressed, and bytes read from the stream are appended as text or as a
 * hex dump. Reading is a chain of BeginRead calls; each completion hands a copy of the bytes to
 * the UI thread through Invoke and starts the next read, until ReceiveStop or a failure ends the
 * chain. The key handlers keep the caret out of the prompt and walk the command history, while
 * CheckPrompt and UpdateLastLine keep the last line starting with the prompt. DataStream must be
 * set before ReceiveStart is called or a command is sent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.IO;

#region ShellTextBox Class

// The ShellTextBox class can be used to communicate with a remote process via a standard stream (NetworkStream, SerialPort.BaseStream, etc..)
// After a Shell Connection has been established the user can type into the textbox as if it were the remotes console.

// (Please Note: This class has not been tested extensively. Make sure the stream you use is thread safe before use)


namespace CustomComponents
{
    public class ShellTextBox : System.Windows.Forms.TextBox
    {
        /// <summary>
        /// Text that marks the editable part of the last line; commands are only recognised on a
        /// last line that starts with it.
        /// </summary>
        protected string m_prompt = "> ";
        /// <summary>
        /// When true, every non-hex command is followed by CR LF on the stream.
        /// </summary>
        protected bool m_autoNewLine = true;

        /// <summary>
        /// Set by ReceiveStop; ReceiveCallback checks it before handling data or starting another
        /// read.
        /// </summary>
        protected bool m_receiveStop;
        // The stream the currently connected device is on
        protected Stream m_dataStream;
        /// <summary>
        /// Shared by every pending BeginRead; ReceiveCallback copies out of it before the next read
        /// reuses it.
        /// </summary>
        protected byte[] m_readBuffer;
        protected List<string> m_shellCommandHistory;
        /// <summary>
        /// Position in CommandHistory used by Up and Down; after a command is sent it equals Count,
        /// so the first Up shows the newest entry.
        /// </summary>
        protected int m_shellCommandHistoryIndex;
        protected bool m_show_hex = false;

        /// <summary>
        /// Raised on the UI thread through Invoke, with BytesReceivedEventArgs holding the bytes
        /// just read.
        /// </summary>
        public event EventHandler OnDataReceived;
        /// <summary>
        /// Raised from inside ReceiveCallback with null event args, without being marshalled to the
        /// UI thread.
        /// </summary>
        public event EventHandler OnDisconnected;
      
        #region Public Members

        public ShellTextBox()
        {
            // Runs first so the designer container exists before the control is used.
            InitializeComponent();

            this.Multiline = true;           
            m_readBuffer = new byte[512];

            // The control subscribes to its own event, so received data is displayed before or
            // alongside any external subscribers.
            OnDataReceived += new EventHandler(ProcessOnDataReceived);
            this.KeyDown += new KeyEventHandler(ProcessKeyDown);
            this.KeyPress += new KeyPressEventHandler(ProcessKeyPress);

            // The history list is created empty by this getter here, so the index starts at 0.
            m_shellCommandHistoryIndex = CommandHistory.Count > 0 ? CommandHistory.Count - 1 : 0;

            CheckPrompt();
        }

        // The size of the buffer used in reads of the data stream
        [System.ComponentModel.Browsable(false)]
        public Int32 BufferLength
        {
            get
            {
                return m_readBuffer.Length;
            }
            set
            {
                // Contents are kept up to the shorter length: shrinking 512 to 256 keeps the first
                // 256 bytes, and growing pads with zeros.
                if (m_readBuffer.Length != value)
                {
                    byte[] newBuffer = new Byte[value];

                    System.Array.Copy(m_readBuffer, newBuffer, Math.Min(m_readBuffer.Length, newBuffer.Length));
                    m_readBuffer = newBuffer;
                }
            }
        }

        // The stream the currently connected device is on
        [System.ComponentModel.Browsable(false)]
        public System.IO.Stream DataStream
        {
            get
            {
                return m_dataStream;
            }
            set
            {
                m_dataStream = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public List<string> CommandHistory
        {
            get
            {
                if (m_shellCommandHistory == null)
                    m_shellCommandHistory = new List<String>();

                return m_shellCommandHistory;
            }
        }

        public bool AutoNewLine
        {
            get
            {
                return m_autoNewLine;
            }
            set
            {
                m_autoNewLine = value;
            }
        }

        public string Prompt
        {
            get
            {
                return m_prompt;
            }
            set
            {
                m_prompt = value;
            }
        }

        public bool ShowHex
        {
            get
            {
                return m_show_hex;
            }
            set
            {
                m_show_hex = value;
            }
        }

        // Starts the asynchronous monitoring of the data stream
        public virtual void ReceiveStart()
        {
            try
            {
                // Clears a stop left by an earlier ReceiveStop so the callback keeps reading.
                m_receiveStop = false;
                // Starts the read chain; ReceiveCallback issues each following read itself.
                DataStream.BeginRead(m_readBuffer, 0, m_readBuffer.Length, new AsyncCallback(ReceiveCallback), null);
            }
            catch(System.IO.IOException)
            {
                // no opertion, will result in reconnection attempt
            }
            catch (System.ObjectDisposedException)
            {
            }
        }

        public virtual void ReceiveStop()
        {
            // Only a flag: a read already pending still completes, but its data is dropped and no
            // further read is started.
            m_receiveStop = true;
        }

        // Used to force a clear operation on the text box
        public new void Clear()
        {
            base.Clear();
            // Puts a fresh prompt back into the emptied box.
            CheckPrompt();
        }

        #endregion

        #region Protected Members

        // Processes commands from the shell box.
        // We handle 'clear' ourselves otherwise we pass the command the stream
        protected virtual bool ProcessCommand(object sender, KeyPressEventArgs e)
        {
            bool processed = false;
            bool is_HEX = false;

            try
            {
                // Marks the Enter key as handled so the TextBox does not insert it.
                e.Handled = true;

                if (this.Lines.Length <= 0)
                {
                    AppendText(Prompt);
                }

                // Only the last line counts as the command, wherever the caret is.
                string command = this.Lines[this.Lines.Length - 1];

                if (command.StartsWith(Prompt))
                {
                    command = command.Remove(0, Prompt.Length);

                    if (command.Length > 0)
                    {
                        // Only a repeat of the newest entry is skipped, so "ls", "ls" stores one
                        // entry while "ls", "pwd", "ls" stores three.
                        if (CommandHistory.Count == 0 || !command.Equals(CommandHistory[m_shellCommandHistory.Count - 1]))
                            CommandHistory.Add(command);

                        if (command.Equals("clear"))
                        {
                            // The box is cleared locally, and the word is still sent to the stream
                            // below.
                            Clear();
                        }

                        byte[] bytesToSend = null;

                        // Test of Hex command
                        if (command.StartsWith("HEX[[") && command.EndsWith("]]"))
                        {
                            // Process HEX command
                            is_HEX = true;
                            // Yields null for malformed hex, in which case nothing is written.
                            bytesToSend = GetHexBytes(command);
                        }
                        else
                        {
                            // Got a normal command, Convert to bytes
                            bytesToSend = Encoding.Default.GetBytes(command);
                        }

                        // send command
                        if (bytesToSend != null)
                            DataStream.Write(bytesToSend, 0, bytesToSend.Length);

                        // Moves the history cursor past the newest entry.
                        m_shellCommandHistoryIndex = m_shellCommandHistory.Count;

                        // Hex commands send exactly the bytes given, without the line ending.
                        if (AutoNewLine && !is_HEX)
                            DataStream.Write(new byte[2] { (byte)'\r', (byte)'\n' }, 0, 2);

                        // True only when a non-empty command followed the prompt and every write
                        // succeeded.
                        processed = true;
                    }
                }
            }
            catch (Exception _ex)
            {
                // Any failure, such as an unset DataStream or a failed write, is shown in the box
                // followed by a new prompt.
                AppendText(string.Format("\r\n{0}", _ex.Message));
                AppendText(string.Format("\r\n{0}", Prompt));
            }

            return processed;
        }

        /// <summary>
        /// Example: "HEX[[0x0A 0xFF]]" becomes "0x0A 0xFF", then "0x0A0xFF" with spaces removed,
        /// then "0AFF", giving bytes 0x0A and 0xFF. With an odd digit count the last digit is
        /// ignored ("ABC" gives one byte, 0xAB), and a non-hex pair makes byte.Parse throw, so the
        /// result is null.
        /// </summary>
        private byte[] GetHexBytes(string value) 
        {
            byte[] response;

            try
            {
                value = value.Substring("HEX[[".Length);
                value = value.Substring(0, value.IndexOf("]]"));

                // remove all spaces
                while (value.IndexOf(' ') >= 0) 
                {
                    value = value.Remove(value.IndexOf(' '), 1);
                }
                // remove all "0x"
                while (value.IndexOf("0x") >= 0)
                {
                    value = value.Remove(value.IndexOf("0x"), 2);
                }
                // construct byte buffer;
                response = new byte[value.Length / 2];

                for (int i = 0; i < value.Length / 2; i++)
                {
                    response[i] = byte.Parse(value.Substring(i * 2, 2), NumberStyles.HexNumber);
                }
            } 
            catch (Exception)
            {
                response = null;
            }

            return response;
        }

        // Makes sure we always have a prompt present before text
        protected void CheckPrompt()
        {
            // An empty box just gets the prompt.
            if (this.Lines.Length <= 0)
            {
                AppendText(Prompt);
            }
            else
            {
                string lastLine = this.Lines[this.Lines.Length - 1];

                if (!lastLine.StartsWith(Prompt))
                {
                    // Text on the last line that lacks the prompt is rewritten with the prompt
                    // before it; an empty last line just gets the prompt appended.
                    if (lastLine.Length > 0)
                        UpdateLastLine(string.Format("{0}{1}", Prompt, lastLine));
                    else
                        AppendText(Prompt);
                }
            }
        }

        /// <summary>
        /// Replaces the last line with the given text and then runs CheckPrompt, which prefixes the
        /// prompt if it is missing. Example: Text "&gt; ls\r\n&gt; pw" with line "pwd" is cut to
        /// "&gt; ls\r\n", "pwd" is appended, and CheckPrompt turns it into "&gt; pwd".
        /// </summary>
        private void UpdateLastLine(string line)
        {
            string lastLine = this.Lines[this.Lines.Length - 1];
            // Index where the last line begins, found by subtracting its length from the whole
            // text.
            int start = Math.Max(this.Text.Length - lastLine.Length, 0);

            string newText = this.Text.Substring(0, start);

            this.Text = newText;
            this.AppendText(line);

            CheckPrompt();
        }

        #endregion

        #region Private Members

        // Processes key press events separately so we don't have
        // enter key beeps
        private void ProcessKeyPress(object sender, KeyPressEventArgs e)
        {
           switch (e.KeyChar)
           {
               case '\r':
                   {
                       // Sends the command; the newline and prompt below are added whether or not
                       // it was sent.
                       ProcessCommand(sender, e);
                       AppendText("\r\n");
                       CheckPrompt();
                       e.Handled = true;
                   }
                   break;
               case '\b':
                   {
                       string currentText = this.Lines[this.Lines.Length - 1];

                       // Backspace is blocked once the last line is no longer than the prompt, or
                       // the caret stands right after the prompt, so the prompt cannot be erased.
                       if (currentText.Length <= Prompt.Length
                           || (SelectionLength == 0 && SelectionStart <= Text.Length - currentText.Length + Prompt.Length))
                           e.Handled = true;
                   }
                    break;
           }
        }

        // Navigates command history or emliminates the possibility of moving into 
        // the prompt
        private void ProcessKeyDown(object sender, KeyEventArgs e)
        {
            // Guarantees the last line starts with the prompt before the caret limits below are
            // worked out.
            CheckPrompt(); // support the down key pressed first scenario

            string lastLine = this.Lines[this.Lines.Length - 1];
            // Index in Text where the last line, and so the prompt, begins.
            int promptPostion = Math.Max(this.Text.Length - lastLine.Length, 0);

            switch (e.KeyCode)
            {                 
                case Keys.Up:
                    {
                        if (m_shellCommandHistoryIndex > 0)
                        {
                            // Pre-decrement: from index Count it shows entry Count-1, and it stops
                            // at entry 0.
                            string command = CommandHistory[--m_shellCommandHistoryIndex];

                            UpdateLastLine(command);
                        }

                        SelectionStart = Text.Length;

                        e.Handled = true;
                    }
                    break;
                case Keys.Down:
                    {
                        // Stops at the newest entry; Down does not go past it back to an empty
                        // line.
                        if (m_shellCommandHistoryIndex < CommandHistory.Count - 1)
                        {
                            string command = CommandHistory[++m_shellCommandHistoryIndex];

                            UpdateLastLine(command);
                        }

                        // Puts the caret at the end of the recalled command.
                        SelectionStart = Text.Length;

                        e.Handled = true;
                    }
                    break;
                case Keys.Left:
                    {
                        // Swallows Left when the caret is at or before the end of the prompt, and
                        // moves it to just after the prompt.
                        if (SelectionStart - promptPostion <= Prompt.Length)
                        {
                            SelectionStart = promptPostion + Prompt.Length;
                            e.Handled = true;
                        }
                    }
                    break;
                case Keys.Home:
                    {
                        // Home goes to the first character after the prompt, not to the start of
                        // the line.
                        SelectionStart = promptPostion + Prompt.Length;
                        e.Handled = true;
                    }
                    break;
                // Ctrl on its own is left alone so the caret is not moved before a Ctrl shortcut.
                case Keys.ControlKey:
                    {
                    }
                    break;

                case Keys.Right:
                default:
                    {
                        // any other key is pressed - move the cursor to the first position after prompt
                        if (!e.Control && SelectionStart - promptPostion <= Prompt.Length)
                            SelectionStart = promptPostion + Prompt.Length;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs when a read completes. It copies the bytes, passes them to the UI thread with
        /// Invoke, then starts the next read, so only one read is pending at a time. A zero-byte
        /// read or a stop request ends the chain without raising OnDisconnected.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            // prevent access to member variables during this callback
            lock (m_dataStream)
            {
                try
                {
                    // Reports how many bytes of m_readBuffer the completed read filled.
                    int bytesRead = m_dataStream.EndRead(ar);

                    if (bytesRead > 0 && !m_receiveStop)
                    {
                        // A separate copy, so the next read into m_readBuffer cannot change bytes
                        // still being handled.
                        byte[] inData = new byte[bytesRead];

                        Buffer.BlockCopy(m_readBuffer, 0, inData, 0, bytesRead);

                        // Invoke blocks until the UI thread has run the handlers, since the
                        // control may only be touched on that thread.
                        this.Invoke(new EventHandler(OnDataReceived), new object[] { this, new BytesReceivedEventArgs(inData) });

                        // read data asynchronously
                        m_dataStream.BeginRead(m_readBuffer, 0, m_readBuffer.Length, new AsyncCallback(ReceiveCallback), null);
                    }
                }
                catch (System.IO.IOException)
                {
                    try
                    {
                        // After an IOException the read is tried again unless a stop was
                        // requested; only a disposed stream ends in OnDisconnected here.
                        if (!m_receiveStop)
                        {
                            // try reading again
                            m_dataStream.BeginRead(m_readBuffer, 0, m_readBuffer.Length, new AsyncCallback(ReceiveCallback), null);
                        }
                    }
                    catch (System.ObjectDisposedException)
                    {
                        if (OnDisconnected != null)
                            OnDisconnected(this, null);
                    }
                }
                catch (System.ObjectDisposedException)
                {
                    if (OnDisconnected != null)
                        OnDisconnected(this, null);
                }
                catch (Exception)
                {
                    // Any other failure is also reported as a disconnect, and the read chain
                    // stops.
                    if (OnDisconnected != null)
                        OnDisconnected(this, null);
                }
            }
        }

        private void ProcessOnDataReceived(object sender, EventArgs e)
        {
            try 
            {
                BytesReceivedEventArgs args = (BytesReceivedEventArgs)e;
                // Only append char if hex show is desable
                string hexLine = " | ";
                string hexAsciiCode = "";

                // Hex mode prints rows of 16 bytes: "XX " per byte, then " | " and one character
                // per byte, with anything that is not a letter or digit shown as '.'. For example,
                // 0x41 prints "41 " and 'A', and 0x20 prints "20 " and '.'.
                if (m_show_hex)
                {
                    // Show hex byte
                    int count = 0;
                    foreach (byte by in args.BytesReceived)
                    {
                        if (Char.IsLetterOrDigit((char)by))
                        {
                            hexLine += ((char)by);
                        }
                        else
                        {
                            hexLine += ('.');
                        }

                        hexAsciiCode += by.ToString("X2") + " ";

                        if (++count >= 16)
                        {
                            AppendText(hexAsciiCode);
                            AppendText(hexLine);

                            AppendText("\r\n"); 

                            // After the row's line break the last line is empty, so this appends
                            // the prompt and the next row follows it.
                            CheckPrompt();

                            // reset
                            hexLine = " | ";
                            hexAsciiCode = "";
                            count = 0;
                        }
                    }

                    // manage last hexAscii line, unless the bytes ended on a full row
                    if (count > 0)
                    {
                        // Pads a short row with three spaces per missing byte so its " | " lines
                        // up; with 20 bytes the second row has 4 codes and 36 spaces of padding.
                        for (int i = count; i < 16; i++)
                        {
                            hexAsciiCode += "   ";
                        }
                        // Append last line
                        AppendText(hexAsciiCode);
                        AppendText(hexLine);

                        AppendText("\r\n");

                        CheckPrompt();
                    }
                } else 
                {
                    // Text mode decodes with the system default encoding and appends the text as
                    // is, without a prompt check.
                    hexLine = Encoding.Default.GetString(args.BytesReceived);
                    AppendText(hexLine);
                }
            }
            catch (Exception _ex)
            {
                // A failure while displaying is shown in the box rather than raised to the Invoke
                // caller.
                AppendText(_ex.Message);
            }
        }

        #endregion

        #region BytesReceivedEventArgs Class

        /// <summary>
        /// Carries the copied bytes of one completed read from ReceiveCallback to the
        /// OnDataReceived handlers.
        /// </summary>
        private class BytesReceivedEventArgs : EventArgs
        {
            private byte[] m_bytesReceived;

            public byte[] BytesReceived
            {
                get
                {
                    return m_bytesReceived;
                }
                set
                {
                    m_bytesReceived = value;
                }
            }

            public BytesReceivedEventArgs(byte[] data)
            {
                m_bytesReceived = data;
            }
        }

        #endregion

        #region Designer Defined Members

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Follows the designer pattern: managed components are released only on an explicit
            // Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}

#endregion
