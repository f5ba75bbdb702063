/*
 * Builds a dotted-quad entry field from a read-only TextBox that hosts seven borderless child
 * boxes: four three-character octet boxes at even indices, with fixed "." separators between them.
 * Keyboard handlers on the octet boxes move focus between octets on arrows, a dot, backspace at
 * the start or a third digit, and block every character except digits and backspace. Leaving an
 * octet clamps it to 0-255, or to 1-223 for the first octet when IsIPAddressMode is set. Callers
 * set IPAddress and call UpdateData(true) to show it, and call UpdateData(false) to read it back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace netset
{
    public class IPTextBox : System.Windows.Forms.TextBox
    {
        /// <summary>
        /// Even indices 0, 2, 4 and 6 are the octet boxes and odd indices 1, 3 and 5 are the dot
        /// separators; the loops below test i % 2 to tell them apart.
        /// </summary>
        private const int ChildBoxNum = 7;

        private TextBox[] ChildBox = new TextBox[ChildBoxNum];

        public string IPAddress;
        /// <summary>
        /// Sized like ChildBox, but UpdateData fills only indices 0-3, one entry per octet.
        /// </summary>
        public string[] IPPart = new string[ChildBoxNum];
        /// <summary>
        /// When true, LostFocus limits the first octet to 1-223 instead of 0-255.
        /// </summary>
        public bool IsIPAddressMode;

        public IPTextBox()
        {
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            // Scale factors relative to 96 DPI; at 144 DPI both are 1.5, so a 30-pixel octet box
            // becomes 45 pixels wide.
            float dpi_width = g.DpiX / 96.0f;
            float dpi_height = g.DpiY / 96.0f;
            g.Dispose();

            int pSmallWidth
              , pSmallTop
              , pSmallLeft
              ;

            int pBigWidth  = Convert.ToInt32(30.0f * dpi_width)
              , pBigHeight = Convert.ToInt32(21.0f * dpi_height);

            pSmallWidth = Convert.ToInt32(2.0f * dpi_width);
            pSmallTop = Convert.ToInt32(3.0f * dpi_height);
            pSmallLeft = Convert.ToInt32(3.0f * dpi_width);

            this.Width = Convert.ToInt32(151f * dpi_width);
            this.Height = Convert.ToInt32(23f * dpi_height);

            // The outer box only draws the white frame: it is read-only and skipped by Tab, and
            // its GotFocus handler below passes focus to the first octet.
            this.TabStop = false;
            this.ReadOnly = true;
            this.BackColor = Color.White;

            for (int i = 0; i < ChildBoxNum; i++)
            {
                if (i % 2 == 0)
                {
                    ChildBox[i] = new TextBox();
                    ChildBox[i].MaxLength = 3;
                    ChildBox[i].Width = pBigWidth;
                    ChildBox[i].Height = pBigHeight;
                    ChildBox[i].Top = pSmallTop;
                    if (i > 0)
                    {
                        // Each child starts a gap after the previous child's right edge; at 96 DPI
                        // the octets span 3-33, 41-71, 79-109 and 117-147, with dots at 36, 74 and
                        // 112, inside the 151-pixel width.
                        ChildBox[i].Left = ChildBox[i - 1].Right + pSmallLeft;
                    }
                    else {// i==0
                        ChildBox[i].Left = pSmallLeft;
                    }
                    // Font and colours are copied once from the outer box, so each child holds its
                    // own explicit values.
                    ChildBox[i].Font = this.Font;
                    ChildBox[i].BackColor = this.BackColor;
                    ChildBox[i].ForeColor = this.ForeColor;
                    ChildBox[i].BorderStyle = BorderStyle.None;
                    ChildBox[i].TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                    this.Controls.Add(ChildBox[i]);
                }
                else
                {
                    ChildBox[i] = new TextBox();
                    // Separators hold a fixed dot and are made read-only and removed from the tab
                    // order after the loop.
                    ChildBox[i].Text = ".";
                    ChildBox[i].MaxLength = 1;
                    ChildBox[i].Width = pSmallWidth;
                    ChildBox[i].Height = pBigHeight;
                    ChildBox[i].Top = pSmallTop;
                    ChildBox[i].Left = ChildBox[i-1].Right + pSmallLeft;
                    ChildBox[i].Font = this.Font;
                    ChildBox[i].BackColor = this.BackColor;
                    ChildBox[i].ForeColor = this.ForeColor;
                    ChildBox[i].BorderStyle = BorderStyle.None;
                    ChildBox[i].TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                    this.Controls.Add(ChildBox[i]);
                }
            }
            // The octet boxes get consecutive tab indices starting one above the outer box's, so
            // Tab walks boxes 0, 2, 4 and 6.
            ChildBox[0].TabIndex = this.TabIndex + 1;
            ChildBox[1].TabStop = false;
            ChildBox[1].ReadOnly = true;
            ChildBox[2].TabIndex = ChildBox[0].TabIndex + 1;
            ChildBox[3].TabStop = false;
            ChildBox[3].ReadOnly = true;
            ChildBox[4].TabIndex = ChildBox[2].TabIndex + 1;
            ChildBox[5].TabStop = false;
            ChildBox[5].ReadOnly = true;
            ChildBox[6].TabIndex = ChildBox[4].TabIndex + 1;
            this.GotFocus += new EventHandler(SetFocusParentTextBoxEventHandler);

            // Only the octet boxes get handlers; the separators take no input.
            for (int i = 0; i < ChildBoxNum; i++)
            {
                if (i % 2 == 0)
                {
                    ChildBox[i].GotFocus += new EventHandler(SetFocusChildTextBoxHandler);
                    ChildBox[i].LostFocus += new EventHandler(LostFocusChildTextBoxHandler);
                    ChildBox[i].KeyDown += new KeyEventHandler(KeyDownChildTextBoxHandler);
                    ChildBox[i].KeyPress += new KeyPressEventHandler(KeyPressChildTextBoxHandler);
                }
            }
        }

        /// <summary>
        /// bData2UI true writes IPAddress into the octet boxes and false rebuilds IPAddress from
        /// them; the method returns false if anything throws, such as a null IPAddress, which
        /// passes the empty check and throws at Split.
        /// </summary>
        public bool UpdateData(bool bData2UI)
        {
            int i, j;
            try
            {
                // j counts octets 0-3 while i walks all seven children.
                j = 0;
                if (bData2UI == true) // DATA=>Control Value
                {
                    // An empty address clears all four octet boxes and their IPPart entries.
                    if (IPAddress == String.Empty)
                    {
                        for (i = 0; i < ChildBoxNum; i++)
                        {
                            if (i % 2 == 0)
                            {
                                IPPart[j] = "";
                                ChildBox[i].Text = IPPart[j];
                                j++;
                            }
                        }
                    }
                    else
                    {
                        // The parts are copied into IPPart, which keeps its size; fewer than
                        // four parts throws when indexing and returns false, and extra parts are
                        // ignored.
                        string[] parts = IPAddress.Split('.');
                        for (i = 0; i < ChildBoxNum; i++)
                        {
                            if (i % 2 == 0)
                            {
                                IPPart[j] = parts[j];
                                ChildBox[i].Text = IPPart[j];
                                j++;
                            }
                        }
                    }
                }
                else     // Control Value => DATA
                {
                    IPAddress = "";
                    for (i = 0; i < ChildBoxNum; i++)
                    {
                        if (i % 2 == 0)
                        {
                            IPPart[j] = ChildBox[i].Text;
                            IPAddress += IPPart[j];
                            if (i != (ChildBoxNum - 1))
                            {
                                IPAddress += ".";
                            }
                            // Any empty octet turns the whole result into an empty string and
                            // stops the loop: boxes "10", "", "0", "1" give IPAddress "", and
                            // IPPart entries after the empty one keep their earlier values.
                            if (IPPart[j] == "")
                            {
                                IPAddress = "";
                                break;
                            }
                            j++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private void SetFocusParentTextBoxEventHandler(object sender, EventArgs e)
        {
            // Focus never stays on the outer box; it goes straight to the first octet.
            ChildBox[0].Focus();
        }

        private void SetFocusChildTextBoxHandler(object sender, EventArgs e)
        {
            // Selecting the whole octet on entry lets the next digit replace it; this also runs
            // when the key handlers move focus here with Focus().
            if (((TextBox)sender).Text.Length > 0)
            {
                ((TextBox)sender).SelectAll();
            }
        }

        private void LostFocusChildTextBoxHandler(object sender, EventArgs e)
        {
            // Empty boxes are left empty, which is what lets UpdateData(false) detect an unfilled
            // octet.
            if (((TextBox)sender).Text.Length > 0)
            {
                // The value is parsed, clamped and written back as text, which also drops leading
                // zeros: "007" becomes "7".
                int intInputValue;
                try
                {
                    // Text that is not a number, or is outside the short range, falls back to 0
                    // through the catch.
                    intInputValue = short.Parse(((TextBox)sender).Text);
                }
                catch (Exception)
                {
                    intInputValue = 0;
                }
                // Only the first octet in IP-address mode uses 1-223, and every other box is
                // clamped to 0-255: "300" becomes "255", while in IP mode a first octet of "0"
                // becomes "1" and "250" becomes "223".
                if (IsIPAddressMode == true && (TextBox)sender == ChildBox[0])
                {
                    if (intInputValue < 1)
                    {
                        intInputValue = 1;
                    }
                    else if (intInputValue > 223)
                    {
                        intInputValue = 223;
                    }
                }
                else if (intInputValue < 0)
                {
                    intInputValue = 0;
                }
                else if (intInputValue > 255)
                {
                    intInputValue = 255;
                }

                ((TextBox)sender).Text = intInputValue.ToString();
            }
        }

        private void KeyDownChildTextBoxHandler(object sender, KeyEventArgs e)
        {
            TextBox mytextbox = null;

            // Right or Down with the caret at the end of an octet moves to the next octet, and
            // Left or Up at position 0 moves to the previous one; box 6 has no next and box 0 no
            // previous, so those keys act normally there.
            switch (e.KeyCode)
            {
                case Keys.Right:
                case Keys.Down:
                    // The sender matches at most one of these three tests, so mytextbox is set at
                    // most once.
                    if ((((TextBox)sender).SelectionStart == ((TextBox)sender).Text.Length) && ((TextBox)sender) == ChildBox[0])
                    {
                        mytextbox = ChildBox[2];
                    }
                    if ((((TextBox)sender).SelectionStart == ((TextBox)sender).Text.Length) && ((TextBox)sender) == ChildBox[2])
                    {
                        mytextbox = ChildBox[4];
                    }
                    if ((((TextBox)sender).SelectionStart == ((TextBox)sender).Text.Length) && ((TextBox)sender) == ChildBox[4])
                    {
                        mytextbox = ChildBox[6];
                    }
                    if (mytextbox != null)
                    {
                        mytextbox.Focus();
                        return;
                    }
                    break;
                case Keys.Left:
                case Keys.Up:
                    if ((((TextBox)sender).SelectionStart == 0) && ((TextBox)sender) == ChildBox[6])
                    {
                        mytextbox = ChildBox[4];
                    }
                    if ((((TextBox)sender).SelectionStart == 0) && ((TextBox)sender) == ChildBox[4])
                    {
                        mytextbox = ChildBox[2];
                    }
                    if ((((TextBox)sender).SelectionStart == 0) && ((TextBox)sender) == ChildBox[2])
                    {
                        mytextbox = ChildBox[0];
                    }
                    if (mytextbox != null)
                    {
                        mytextbox.Focus();
                        return;
                    }
                    break;
                
                case Keys.Back:
                    // Backspace at the very start with nothing selected moves to the previous
                    // octet and deletes its last character: with box 2 empty and box 0 holding
                    // "192", box 0 becomes "19" and gets focus.
                    if (((TextBox)sender).SelectionStart == 0 && ((TextBox)sender).SelectionLength == 0)
                    {
                        if (((TextBox)sender) == ChildBox[6])
                        {
                            mytextbox = ChildBox[4];
                        }
                        if (((TextBox)sender) == ChildBox[4])
                        {
                            mytextbox = ChildBox[2];
                        }
                        if (((TextBox)sender) == ChildBox[2])
                        {
                            mytextbox = ChildBox[0];
                        }
                        if (mytextbox != null)
                        {
                            if (mytextbox.Text.Length > 0)
                            {
                                mytextbox.Text = mytextbox.Text.Remove(mytextbox.Text.Length - 1, 1);
                            }
                            mytextbox.Focus();
                        }
                    }
                    break;
            }
        }

        private void KeyPressChildTextBoxHandler(object sender, KeyPressEventArgs e)
        {
            TextBox mytextbox = null;

            switch (e.KeyChar)
            {
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                        // A digit typed at the end of an octet that already holds two characters
                        // completes it: "19" plus '2' is appended by hand to give "192", then
                        // focus moves on, and Handled stops the box from inserting the digit
                        // again.
                        if ((((TextBox)sender).SelectionStart == ((TextBox)sender).Text.Length) &&
                     (((TextBox)sender).Text.Length >= 2) && (((TextBox)sender) == ChildBox[0]))
                    {
                        // With three characters already present the digit is dropped, though focus
                        // still advances; box 6 is not tested here, so its MaxLength of 3 alone
                        // limits it.
                        if (((TextBox)sender).Text.Length < 3)
                        {
                            ChildBox[0].Text += e.KeyChar;
                        }
                        mytextbox = ChildBox[2];
                        e.Handled = true;
                    }
                    if ((((TextBox)sender).SelectionStart == ((TextBox)sender).Text.Length) &&
                        (((TextBox)sender).Text.Length >= 2) && (((TextBox)sender) == ChildBox[2]))
                    {
                        if (((TextBox)sender).Text.Length < 3)
                        {
                            ChildBox[2].Text += e.KeyChar;
                        }
                        mytextbox = ChildBox[4];
                        e.Handled = true;
                    }
                    if ((((TextBox)sender).SelectionStart == ((TextBox)sender).Text.Length) &&
                         (((TextBox)sender).Text.Length >= 2) && (((TextBox)sender) == ChildBox[4]))
                    {
                        if (((TextBox)sender).Text.Length < 3)
                        {
                            ChildBox[4].Text += e.KeyChar;
                        }
                        mytextbox = ChildBox[6];
                        e.Handled = true;
                    }
                    if (mytextbox != null)
                    {
                        mytextbox.Focus();
                        return;
                    }
                    break;
                case '.':
                    // A dot advances focus only from a non-empty octet with the caret at the end,
                    // and it is swallowed in every case, so no octet ever holds a dot.
                    if ((((TextBox)sender).SelectionStart == ((TextBox)sender).Text.Length) &&
                     (((TextBox)sender).Text.Length > 0))
                    {
                        if (((TextBox)sender) == ChildBox[0])
                        {
                            mytextbox = ChildBox[2];
                        }
                        if (((TextBox)sender) == ChildBox[2])
                        {
                            mytextbox = ChildBox[4];
                        }
                        if (((TextBox)sender) == ChildBox[4])
                        {
                            mytextbox = ChildBox[6];
                        }
                        if (mytextbox != null)
                        {
                            mytextbox.Focus();
                        }
                    }
                    e.Handled = true;
                    break;
                case '/':
                    e.Handled = true;
                    break;
                default:
                    // Backspace is the only other character let through, so besides digits no
                    // typed character reaches an octet box.
                    if (e.KeyChar != '\b')
                    {
                        e.Handled = true;
                    }
                    break;
            }
        }
        
    }
}
