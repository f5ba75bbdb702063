using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace netset
{
    /// <summary>
    /// The network setting frame: ListViewNet lists the adapters, and ButtonApply sets the address
    /// in TextBoxIPAddress and the mask in TextBoxSubnetMask on the selected one. The layout's
    /// nested elements reach the children by Name.
    /// </summary>
    public class NetSetCustom : UserControl
    {
        private NetworkSettingList _netSetList;

        private ListView ListViewNet;

        private IPTextBox TextBoxIPAddress;

        private IPTextBox TextBoxSubnetMask;

        public NetSetCustom(NetworkSettingList netSetList)
        {
            this._netSetList = netSetList;

            this.ListViewNet = new ListView();
            this.ListViewNet.Name = "ListViewNet";
            this.ListViewNet.View = View.Details;
            this.ListViewNet.FullRowSelect = true;
            this.ListViewNet.MultiSelect = false;
            this.ListViewNet.HideSelection = false;
            this.Controls.Add(this.ListViewNet);

            Label labelIPAddress = new Label();
            labelIPAddress.Name = "LabelIPAddress";
            this.Controls.Add(labelIPAddress);

            Label labelSubnetMask = new Label();
            labelSubnetMask.Name = "LabelSubnetMask";
            this.Controls.Add(labelSubnetMask);

            this.TextBoxIPAddress = new IPTextBox();
            this.TextBoxIPAddress.Name = "TextBoxIPAddress";
            this.TextBoxIPAddress.IsIPAddressMode = true;
            this.TextBoxIPAddress.IPAddress = MainWindow.DefaultIPAddress;
            this.TextBoxIPAddress.UpdateData(true);
            this.Controls.Add(this.TextBoxIPAddress);

            this.TextBoxSubnetMask = new IPTextBox();
            this.TextBoxSubnetMask.Name = "TextBoxSubnetMask";
            this.TextBoxSubnetMask.IPAddress = "255.255.255.0";
            this.TextBoxSubnetMask.UpdateData(true);
            this.Controls.Add(this.TextBoxSubnetMask);

            Button buttonApply = new Button();
            buttonApply.Name = "ButtonApply";
            buttonApply.UseVisualStyleBackColor = true;
            buttonApply.Click += new EventHandler(this.ButtonApply_Click);
            this.Controls.Add(buttonApply);
        }

        public void SetControlText(string name, string text)
        {
            Control control = this.Controls[name];
            if (control != null)
            {
                control.Text = text;
            }
        }

        public void SetControlSize(string name, int x, int y, int width, int height)
        {
            Control control = this.Controls[name];
            if (control != null)
            {
                control.SetBounds(x, y, width, height);
            }
        }

        public void SetControlFont(string name, string family, float size)
        {
            Control control = this.Controls[name];
            if (control != null)
            {
                control.Font = new Font(family, size, FontStyle.Regular, GraphicsUnit.Point, 128);
            }
        }

        public void SetControlColor(string name, Color fore, Color back)
        {
            Control control = this.Controls[name];
            if (control != null)
            {
                control.ForeColor = fore;
                control.BackColor = back;
            }
        }

        /// <summary>
        /// Places the picture of this name, made on first use; the image file is shown when it
        /// exists.
        /// </summary>
        public void SetControlPicture(string name, int x, int y, int width, int height, string source)
        {
            PictureBox pictureBox = this.Controls[name] as PictureBox;
            if (pictureBox == null)
            {
                pictureBox = new PictureBox();
                pictureBox.Name = name;
                this.Controls.Add(pictureBox);
            }
            pictureBox.SetBounds(x, y, width, height);
            if (File.Exists(source))
            {
                pictureBox.Image = Image.FromFile(source);
            }
        }

        public void AddSelectAdapterListColumn(string name, string header, int width)
        {
            ((ListView)this.Controls[name]).Columns.Add(header, width);
        }

        /// <summary>
        /// Loads the adapters again and shows one row for each.
        /// </summary>
        public void UpdateStatusAdapterList()
        {
            this._netSetList.Load();
            this.ListViewNet.Items.Clear();
            foreach (string[] adapter in this._netSetList)
            {
                this.ListViewNet.Items.Add(new ListViewItem(adapter));
            }
        }

        /// <summary>
        /// Grows the client area so that its right and bottom edges reach the farthest child. It
        /// never shrinks the area.
        /// </summary>
        public void SetMaxClientSize()
        {
            int width = this.ClientSize.Width;
            int height = this.ClientSize.Height;
            foreach (Control control in this.Controls)
            {
                width = Math.Max(width, control.Bounds.Right);
                height = Math.Max(height, control.Bounds.Bottom);
            }
            this.ClientSize = new Size(width, height);
        }

        /// <summary>
        /// true makes sure that this program is allowed through the firewall; false removes the
        /// allowance when it is there.
        /// </summary>
        public void SetFirewall(bool allow)
        {
            FirewallSetting firewall = new FirewallSetting();
            string program = "\"" + Application.ExecutablePath + "\"";
            bool isSet = firewall.IsFirewallAllowedProgramSet(program);
            if (allow && !isSet)
            {
                firewall.SetFirewallAllowedProgram(program);
            }
            else if (!allow && isSet)
            {
                firewall.DeleteFirewallAllowedProgram(program);
            }
        }

        /// <summary>
        /// Sets the address and mask on the selected adapter through ipset.bat. Nothing runs when
        /// no adapter is selected or an octet is empty.
        /// </summary>
        private void ButtonApply_Click(object sender, EventArgs e)
        {
            if (this.ListViewNet.SelectedItems.Count == 0)
            {
                return;
            }
            this.TextBoxIPAddress.UpdateData(false);
            this.TextBoxSubnetMask.UpdateData(false);
            if (this.TextBoxIPAddress.IPAddress == "" || this.TextBoxSubnetMask.IPAddress == "")
            {
                return;
            }
            string adapter = this.ListViewNet.SelectedItems[0].Text;
            AppExec exec = new AppExec();
            exec.CallBatch("../batch/ipset.bat", string.Format("\"{0}\" {1} {2}", adapter, this.TextBoxIPAddress.IPAddress, this.TextBoxSubnetMask.IPAddress));
            this.UpdateStatusAdapterList();
        }
    }
}
