/*
 * Builds Windows Forms windows from an XML layout file and moves the user through them by button
 * clicks, while itself serving as a hidden debug window that logs to a list box and mirrors the
 * layout in a tree view. The constructor settles the layout path, region key and default address.
 * On Load, XmlConfigRead streams the file node by node: AttributeParser collects each node's
 * attributes into att, and ElementParser turns them into controls on the last region of the last
 * PfvForm in _forms, after which the first window's region is shown. Each click reaches
 * ButtonExec, which reads the button's Next, Command and Fail, lets checked boxes redirect Next,
 * runs a batch command and shows the target window, opening end and cancel windows modally.
 * Parsing depends on the mode flags and on att carrying values from node to node, and navigation
 * depends on _currForm, dialog and _appSelectList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.Xml;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.IO;

namespace netset
{
    /// <summary>
    /// Form that hosts the debug list and tree; the visible windows are PfvRegion forms created
    /// while parsing, whose button clicks, combo box changes and closing events are wired back to
    /// handlers here.
    /// </summary>
    public class MainWindow : Form
    {
        private IContainer components;

        private ListBox lbDebug;

        private TreeView tvDebug;

        /// <summary>
        /// Set from the current culture in XmlConfigRead: japan for Japanese, other for anything
        /// else.
        /// </summary>
        private string oslang = "japan";

        /// <summary>
        /// Region key passed to GetRegion for every window lookup; it comes from the second
        /// argument or, without one, from the culture's language. comboBox_SelectedIndexChanged
        /// does nothing while it is empty.
        /// </summary>
        private string _region = "";

        /// <summary>
        /// One entry per check box of the last window that had check boxes, rebuilt by
        /// AppSelectWindow; it stays set after leaving that window, so later clicks on windows
        /// without check boxes still pass through the redirect loop in ButtonExec.
        /// </summary>
        private List<AppSelect> _appSelectList;

        /// <summary>
        /// End or cancel region last opened with ShowDialog by ButtonExec; the next click sets its
        /// DialogResult, which ends that modal loop.
        /// </summary>
        private PfvRegion dialog;

        /// <summary>
        /// Window that was current before ButtonExec switched forms; restored once a modal end or
        /// cancel window has closed, so later clicks resolve against the window beneath it.
        /// </summary>
        private PfvForm prevForm;

        /// <summary>
        /// True while OpenErrorDialog has a dialog open; it makes ButtonExec treat a click as a
        /// dialog answer instead of navigation.
        /// </summary>
        private bool errDialogShow;

        /// <summary>
        /// Index in the dialog's Buttons list of the button last clicked while errDialogShow was
        /// set, or -1 when its name was not listed.
        /// </summary>
        private int errDialogResult;

        /// <summary>
        /// Region of the dialog OpenErrorDialog is showing at the moment.
        /// </summary>
        private PfvRegion modalDlg;

        /// <summary>
        /// Window names compared with the Window names and Next values in the layout. AppEnd and
        /// AppCancel windows open modally, and closing any of these four dialog windows leaves this
        /// form open.
        /// </summary>
        private const string AppEndWindowName = "AppEndWindow";

        private const string AppCancelWindowName = "AppCancelWindow";

        private const string ErrorDialogWindow = "ErrorDialogWindow";

        private const string InstCancelWindow = "InstCancelWindow";

        /// <summary>
        /// Clicks on this window handle the Next values NextClose, CancelClose and OpenDetail
        /// themselves before the common navigation runs.
        /// </summary>
        private const string NetworkSettingWindowName = "NetworkSettingWindow";

        /// <summary>
        /// One PfvForm per Window element, in file order; parsing adds to the last one, and index 0
        /// is the window shown first.
        /// </summary>
        private List<PfvForm> _forms;

        /// <summary>
        /// Form whose region ButtonExec and the combo handler treat as the one on screen.
        /// </summary>
        private PfvForm _currForm;

        /// <summary>
        /// Value or v attribute of the latest os element, stored on the PfvRegion created for it.
        /// </summary>
        private string _readoslang;

        /// <summary>
        /// Value or v attribute of the latest region element, stored on the PfvRegion created for
        /// it.
        /// </summary>
        private string _readregion;

        /// <summary>
        /// True between the start and end tags of a ListBoxItem; while set, buttons, images, check
        /// boxes, labels and text boxes go into the last list box instead of the region.
        /// </summary>
        private bool _listBoxItemMode;

        /// <summary>
        /// True between the start and end tags of NetSetCustom; while set, many elements are not
        /// added as controls but forwarded by name to the NetSetCustom called NetSetFrame. For
        /// buttons, check boxes, labels and text boxes, list-box item mode is checked first.
        /// </summary>
        private bool _netSetItemMode;

        /// <summary>
        /// Next tab order value; reset to 0 by SetRegion, so numbering restarts in each region, and
        /// taken in turn by buttons, check boxes, text boxes, combo boxes and list-box panels.
        /// </summary>
        private int _tabIndex;

        private bool UsePanel;

        /// <summary>
        /// Path of the XML layout read in MainWindow_Load.
        /// </summary>
        private string configFile;

        /// <summary>
        /// Loaded in the constructor and handed to each NetSetCustom the layout creates.
        /// </summary>
        private NetworkSettingList NetSetList;

        /// <summary>
        /// Set to 0 for NextClose and -1 for CancelClose; stays at the field default 0 if the form
        /// closes any other way.
        /// </summary>
        public int ExitCode;

        /// <summary>
        /// Static, so it holds the value set by the most recently constructed MainWindow: the third
        /// argument, else a fixed default.
        /// </summary>
        public static string DefaultIPAddress;

        /// <summary>
        /// Name of the node the reader stands on, set before both parsers run; an end tag has the
        /// same name as its start tag, and text or whitespace nodes have an empty name, which
        /// matches no case.
        /// </summary>
        public string Element
        {
            get;
            set;
        }

        /// <summary>
        /// Reader over the layout file, open during XmlConfigRead; ElementParser reads its NodeType
        /// to tell start tags from end tags.
        /// </summary>
        public XmlTextReader reader
        {
            get;
            set;
        }

        /// <summary>
        /// Attribute values of the current node. Only Content, Next, Command and Fail are cleared
        /// per node, so sizes, position, colors and font carry over to later nodes that do not set
        /// them.
        /// </summary>
        public NetSetAttribute att
        {
            get;
            set;
        }

        /// <summary>
        /// Copy of att taken at each Window start tag; SetRegion sizes, colors, names and titles
        /// each region of that window from it.
        /// </summary>
        public NetSetWindow win
        {
            get;
            set;
        }

        /// <summary>
        /// Arguments, each optional: layout path, region key, default address. A null or empty
        /// array, or a null or empty first entry, makes the layout path netset.xml in the entry
        /// assembly's folder.
        /// </summary>
        public MainWindow(string[] config)
        {
            this.InitializeComponent();

            // Loaded before the layout is parsed, since NetSetCustom controls are built with it
            // during parsing.
            this.NetSetList = new NetworkSettingList();
            this.NetSetList.Load();

            // Both a null and an empty array become a one-element array whose entry is null, which
            // the next check replaces with the default path.
            if (config != null && config.Length == 0)
            {
                config = new string[1];
            }

            if (config == null)
            {
                config = new string[1];
            }

            if (config[0] == "" || config[0] == null)
            {
                config[0] = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                config[0] = config[0] + "\\netset.xml";
            }

            // A second argument is taken as the region key as given, without checking it against
            // the regions in the layout.
            if (config.Length > 1)
            {
                this._region = config[1];
            }
            else
            {
                // Without one, the thread culture's two-letter language picks the key: ja gives
                // japan, zh and ko give asia, and every other code gives usuk.
                CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                if (currentCulture.TwoLetterISOLanguageName == "ja")
                {
                    this._region = "japan";
                }
                else if (currentCulture.TwoLetterISOLanguageName == "us")
                {
                    this._region = "usuk";
                }
                else if (currentCulture.TwoLetterISOLanguageName == "uk")
                {
                    this._region = "usuk";
                }
                else if (currentCulture.TwoLetterISOLanguageName == "zh")
                {
                    this._region = "asia";
                }
                else if (currentCulture.TwoLetterISOLanguageName == "ko")
                {
                    this._region = "asia";
                }
                else
                {
                    this._region = "usuk";
                }
            }

            // The third argument, when present, replaces the default address.
            if (config.Length > 2)
            {
                DefaultIPAddress = config[2];
            }
            else
            {
                DefaultIPAddress = "192.168.0.1";
            }

            // Only stored here; the file is opened in MainWindow_Load, so a bad path shows up
            // there.
            this.configFile = config[0];
        }

        /// <summary>
        /// Parses the layout, then shows the first window for the chosen region. A parse failure is
        /// logged and closes this form before any region is shown.
        /// </summary>
        private void MainWindow_Load(object sender, EventArgs e)
        {
            try
            {
                // Any exception while reading, such as a missing file, malformed XML or an
                // unparsable number, ends up in this catch.
                this.XmlConfigRead(this.configFile);
            }
            catch (Exception ex)
            {
                this.OutputString(ex.Message);
                this.Close();
                return;
            }
            // The first Window element in the file becomes current; a layout without one throws
            // here, outside the try block.
            this.SetCurrentForm(this._forms[0]);
            PfvRegion region = this.GetCurrentForm().GetRegion(this._region);
            // For japan the first window's title is replaced with a fixed Japanese text,
            // overriding the Title attribute read from the file.
            if (this._region == "japan")
            {
                region.Text = "PCのネットワーク設定";
            }
            // Turns the firewall setting on for a NetSetCustom named NetSetFrame among the first
            // window's direct child controls.
            foreach (Control control in region.Controls)
            {
                if (control.Name == "NetSetFrame" && control.GetType() == typeof(NetSetCustom))
                {
                    ((NetSetCustom)control).SetFirewall(true);
                }
            }
            // Shown modeless and kept above other windows; later windows are shown by ButtonExec.
            region.Show();
            region.TopMost = true;
        }

        /// <summary>
        /// Hides this debug form each time it is activated, so only the parsed windows stay visible
        /// while the list and tree keep collecting output.
        /// </summary>
        private void DebugWindow_Activated(object sender, EventArgs e)
        {
            this.Hide();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Lays out the debug tree on the left and the log list on the right and wires Load and
        /// Activated; none of the parsed windows are built here.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbDebug = new ListBox();
            this.tvDebug = new TreeView();
            base.SuspendLayout();
            this.lbDebug.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.lbDebug.FormattingEnabled = true;
            this.lbDebug.ItemHeight = 12;
            this.lbDebug.Location = new Point(425, 12);
            this.lbDebug.Margin = new Padding(0);
            this.lbDebug.Name = "lbDebug";
            this.lbDebug.Size = new Size(378, 436);
            this.lbDebug.TabIndex = 0;
            this.tvDebug.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
            this.tvDebug.Location = new Point(12, 12);
            this.tvDebug.Name = "tvDebug";
            this.tvDebug.Size = new Size(410, 436);
            this.tvDebug.TabIndex = 1;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(812, 459);
            base.Controls.Add(this.tvDebug);
            base.Controls.Add(this.lbDebug);
            base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            base.Name = "MainWindow";
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "DebugWindow";
            base.Activated += new EventHandler(this.DebugWindow_Activated);
            base.Load += new EventHandler(this.MainWindow_Load);
            base.ResumeLayout(false);
        }
        /// <summary>
        /// Writes a line to the trace listeners and to the debug list, then scrolls the list so the
        /// newest lines stay in view.
        /// </summary>
        private void OutputString(string str)
        {
            Trace.WriteLine(str);
            this.lbDebug.Items.Add(str);
            // TopIndex becomes the item count minus the rows that fit: with a 436-pixel list and
            // 12-pixel items 36 rows fit, so at 50 items the list starts at item 14.
            this.lbDebug.TopIndex = this.lbDebug.Items.Count - this.lbDebug.Height / this.lbDebug.ItemHeight;
        }

        /// <summary>
        /// Returns the current region key's region of the first window whose WindowName equals name
        /// and that has such a region, or null when none matches.
        /// </summary>
        public PfvRegion GetPfvRegion(string name)
        {
            foreach (PfvForm current in this._forms)
            {
                if (current.GetRegion(this._region) != null && current.WindowName == name)
                {
                    return current.GetRegion(this._region);
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search of the region's Buttons list, held in the order the buttons were parsed;
        /// returns the first matching index or -1.
        /// </summary>
        public int GetButtonIndexFind(PfvRegion region, string name)
        {
            int result = -1;
            for (int i = 0; i < region.Buttons.Count; i++)
            {
                if (region.Buttons[i].Name == name)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds _appSelectList from the window's check boxes: the checked state comes from the
        /// live CheckBox, while Command, Next and Fail come from the PfvCheckBox entry filled by a
        /// Param element.
        /// </summary>
        private void AppSelectWindow(PfvForm form)
        {
            this._appSelectList = new List<AppSelect>();
            PfvRegion region = form.GetRegion(this._region);
            foreach (PfvCheckBox pfvCheckBox in region.CheckBoxs)
            {
                // Searches child controls recursively, so boxes inside list-box panels count too;
                // a box whose list box is not in the region's control tree at that moment is
                // skipped.
                Control[] array = region.Controls.Find(pfvCheckBox.Name, true);
                if (array.Length > 0)
                {
                    CheckBox checkBox = (CheckBox)array[0];
                    this.OutputString(pfvCheckBox.Name + ":" + checkBox.Text + " = " + checkBox.Checked);
                    PfvCheckBox pfvCheckBox2 = region.CheckBoxsFind(pfvCheckBox.Name);
                    // Entries keep the order of CheckBoxs, which the redirect loop in ButtonExec
                    // uses to pick the following box.
                    AppSelect appSelect = new AppSelect();
                    appSelect.Name = checkBox.Name;
                    appSelect.check = checkBox.Checked;
                    appSelect.Command = pfvCheckBox2.Command;
                    appSelect.Next = pfvCheckBox2.Next;
                    appSelect.Fail = pfvCheckBox2.Fail;
                    this._appSelectList.Add(appSelect);
                }
            }
        }

        /// <summary>
        /// Handles each click on a parsed button. Outside error dialogs it resolves the clicked
        /// button's Next, Command and Fail, applies the check-box redirect, runs the command and
        /// switches windows; for AppEndWindow it schedules closing this form.
        /// </summary>
        public void ButtonExec(Button btn)
        {
            int index = 0;
            // While OpenErrorDialog shows its dialogs, any click only ends the dialog and stores
            // the index of the clicked button in the dialog's region.
            if (this.errDialogShow)
            {
                // Setting DialogResult ends the ShowDialog call inside OpenErrorDialog once this
                // click is handled, which then moves on to its next dialog or returns.
                this.modalDlg.DialogResult = DialogResult.OK;
                this.errDialogResult = this.GetButtonIndexFind(this.modalDlg, btn.Name);
            }
            else
            {
                PfvForm currentForm = this.GetCurrentForm();
                string next = null;
                string command = null;
                string fail = null;
                PfvRegion clickedRegion = null;
                string windowName = currentForm.WindowName;
                // Any button on AppEndWindow closes this window, once its dialog has ended.
                if (windowName == AppEndWindowName)
                {
                    base.BeginInvoke(new MethodInvoker(base.Close));
                }
                else if (windowName == NetworkSettingWindowName)
                {
                    // The button name must be in the region's Buttons list; Next, Command and Fail
                    // are the values an Event element with the same ButtonName set.
                    PfvRegion region = currentForm.GetRegion(this._region);
                    index = this.GetButtonIndexFind(region, btn.Name);
                    next = region.Buttons[index].Next;
                    clickedRegion = region;
                    command = region.Buttons[index].Command;
                    fail = region.Buttons[index].Fail;
                    // NextClose and CancelClose set ExitCode to 0 or -1 and close this form; the
                    // rest of the method still runs afterwards.
                    if (next == "NextClose")
                    {
                        this.ExitCode = 0;
                        base.Close();
                    }
                    else if (next == "CancelClose")
                    {
                        this.ExitCode = -1;
                        base.Close();
                    }
                    else if (next == "OpenDetail")
                    {
                        // OpenDetail opens a PDF through a batch file: the Japanese document for
                        // japan and the English one for every other region.
                        string path;
                        switch (this._region)
                        {
                            case "japan":
                                path = "Confirming_Camera_System_IP_Address_jp.pdf";
                                break;
                            default:
                                path = "Confirming_Camera_System_IP_Address_en.pdf";
                                break;
                        }
                        AppExec appExec = new AppExec();
                        appExec.CallBatch("../batch/open_pdf.bat", string.Format("../content/{0}", path));
                    }
                }
                else
                {
                    // Windows other than the network-setting and end windows read the clicked
                    // button's Event data the same way.
                    index = this.GetButtonIndexFind(currentForm.GetRegion(this._region), btn.Name);
                    next = currentForm.GetRegion(this._region).Buttons[index].Next;
                    clickedRegion = currentForm.GetRegion(this._region);
                    command = currentForm.GetRegion(this._region).Buttons[index].Command;
                    fail = currentForm.GetRegion(this._region).Buttons[index].Fail;
                }
                // The check boxes of the clicked window decide which windows of the chain follow.
                if (currentForm.GetRegion(this._region).CheckBoxs.Count > 0)
                {
                    this.AppSelectWindow(currentForm);
                }
                // Example: boxes A, B, C with Next values a, b, c and a button whose Next is a. If
                // A is unchecked, next becomes b, and the loop reaches B with that value; if B is
                // checked, its Command and Fail are taken and the loop stops. When the last
                // matching box is unchecked, next becomes AppEndWindow with empty command and
                // fail, so nothing runs.
                if (this._appSelectList != null)
                {
                    for (int i = 0; i < this._appSelectList.Count; i++)
                    {
                        if (this._appSelectList[i].Next == next)
                        {
                            if (this._appSelectList[i].check)
                            {
                                next = this._appSelectList[i].Next;
                                command = this._appSelectList[i].Command;
                                fail = this._appSelectList[i].Fail;
                                break;
                            }
                            if (i + 1 < this._appSelectList.Count)
                            {
                                next = this._appSelectList[i + 1].Next;
                            }
                            else
                            {
                                next = AppEndWindowName;
                                command = "";
                                fail = "";
                            }
                        }
                    }
                }
                // An empty command skips execution; a negative result from CallBatch sends
                // navigation to the Fail window instead of Next.
                if (command != string.Empty)
                {
                    this.OutputString("exec:" + command);
                    AppExec appExec = new AppExec();
                    int result = appExec.CallBatch(command);
                    if (result < 0)
                    {
                        next = fail;
                    }
                }
                bool found = false;
                // A click inside a modal end or cancel window ends that dialog here, so the outer
                // ButtonExec call waiting in ShowDialog resumes after this click and restores its
                // previous form.
                if (this.dialog != null)
                {
                    this.dialog.DialogResult = DialogResult.OK;
                }
                // Looks for the target by WindowName among forms that have a region for _region;
                // the first match wins, and with no match the current form stays as it was.
                foreach (PfvForm current in this._forms)
                {
                    if (current.GetRegion(this._region) != null && current.WindowName == next)
                    {
                        this.OutputString("find = " + next);
                        found = true;
                        this.prevForm = this.GetCurrentForm();
                        this.SetCurrentForm(current);
                        PfvRegion nextRegion = this.GetCurrentForm().GetRegion(this._region);
                        // ShowDialog blocks this call until a click on the end or cancel window
                        // sets its DialogResult; the window that was clicked to get here stays
                        // visible beneath it.
                        if (next == AppEndWindowName || next == AppCancelWindowName)
                        {
                            this.dialog = nextRegion;
                            nextRegion.ShowDialog();
                            this.SetCurrentForm(this.prevForm);
                            break;
                        }
                        // Other targets replace the clicked window, which is hidden, not closed,
                        // so its controls keep their state if the flow returns to it.
                        clickedRegion.Hide();
                        nextRegion.Show();
                        break;
                    }
                }
                // Logs a fixed Japanese message followed by the unmatched name.
                if (!found)
                {
                    this.OutputString("遷移先が見つからない:" + next);
                }
            }
        }

        /// <summary>
        /// Shows ErrorDialogWindow and then InstCancelWindow, each modally, with ButtonExec ending
        /// each one on a click; returns errDialogResult, the index stored by the last click handled
        /// while a dialog was open.
        /// </summary>
        public int OpenErrorDialog()
        {
            this.modalDlg = GetPfvRegion(ErrorDialogWindow);
            // The flag is set only around each ShowDialog, so clicks after it returns are
            // navigated normally.
            this.errDialogShow = true;
            this.modalDlg.ShowDialog();
            this.errDialogShow = false;

            this.modalDlg = GetPfvRegion(InstCancelWindow);
            this.errDialogShow = true;
            this.modalDlg.ShowDialog();
            this.errDialogShow = false;

            return this.errDialogResult;

        }

        /// <summary>
        /// Attached to each region in SetRegion. Closing a region closes this form too, except for
        /// regions named after the four dialog windows, because ending a dialog through
        /// DialogResult also raises this event and must leave this form open.
        /// </summary>
        private void FormClosing(object sender, FormClosingEventArgs e)
        {
            PfvRegion pfvRegion = (PfvRegion)sender;
            string name = pfvRegion.Name;
            if (name == null || (name != AppEndWindowName && name != AppCancelWindowName && name != ErrorDialogWindow && name != InstCancelWindow))
            {
                this.Close();
            }
        }

        private void FormEnter(object sender, EventArgs e)
        {
        }

        private PfvForm GetCurrentForm()
        {
            return this._currForm;
        }

        private void SetCurrentForm(PfvForm form)
        {
            this._currForm = form;
        }

        /// <summary>
        /// The form being filled during parsing, the one created by the latest Window start tag; an
        /// element before the first Window makes the index -1 and throws.
        /// </summary>
        private PfvForm GetLastForm()
        {
            return this._forms[this._forms.Count - 1];
        }

        /// <summary>
        /// Copies the current node's attributes into att, or into _readoslang and _readregion for
        /// os and region nodes. Size, colors, font, title and Margin are taken from any element;
        /// the other attributes only for the element types listed.
        /// </summary>
        private void AttributeParser()
        {
            // Cleared for every node, start, end or text, so a Next or Command from one element
            // cannot reach the next; all other att values are left as they were.
            this.att.Content = "";
            this.att.Next = "";
            this.att.Command = "";
            this.att.Fail = "";
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            // Numbers are parsed under en-US so a decimal point reads the same whatever the user's
            // culture; the saved culture is put back at the end.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            if (this.reader.HasAttributes)
            {
                for (int i = 0; i < this.reader.AttributeCount; i++)
                {
                    this.reader.MoveToAttribute(i);
                    string name = this.reader.Name;
                    string value = this.reader.Value;
                    // Only spaces are trimmed; an empty or all-space attribute is skipped and
                    // leaves the earlier att value in place.
                    string text = value.Trim(' ');
                    if (text != string.Empty)
                    {
                        switch (name)
                        {
                            case "Title":
                                this.att.Title = text;
                                break;
                            case "Width":
                                // Width and Height accept decimals and are truncated: 120.7
                                // becomes 120.
                                this.att.Width = (int)double.Parse(text);
                                break;
                            case "Height":
                                this.att.Height = (int)double.Parse(text);
                                break;
                            case "Background":
                                // FromHtml accepts forms such as #RRGGBB or a known color name.
                                this.att.Background = ColorTranslator.FromHtml(text);
                                break;
                            case "Foreground":
                                this.att.Foreground = ColorTranslator.FromHtml(text);
                                break;
                            case "FontFamily":
                                this.att.FontFamily = text;
                                break;
                            case "FontSize":
                                this.att.FontSize = float.Parse(text);
                                break;
                            case "Margin":
                                // Margin gives the position as x,y: 12,40 sets x to 12 and y to
                                // 40, extra parts are ignored, and a single number throws, ending
                                // the parse in MainWindow_Load.
                                string[] array = text.Split(',');
                                this.att.x = int.Parse(array[0]);
                                this.att.y = int.Parse(array[1]);
                                break;
                        }

                        // The same attribute name can land in different fields by element, e.g.
                        // Header of a GridViewColumn goes to Content and CheckBoxName of a Param
                        // goes to Name.
                        switch (this.Element)
                        {
                            case "Button":
                                switch (name)
                                {
                                    case "Name":
                                        this.att.Name = text;
                                        break;
                                    case "Content":
                                        this.att.Content = text;
                                        break;
                                    case "Next":
                                        this.att.Next = text;
                                        break;
                                    case "Visibility":
                                        this.att.Visibility = text;
                                        break;
                                }
                                break;
                            case "Image":
                                switch (name)
                                {
                                    case "Name":
                                        this.att.Name = text;
                                        break;
                                    case "Source":
                                        this.att.Source = text;
                                        break;
                                }
                                break;
                            // os and region accept the key under either Value or v.
                            case "os":
                                if (name == "Value" || name == "v")
                                {
                                    this._readoslang = text;
                                }
                                break;
                            case "region":
                                if (name == "Value" || name == "v")
                                {
                                    this._readregion = text;
                                }
                                break;
                            case "ComboBox":
                                switch (name)
                                {
                                    case "Name":
                                        this.att.Name = text;
                                        break;
                                    case "Visibility":
                                        this.att.Visibility = text;
                                        break;
                                    case "SelectedIndex":
                                        this.att.SelIdx = int.Parse(text);
                                        break;
                                }
                                break;
                            // Each ComboBoxItem appends its Content and Name to separate lists,
                            // matched by position when the combo box is built, so an item without
                            // Name shifts later names onto earlier items.
                            case "ComboBoxItem":
                                switch (name)
                                {
                                    case "Content":
                                        this.att.Items.Add(text);
                                        break;
                                    case "Name":
                                        this.att.Names.Add(text);
                                        break;
                                }
                                break;
                            case "CheckBox":
                                switch (name)
                                {
                                    case "Content":
                                        this.att.Content = text;
                                        break;
                                    case "IsChecked":
                                        // bool.Parse takes true or false in any letter case;
                                        // anything else throws.
                                        this.att.Check = bool.Parse(text);
                                        break;
                                    case "Name":
                                        this.att.Name = text;
                                        break;
                                    case "Visibility":
                                        this.att.Visibility = text;
                                        break;
                                }
                                break;
                            case "Label":
                                switch (name)
                                {
                                    case "Content":
                                        this.att.Content = text;
                                        break;
                                    case "Name":
                                        this.att.Name = text;
                                        break;
                                }
                                break;
                            case "ListBox":
                            case "ListView":
                            case "NetSetCustom":
                            case "Window":
                            case "GroupBox":
                                if (name == "Name")
                                {
                                    this.att.Name = text;
                                }
                                break;
                            case "GridViewColumn":
                                switch (name)
                                {
                                    case "Name":
                                        this.att.Name = text;
                                        break;
                                    case "Header":
                                        this.att.Content = text;
                                        break;
                                }
                                break;
                            // Event and Param carry the navigation data that ElementParser
                            // attaches to the already-parsed button or check box of the same name.
                            case "Event":
                                switch (name)
                                {
                                    case "ButtonName":
                                        this.att.Name = text;
                                        break;
                                    case "Next":
                                        this.att.Next = text;
                                        break;
                                    case "Command":
                                        this.att.Command = text;
                                        break;
                                    case "Fail":
                                        this.att.Fail = text;
                                        break;
                                }
                                break;
                            case "Item":
                                if (name == "Value" || name == "v")
                                {
                                    this.att.Item = text;
                                }
                                break;
                            case "TextBox":
                                switch (name)
                                {
                                    case "Name":
                                        this.att.Name = text;
                                        break;
                                    case "Text":
                                    case "Content":
                                        this.att.Content = text;
                                        break;
                                }
                                break;
                            case "Param":
                                switch (name)
                                {
                                    case "CheckBoxName":
                                        this.att.Name = text;
                                        break;
                                    case "src":
                                        this.att.Src = text;
                                        break;
                                    case "dest":
                                        this.att.Dest = text;
                                        break;
                                    case "Next":
                                        this.att.Next = text;
                                        break;
                                    case "Command":
                                        this.att.Command = text;
                                        break;
                                    case "Fail":
                                        this.att.Fail = text;
                                        break;
                                }
                                break;
                        }
                    }
                }

                // Moves the reader from the last attribute back to the element; otherwise NodeType
                // would read as Attribute and the Element and EndElement checks in ElementParser
                // would not match.
                this.reader.MoveToElement();
            }
            Thread.CurrentThread.CurrentCulture = currentCulture;
        }

        /// <summary>
        /// Configures the region just added to the last form from win and att: DPI-scaled client
        /// size, colors, name, title, closing handler, centered start, font and a fixed border
        /// without control box.
        /// </summary>
        private void SetRegion()
        {
            // Scale factors against 96 dpi: at 144 dpi both are 1.5, so a window Width of 400
            // gives a client width of 600 pixels.
            Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
            float scaleX = graphics.DpiX / 96f;
            float scaleY = graphics.DpiY / 96f;
            graphics.Dispose();
            this.GetLastForm().GetLastRegion().ClientSize = new Size(Convert.ToInt32(this.win.Width * scaleX), Convert.ToInt32(this.win.Height * scaleY));
            this.GetLastForm().GetLastRegion().BackColor = this.win.Background;
            this.GetLastForm().GetLastRegion().ForeColor = this.win.Foreground;
            this.GetLastForm().GetLastRegion().Name = this.win.Name;
            this.GetLastForm().GetLastRegion().Text = this.win.Title;
            // Every region, dialogs included, gets the closing handler; the handler itself tells
            // the dialog windows apart by name.
            this.GetLastForm().GetLastRegion().FormClosing += new FormClosingEventHandler(this.FormClosing);
            this.GetLastForm().GetLastRegion().Enter += new EventHandler(this.FormEnter);
            this.GetLastForm().GetLastRegion().StartPosition = FormStartPosition.CenterScreen;
            // The font comes from att, so a FontFamily or FontSize on the os or region element
            // itself applies, or else the one an earlier node last set; the last argument is a GDI
            // character set value.
            this.GetLastForm().GetLastRegion().Font = new Font(this.att.FontFamily, this.att.FontSize, FontStyle.Regular, GraphicsUnit.Point, 128);
            this._tabIndex = 0;
            // With a fixed border and no control box the title bar shows no close, minimize or
            // maximize buttons.
            this.GetLastForm().GetLastRegion().FormBorderStyle = FormBorderStyle.FixedSingle;
            this.GetLastForm().GetLastRegion().ControlBox = false;
            this.GetLastForm().GetLastRegion().MaximizeBox = false;
            this.GetLastForm().GetLastRegion().MinimizeBox = false;
            this.UsePanel = false;
        }

        /// <summary>
        /// Grows the last region's client area to fit its direct child controls and never shrinks
        /// it: a 400x300 area with a control ending at x 420 and y 280 becomes 420x300.
        /// </summary>
        private void SetMaxClientSize()
        {
            PfvRegion lastRegion = this.GetLastForm().GetLastRegion();
            int width = lastRegion.ClientSize.Width;
            int height = lastRegion.ClientSize.Height;
            foreach (Control control in lastRegion.Controls)
            {
                if (height < control.Bounds.Bottom)
                {
                    height = control.Bounds.Bottom;
                }
                if (width < control.Bounds.Right)
                {
                    width = control.Bounds.Right;
                }
            }
            this.GetLastForm().GetLastRegion().ClientSize = new Size(width, height);
        }

        /// <summary>
        /// Acts on the node named by Element using what AttributeParser left in att. The first
        /// switch builds or forwards ordinary controls and applies Param and Event data; the second
        /// handles elements whose start and end tags do different work, such as windows, regions,
        /// combo boxes, list boxes and the NetSetCustom block.
        /// </summary>
        private void ElementParser()
        {
            // Same DPI factors as SetRegion; most positions and sizes below are scaled by them,
            // while images, list-box panels and separators use raw values.
            Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
            float scaleX = graphics.DpiX / 96f;
            float scaleY = graphics.DpiY / 96f;
            graphics.Dispose();
            string element = this.Element;
            if (element == null)
            {
                return;
            }

            switch (element)
            {
                case "Button":
                    {
                        Button button = new Button();
                        button.Location = new Point(Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY));
                        button.Name = this.att.Name;
                        button.Size = new Size(Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                        // Buttons, check boxes, text boxes, combo boxes and list-box panels take
                        // consecutive tab indexes within the region.
                        button.TabIndex = this._tabIndex++;
                        button.Text = this.att.Content;
                        button.UseVisualStyleBackColor = true;
                        button.Click += new EventHandler(this.button_Click);
                        button.Font = new Font(this.att.FontFamily, this.att.FontSize, FontStyle.Regular, GraphicsUnit.Point, 128);
                        button.BackColor = this.att.Background;
                        button.ForeColor = this.att.Foreground;
                        // Collapsed hides the control; Visibility is then cleared so it does not
                        // carry over to the next element.
                        if (this.att.Visibility == "Collapsed")
                        {
                            button.Visible = false;
                        }
                        else
                        {
                            button.Visible = true;
                        }
                        this.att.Visibility = "";
                        // In list-box item mode the button joins the last list box, placed by its
                        // own Margin relative to that list box.
                        if (this._listBoxItemMode)
                        {
                            int index3 = this.GetLastForm().GetLastRegion().ListBoxs.Count - 1;
                            this.GetLastForm().GetLastRegion().ListBoxs[index3].Controls.Add(button);
                        }
                        else
                        {
                            // Inside NetSetCustom the button only updates the matching child of
                            // NetSetFrame, and the break leaves the switch before a PfvButton is
                            // registered, so Event elements naming it find no entry.
                            if (this._netSetItemMode)
                            {
                                foreach (Control control3 in this.GetLastForm().GetLastRegion().Controls)
                                {
                                    if (control3.Name == "NetSetFrame" && control3.GetType() == typeof(NetSetCustom))
                                    {
                                        ((NetSetCustom)control3).SetControlText(this.att.Name, this.att.Content);
                                        ((NetSetCustom)control3).SetControlSize(this.att.Name, Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY), Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                                        ((NetSetCustom)control3).SetControlFont(this.att.Name, this.att.FontFamily, this.att.FontSize);
                                    }
                                }
                                break;
                            }
                            this.GetLastForm().GetLastRegion().Controls.Add(button);
                        }
                        // Registers the name so Event elements can attach Next, Command and Fail
                        // and ButtonExec can find them by the clicked control's Name.
                        PfvButton item3 = new PfvButton
                        {
                            Name = this.att.Name
                        };
                        this.GetLastForm().GetLastRegion().Buttons.Add(item3);
                        break;
                    }
                case "Image":
                    {
                        // Inside NetSetCustom the picture is forwarded with unscaled position and
                        // size.
                        if (this._netSetItemMode)
                        {
                            foreach (Control control2 in this.GetLastForm().GetLastRegion().Controls)
                            {
                                if (control2.Name == "NetSetFrame" && control2.GetType() == typeof(NetSetCustom))
                                {
                                    ((NetSetCustom)control2).SetControlPicture(this.att.Name, this.att.x, this.att.y, this.att.Width, this.att.Height, this.att.Source);
                                }
                            }
                            break;
                        }
                        // Source is checked as a file path; a missing file is logged and no
                        // control is added.
                        if (File.Exists(this.att.Source))
                        {
                            PictureBox pictureBox = new PictureBox();
                            ((ISupportInitialize)pictureBox).BeginInit();
                            pictureBox.Location = new Point(this.att.x, this.att.y);
                            pictureBox.Name = this.att.Name;
                            pictureBox.Size = new Size(this.att.Width, this.att.Height);
                            pictureBox.TabIndex = 0;
                            pictureBox.TabStop = false;
                            if (this._listBoxItemMode)
                            {
                                int index2 = this.GetLastForm().GetLastRegion().ListBoxs.Count - 1;
                                this.GetLastForm().GetLastRegion().ListBoxs[index2].Controls.Add(pictureBox);
                            }
                            else
                            {
                                this.GetLastForm().GetLastRegion().Controls.Add(pictureBox);
                            }
                            ((ISupportInitialize)pictureBox).EndInit();
                            // The image is drawn at its own pixel size onto a bitmap of the
                            // element's Width and Height, so a larger image is cropped at the
                            // right and bottom and a smaller one leaves the rest transparent;
                            // disposing the image releases the file.
                            Bitmap bitmap = new Bitmap(this.att.Width, this.att.Height);
                            Graphics graphics2 = Graphics.FromImage(bitmap);
                            Image image = Image.FromFile(this.att.Source);
                            graphics2.DrawImage(image, 0, 0, image.Width, image.Height);
                            image.Dispose();
                            graphics2.Dispose();
                            pictureBox.Image = bitmap;
                        }
                        else
                        {
                            this.OutputString(this.att.Source + "は存在しません。");
                        }
                        break;
                    }
                case "CheckBox":
                    {
                        CheckBox checkBox = new CheckBox();
                        checkBox.AutoSize = true;
                        checkBox.Location = new Point(Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY));
                        checkBox.Name = this.att.Name;
                        checkBox.Size = new Size(Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                        checkBox.TabIndex = this._tabIndex++;
                        checkBox.Text = this.att.Content;
                        checkBox.UseVisualStyleBackColor = true;
                        checkBox.BackColor = this.att.Background;
                        checkBox.ForeColor = this.att.Foreground;
                        // A collapsed box is also unchecked, so AppSelectWindow reports it as
                        // unchecked and the redirect loop passes over it.
                        if (this.att.Visibility == "Collapsed")
                        {
                            checkBox.Visible = false;
                            checkBox.Checked = false;
                        }
                        else
                        {
                            checkBox.Visible = true;
                            checkBox.Checked = this.att.Check;
                        }
                        this.att.Visibility = "";
                        checkBox.Font = new Font(this.att.FontFamily, this.att.FontSize, FontStyle.Regular, GraphicsUnit.Point, 128);
                        if (this._listBoxItemMode)
                        {
                            int index6 = this.GetLastForm().GetLastRegion().ListBoxs.Count - 1;
                            this.GetLastForm().GetLastRegion().ListBoxs[index6].Controls.Add(checkBox);
                        }
                        else
                        {
                            if (this._netSetItemMode)
                            {
                                foreach (Control control7 in this.GetLastForm().GetLastRegion().Controls)
                                {
                                    if (control7.Name == "NetSetFrame" && control7.GetType() == typeof(NetSetCustom))
                                    {
                                        ((NetSetCustom)control7).SetControlText(this.att.Name, this.att.Content);
                                        ((NetSetCustom)control7).SetControlSize(this.att.Name, Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY), Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                                        ((NetSetCustom)control7).SetControlFont(this.att.Name, this.att.FontFamily, this.att.FontSize);
                                        ((NetSetCustom)control7).SetControlColor(this.att.Name, this.att.Foreground, this.att.Background);
                                    }
                                }
                                break;
                            }
                            this.GetLastForm().GetLastRegion().Controls.Add(checkBox);
                        }
                        // Param elements fill this entry's Next, Command and Fail later; only the
                        // name is known here.
                        PfvCheckBox item6 = new PfvCheckBox
                        {
                            Name = this.att.Name
                        };
                        this.GetLastForm().GetLastRegion().CheckBoxs.Add(item6);
                        break;
                    }
                case "Label":
                    {
                        Label label = new Label();
                        label.AutoSize = true;
                        label.Location = new Point(Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY));
                        label.Name = this.att.Name;
                        label.Size = new Size(Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                        // MaximumSize caps the auto-sized label at the given width and height, so
                        // long text wraps instead of widening it.
                        label.MaximumSize = new Size(Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                        label.TabIndex = 0;
                        label.Text = this.att.Content;
                        label.ForeColor = this.att.Foreground;
                        label.BackColor = this.att.Background;
                        label.Font = new Font(this.att.FontFamily, this.att.FontSize, FontStyle.Regular, GraphicsUnit.Point, 128);
                        // Labels are not registered in any list; in a list box item they only join
                        // the list box.
                        if (this._listBoxItemMode)
                        {
                            int index4 = this.GetLastForm().GetLastRegion().ListBoxs.Count - 1;
                            this.GetLastForm().GetLastRegion().ListBoxs[index4].Controls.Add(label);
                            break;
                        }
                        if (this._netSetItemMode)
                        {
                            foreach (Control control5 in this.GetLastForm().GetLastRegion().Controls)
                            {
                                if (control5.Name == "NetSetFrame" && control5.GetType() == typeof(NetSetCustom))
                                {
                                    ((NetSetCustom)control5).SetControlText(this.att.Name, this.att.Content);
                                    ((NetSetCustom)control5).SetControlSize(this.att.Name, Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY), Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                                    ((NetSetCustom)control5).SetControlFont(this.att.Name, this.att.FontFamily, this.att.FontSize);
                                    ((NetSetCustom)control5).SetControlColor(this.att.Name, this.att.Foreground, this.att.Background);
                                }
                            }
                            break;
                        }
                        this.GetLastForm().GetLastRegion().Controls.Add(label);
                        break;
                    }
                case "TextBox":
                    {
                        System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
                        textBox.Location = new Point(Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY));
                        textBox.Multiline = true;
                        textBox.Name = this.att.Name;
                        textBox.Size = new Size(Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                        textBox.TabIndex = this._tabIndex++;
                        textBox.Text = this.att.Content;
                        textBox.ForeColor = this.att.Foreground;
                        textBox.BackColor = this.att.Background;
                        textBox.Font = new Font(this.att.FontFamily, this.att.FontSize, FontStyle.Regular, GraphicsUnit.Point, 128);
                        if (this._listBoxItemMode)
                        {
                            int index8 = this.GetLastForm().GetLastRegion().ListBoxs.Count - 1;
                            this.GetLastForm().GetLastRegion().ListBoxs[index8].Controls.Add(textBox);
                            break;
                        }
                        // For text boxes only position, size and font are forwarded; the text is
                        // not.
                        if (this._netSetItemMode)
                        {
                            foreach (Control control12 in this.GetLastForm().GetLastRegion().Controls)
                            {
                                if (control12.Name == "NetSetFrame" && control12.GetType() == typeof(NetSetCustom))
                                {
                                    ((NetSetCustom)control12).SetControlSize(this.att.Name, Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY), Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                                    ((NetSetCustom)control12).SetControlFont(this.att.Name, this.att.FontFamily, this.att.FontSize);
                                }
                            }
                            break;
                        }
                        this.GetLastForm().GetLastRegion().Controls.Add(textBox);
                        break;
                    }
                case "GridViewColumn":
                    {
                        // Columns apply only inside NetSetCustom; the name is forced to
                        // ListViewNet, the header comes from the Header attribute, and the width
                        // is scaled by the vertical factor.
                        if (!this._netSetItemMode)
                        {
                            break;
                        }
                        this.att.Name = "ListViewNet";
                        foreach (Control control4 in this.GetLastForm().GetLastRegion().Controls)
                        {
                            if (control4.Name == "NetSetFrame" && control4.GetType() == typeof(NetSetCustom))
                            {
                                ((NetSetCustom)control4).AddSelectAdapterListColumn(this.att.Name, this.att.Content, Convert.ToInt32(this.att.Width * scaleY));
                                break;
                            }
                        }
                        break;
                    }
                // Named progressBar and added to the region directly, whatever mode is active.
                case "ProgressBar":
                    {
                        System.Windows.Forms.ProgressBar progressBar = new System.Windows.Forms.ProgressBar();
                        progressBar.Location = new Point(Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY));
                        progressBar.Name = "progressBar";
                        progressBar.Size = new Size(Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                        progressBar.TabIndex = 0;
                        progressBar.ForeColor = this.att.Foreground;
                        progressBar.BackColor = this.att.Background;
                        this.GetLastForm().GetLastRegion().Controls.Add(progressBar);
                        break;
                    }
                case "Param":
                    {
                        // Sets navigation data on the first check box named by CheckBoxName in
                        // each region of the current window; the box must come earlier in the
                        // file, since only existing entries are updated.
                        foreach (PfvRegion current in this.GetLastForm().RegionList)
                        {
                            foreach (PfvCheckBox pfvCheckBox in current.CheckBoxs)
                            {
                                if (pfvCheckBox.Name == this.att.Name)
                                {
                                    pfvCheckBox.Src = this.att.Src;
                                    pfvCheckBox.Dest = this.att.Dest;
                                    pfvCheckBox.Next = this.att.Next;
                                    pfvCheckBox.Command = this.att.Command;
                                    pfvCheckBox.Fail = this.att.Fail;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                case "Event":
                    {
                        // Same for Event and the buttons named by ButtonName, which must also be
                        // parsed before the Event.
                        foreach (PfvRegion current2 in this.GetLastForm().RegionList)
                        {
                            foreach (PfvButton pfvButton in current2.Buttons)
                            {
                                if (pfvButton.Name == this.att.Name)
                                {
                                    pfvButton.Next = this.att.Next;
                                    pfvButton.Fail = this.att.Fail;
                                    pfvButton.Command = this.att.Command;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                case "GroupBox":
                    {
                        GroupBox groupBox = new GroupBox();
                        groupBox.Location = new Point(Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY));
                        groupBox.Name = this.att.Name;
                        groupBox.Size = new Size(Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                        groupBox.BackColor = this.att.Background;
                        groupBox.ForeColor = this.att.Foreground;
                        // Outside NetSetCustom the group box is added to the region; elements that
                        // follow it in the file are still added to the region, not into the group
                        // box.
                        if (this._netSetItemMode)
                        {
                            foreach (Control control10 in this.GetLastForm().GetLastRegion().Controls)
                            {
                                if (control10.Name == "NetSetFrame" && control10.GetType() == typeof(NetSetCustom))
                                {
                                    ((NetSetCustom)control10).SetControlText(this.att.Name, this.att.Content);
                                    ((NetSetCustom)control10).SetControlSize(this.att.Name, Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY), Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                                }
                            }
                        }
                        else
                        {
                            this.GetLastForm().GetLastRegion().Controls.Add(groupBox);
                        }
                        break;
                    }
            }

            // Second pass on the same node; these cases check NodeType to act on the start tag,
            // the end tag or both.
            switch (element)
            {
                case "os":
                    // An os start tag opens a new region keyed by OS language, records it in the
                    // debug tree under the current window and configures it from win; its end tag
                    // fits the region to its controls.
                    if (this.reader.NodeType == XmlNodeType.Element)
                    {
                        // Tree node k under Root matches _forms[k], because each Window node is
                        // added right before its form, so Count - 1 addresses the current window.
                        this.tvDebug.Nodes[0].Nodes[this._forms.Count - 1].Nodes.Add(this.Element + " : " + this._readoslang);
                        PfvRegion item4 = new PfvRegion
                        {
                            region = null,
                            oslang = this._readoslang
                        };
                        this.GetLastForm().RegionList.Add(item4);
                        this.SetRegion();
                    }
                    if (this.reader.NodeType == XmlNodeType.EndElement)
                    {
                        this.SetMaxClientSize();
                    }
                    break;
                case "region":
                    // Same for region, keyed by the region name that GetRegion is later called
                    // with.
                    if (this.reader.NodeType == XmlNodeType.Element)
                    {
                        this.tvDebug.Nodes[0].Nodes[this._forms.Count - 1].Nodes.Add(this.Element + " : " + this._readregion);
                        PfvRegion item5 = new PfvRegion
                        {
                            region = this._readregion,
                            oslang = null
                        };
                        this.GetLastForm().RegionList.Add(item5);
                        this.SetRegion();
                    }
                    if (this.reader.NodeType == XmlNodeType.EndElement)
                    {
                        this.SetMaxClientSize();
                    }
                    break;
                case "Window":
                    // A Window start tag adds the tree node with the current name, clears att,
                    // adds a new PfvForm and copies att into win for the regions that follow; its
                    // end tag clears att again.
                    if (this.reader.NodeType == XmlNodeType.Element)
                    {
                        this.tvDebug.Nodes[0].Nodes.Add(this.Element + " : " + this.att.Name);
                        this.att.Clear();
                        PfvForm item2 = new PfvForm
                        {
                            WindowName = this.att.Name
                        };
                        this._forms.Add(item2);
                        this.win.copy(this.att);
                    }
                    if (this.reader.NodeType == XmlNodeType.EndElement)
                    {
                        this.att.Clear();
                    }
                    break;
                case "ComboBox":
                    // The combo box is built at its end tag, after every ComboBoxItem has added to
                    // att.Items and att.Names; Name, position and size then still hold the
                    // ComboBox start tag's values unless an item set them again.
                    if (this.reader.NodeType == XmlNodeType.EndElement)
                    {
                        ComboBox comboBox = new ComboBox();
                        comboBox.FormattingEnabled = true;
                        comboBox.Location = new Point(Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY));
                        comboBox.Name = this.att.Name;
                        comboBox.Size = new Size(Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                        comboBox.TabIndex = this._tabIndex++;
                        comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                        comboBox.BackColor = this.att.Background;
                        comboBox.ForeColor = this.att.Foreground;
                        comboBox.Font = new Font(this.att.FontFamily, this.att.FontSize, FontStyle.Regular, GraphicsUnit.Point, 128);
                        if (this.att.Visibility == "Collapsed")
                        {
                            comboBox.Visible = false;
                        }
                        else
                        {
                            comboBox.Visible = true;
                        }
                        this.att.Visibility = "";

                        // An item past the end of Names gets an empty name.
                        for (int i = 0; i < this.att.Items.Count; i++)
                        {
                            ComboboxItem comboboxItem = new ComboboxItem();
                            if (i < this.att.Names.Count)
                            {
                                comboboxItem.Name = this.att.Names[i];
                            }
                            else
                            {
                                comboboxItem.Name = "";
                            }
                            comboboxItem.Text = this.att.Items[i];
                            comboBox.Items.Add(comboboxItem);
                        }
                        // SelectedIndex must be -1 or lower than the number of items, or the
                        // assignment throws. The handler is attached after it, since no window is
                        // current while the layout is read.
                        comboBox.SelectedIndex = this.att.SelIdx;
                        comboBox.SelectedIndexChanged += new EventHandler(this.comboBox_SelectedIndexChanged);

                        this.GetLastForm().GetLastRegion().Controls.Add(comboBox);
                        // Emptied so the next combo box starts with no items.
                        this.att.Items.Clear();
                        this.att.Names.Clear();
                    }
                    break;
                case "ListBox":
                    // A ListBox start tag creates a borderless non-top-level form to hold the item
                    // controls and puts it into a new scrolling panel named panel at the unscaled
                    // Margin position; items go into that form while _listBoxItemMode is set.
                    if (this.reader.NodeType == XmlNodeType.Element)
                    {
                        PfvListBox pfvListBox = new PfvListBox();
                        pfvListBox.AutoScaleMode = AutoScaleMode.Font;
                        pfvListBox.ForeColor = this.att.Foreground;
                        pfvListBox.BackColor = this.att.Background;
                        pfvListBox.ClientSize = new Size(this.att.Width, this.att.Height);
                        pfvListBox.FormBorderStyle = FormBorderStyle.None;
                        pfvListBox.Name = this.att.Name;
                        pfvListBox.Text = this.att.Name;
                        pfvListBox.TopLevel = false;
                        pfvListBox.Visible = true;
                        this.GetLastForm().GetLastRegion().ListBoxs.Add(pfvListBox);
                        Panel panel = new Panel();
                        panel.AutoScroll = true;
                        panel.BorderStyle = BorderStyle.FixedSingle;
                        panel.Location = new Point(this.att.x, this.att.y);
                        panel.Name = "panel";
                        panel.Size = new Size(this.att.Width, this.att.Height);
                        panel.TabIndex = this._tabIndex++;
                        panel.Controls.Add(pfvListBox);
                        panel.ForeColor = this.att.Foreground;
                        panel.BackColor = this.att.Background;
                        this.GetLastForm().GetLastRegion().Controls.Add(panel);
                    }
                    // At the end tag the inner form is resized to its content so the panel can
                    // scroll it.
                    if (this.reader.NodeType == XmlNodeType.EndElement)
                    {
                        int index = this.GetLastForm().GetLastRegion().ListBoxs.Count - 1;
                        PfvListBox listBox = this.GetLastForm().GetLastRegion().ListBoxs[index];
                        Control.ControlCollection controls = listBox.Controls;
                        int height = 0;
                        for (int j = 0; j < controls.Count; j++)
                        {
                            if (controls[j].Bounds.Bottom > height)
                            {
                                height = controls[j].Bounds.Bottom;
                            }
                        }
                        // Example with a 300x200 list box, 1-pixel borders and 17-pixel scroll
                        // arrows and bar: width 298, minimum height 183. Content ending at 150
                        // gives 298x183 with no scroll bar; content ending at 400 gives 281x400,
                        // leaving room for the panel's vertical bar.
                        int width = listBox.Width - SystemInformation.BorderSize.Width * 2;
                        int minHeight = listBox.Height - SystemInformation.VerticalScrollBarArrowHeight;
                        if (minHeight > height)
                        {
                            height = minHeight;
                        }
                        else
                        {
                            width -= SystemInformation.VerticalScrollBarWidth;
                        }
                        // Width and height are set in two calls, each applying only the part named
                        // by BoundsSpecified.
                        listBox.SetBounds(0, 0, width, height, BoundsSpecified.Width);
                        listBox.SetBounds(0, 0, width, height, BoundsSpecified.Height);
                    }
                    break;
                case "ListBoxItem":
                    // The start tag routes following controls into the last list box; the end tag
                    // stops that and appends a one-pixel dotted separator just under the lowest
                    // control so far.
                    if (this.reader.NodeType == XmlNodeType.Element)
                    {
                        this._listBoxItemMode = true;
                    }
                    if (this.reader.NodeType == XmlNodeType.EndElement)
                    {
                        this._listBoxItemMode = false;
                        int index = this.GetLastForm().GetLastRegion().ListBoxs.Count - 1;
                        PfvListBox listBox = this.GetLastForm().GetLastRegion().ListBoxs[index];
                        Control.ControlCollection controls = listBox.Controls;
                        int bottom = 0;
                        for (int k = 0; k < controls.Count; k++)
                        {
                            if (controls[k].Bounds.Bottom > bottom)
                            {
                                bottom = controls[k].Bounds.Bottom;
                            }
                        }
                        // The separator is itself a child of the list box, so the next item's
                        // separator goes below it; item controls are placed only by their Margin,
                        // so each item's y must lie below the previous separator for items not to
                        // overlap.
                        PictureBox line = new PictureBox();
                        ((ISupportInitialize)line).BeginInit();
                        line.Location = new Point(0, bottom);
                        line.Name = "line";
                        line.Size = new Size(listBox.Width, 1);
                        line.TabIndex = 0;
                        line.TabStop = false;
                        this.GetLastForm().GetLastRegion().ListBoxs[index].Controls.Add(line);
                        ((ISupportInitialize)line).EndInit();
                        // Drawn once, black and dotted, onto a bitmap as wide as the list box at
                        // that moment.
                        Bitmap bitmap = new Bitmap(listBox.Width, 1);
                        Graphics lineGraphics = Graphics.FromImage(bitmap);
                        Pen pen = new Pen(Color.Black, 1f);
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        lineGraphics.DrawLine(pen, 0, 0, listBox.Width, 0);
                        lineGraphics.Dispose();
                        pen.Dispose();
                        line.Image = bitmap;
                    }
                    break;
                case "NetSetCustom":
                    // Creates the control with NetSetList and turns forwarding on; child elements
                    // reach it only if the layout names it NetSetFrame, since forwarding looks
                    // that name up.
                    if (this.reader.NodeType == XmlNodeType.Element)
                    {
                        this._netSetItemMode = true;
                        NetSetCustom netSetCustom = new NetSetCustom(this.NetSetList);
                        netSetCustom.ForeColor = this.att.Foreground;
                        netSetCustom.BackColor = this.att.Background;
                        netSetCustom.Location = new Point(Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY));
                        netSetCustom.ClientSize = new Size(Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                        netSetCustom.BorderStyle = BorderStyle.None;
                        netSetCustom.Name = this.att.Name;
                        netSetCustom.Visible = true;
                        netSetCustom.ForeColor = this.att.Foreground;
                        netSetCustom.BackColor = this.att.Background;
                        this.GetLastForm().GetLastRegion().Controls.Add(netSetCustom);
                    }
                    // The end tag turns forwarding off, fits the frame to its children and
                    // refreshes its adapter list.
                    if (this.reader.NodeType == XmlNodeType.EndElement)
                    {
                        this._netSetItemMode = false;
                        foreach (Control control9 in this.GetLastForm().GetLastRegion().Controls)
                        {
                            if (control9.Name == "NetSetFrame" && control9.GetType() == typeof(NetSetCustom))
                            {
                                ((NetSetCustom)control9).SetMaxClientSize();
                                ((NetSetCustom)control9).UpdateStatusAdapterList();
                                break;
                            }
                        }
                    }
                    break;
                case "ListView":
                    // Inside NetSetCustom a ListView start tag forwards position, size, font and
                    // colors to the child of that name.
                    if (this.reader.NodeType == XmlNodeType.Element && this._netSetItemMode)
                    {
                        foreach (Control control11 in this.GetLastForm().GetLastRegion().Controls)
                        {
                            if (control11.Name == "NetSetFrame" && control11.GetType() == typeof(NetSetCustom))
                            {
                                ((NetSetCustom)control11).SetControlSize(this.att.Name, Convert.ToInt32(this.att.x * scaleX), Convert.ToInt32(this.att.y * scaleY), Convert.ToInt32(this.att.Width * scaleX), Convert.ToInt32(this.att.Height * scaleY));
                                ((NetSetCustom)control11).SetControlFont(this.att.Name, this.att.FontFamily, this.att.FontSize);
                                ((NetSetCustom)control11).SetControlColor(this.att.Name, this.att.Foreground, this.att.Background);
                            }
                        }
                    }
                    break;
                case "Event":
                    if (this.reader.NodeType == XmlNodeType.Element)
                    {
                        // Event data is echoed under each region node of the current window;
                        // region node l matches RegionList[l], because both are added together for
                        // each os or region tag.
                        for (int l = 0; l < this.GetLastForm().RegionList.Count; l++)
                        {
                            this.tvDebug.Nodes[0].Nodes[this._forms.Count - 1].Nodes[l].Nodes.Add("Name : " + this.att.Name);
                            this.tvDebug.Nodes[0].Nodes[this._forms.Count - 1].Nodes[l].Nodes.Add("Next : " + this.att.Next);
                            this.tvDebug.Nodes[0].Nodes[this._forms.Count - 1].Nodes[l].Nodes.Add("Command : " + this.att.Command);
                            this.tvDebug.Nodes[0].Nodes[this._forms.Count - 1].Nodes[l].Nodes.Add("Fail : " + this.att.Fail);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Parses the whole layout file into _forms. AttributeParser runs before ElementParser for
        /// each node, so the element code always sees the attributes of the node it handles.
        /// Exceptions from reading or parsing reach MainWindow_Load.
        /// </summary>
        public void XmlConfigRead(string fname)
        {
            // Same ja test as the constructor, but only japan or other results.
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            if (currentCulture.TwoLetterISOLanguageName == "ja")
            {
                this.oslang = "japan";
            }
            else
            {
                this.oslang = "other";
            }
            this.att = new NetSetAttribute();
            this.win = new NetSetWindow();
            this.reader = new XmlTextReader(fname);
            // A null XmlResolver stops the reader from fetching external DTDs or entities named in
            // the file.
            this.reader.XmlResolver = null;
            this._forms = new List<PfvForm>();
            this.tvDebug.Nodes.Add("Root");
            base.SuspendLayout();
            try
            {
                // Every node passes through both parsers in order, including end tags, text and
                // whitespace nodes.
                while (this.reader.Read())
                {
                    this.Element = this.reader.Name;
                    this.AttributeParser();
                    this.ElementParser();
                }
            }
            finally
            {
                this.reader.Close();
            }
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Click handler for each parsed Button; the sender is the Button itself, whose Name
        /// ButtonExec looks up.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            this.ButtonExec(btn);
        }

        /// <summary>
        /// Swaps the list box shown in the panel to match the ComboAppSel selection: item i shows
        /// list box i of the current region.
        /// </summary>
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._region != "")
            {
                ComboBox comboBox = (ComboBox)sender;
                if (comboBox.Name == "ComboAppSel")
                {
                    PfvForm currentForm = this.GetCurrentForm();
                    PfvRegion region = currentForm.GetRegion(this._region);
                    // The first control named panel in the region, searched recursively, is used,
                    // though each ListBox element creates a panel of that name.
                    Control[] array = region.Controls.Find("panel", true);
                    if (array.Length > 0)
                    {
                        Panel panel = (Panel)array[0];
                        panel.Controls.Clear();
                        // An index beyond the list boxes leaves the panel empty; adding a list box
                        // here takes it out of the panel it sat in before.
                        if (region.ListBoxs.Count > comboBox.SelectedIndex)
                        {
                            panel.Controls.Add(region.ListBoxs[comboBox.SelectedIndex]);
                        }
                    }
                }
            }
        }
    }
}
