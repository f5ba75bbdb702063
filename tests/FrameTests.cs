/*
 * Tests the adapter frame that data/start.xml builds, together with the parts it relies on: the
 * list's columns and rows, when Apply runs ipset.bat, the firewall calls on start and through
 * SetFirewall, how the firewall check reads exit codes, and IPTextBox's updates and clamping. Each
 * test runs inside Sandbox.Run, so the scripts a test writes log each call to calls.log, and
 * Calls() returns those lines with every argument in brackets.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace netset.Tests
{
    public class FrameTests
    {
        [Fact]
        public void FrameListsTheColumnsAndEveryAdapterButLoopback()
        {
            Sandbox.Run(sandbox =>
            {
                MainWindow window = Sandbox.Open("data/start.xml", "usuk");
                ListView list = (ListView)Sandbox.Find(window.GetPfvRegion("FirstWindow"), "ListViewNet");
                // The header texts come from the layout for region usuk, and their order is the
                // order of the rows that NetworkSettingList builds.
                Assert.Equal(new[] { "Adapter", "Status", "IP Address", "Subnet Mask" }, list.Columns.Cast<ColumnHeader>().Select(c => c.Text));
                // The expected rows are built the way Load builds them: loopback is skipped, and
                // the status is "Up" only for OperationalStatus.Up and "Down" otherwise.
                var adapters = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                Assert.Equal(adapters.Select(n => n.Name + (n.OperationalStatus == OperationalStatus.Up ? " Up" : " Down")),
                    list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text));
            });
        }

        [Fact]
        public void ApplyRunsIpsetOnlyWithAnAdapterAndAWholeAddress()
        {
            Sandbox.Run(sandbox =>
            {
                // ipset.bat exits 0 and logs its arguments, so each run that starts shows up in
                // Calls().
                sandbox.Script("ipset.bat", 0);
                PfvRegion region = Sandbox.Open("data/start.xml", "usuk").GetPfvRegion("FirstWindow");
                ListView list = (ListView)Sandbox.Find(region, "ListViewNet");
                Button apply = (Button)Sandbox.Find(region, "ButtonApply");
                // The row is not selected, so this first click returns before anything runs.
                list.Items.Insert(0, new ListViewItem(new[] { "Local Area", "Up", "", "" }));
                apply.PerformClick();
                Assert.Empty(sandbox.Calls());

                list.Items[0].Selected = true;
                apply.PerformClick();
                // The address comes from Open's third argument and the mask from NetSetCustom's
                // default. The adapter name is quoted, so "Local Area" arrives as one argument.
                Assert.Equal(new[] { "ipset.bat [Local Area] [192.168.0.10] [255.255.255.0]" }, sandbox.Calls());

                list.Items.Insert(0, new ListViewItem("Local Area"));
                list.Items[0].Selected = true;
                // The mask box keeps its octets at even child indices, so index 6 is its last
                // octet. Emptying it makes UpdateData(false) give "", and the click then stops.
                Sandbox.Find(region, "TextBoxSubnetMask").Controls[6].Text = "";
                apply.PerformClick();
                // The log still holds only the earlier call.
                Assert.Single(sandbox.Calls());
            });
        }

        [Fact]
        public void StartAllowsTheProgramAndSetFirewallFollowsTheCheck()
        {
            Sandbox.Run(sandbox =>
            {
                // With fwchk.bat exiting 0, the program counts as not allowed, so opening the
                // layout goes on to fwset.bat.
                sandbox.Script("fwchk.bat", 0);
                sandbox.Script("fwset.bat", 0);
                sandbox.Script("fwdel.bat", 0);
                PfvRegion region = Sandbox.Open("data/start.xml", "usuk").GetPfvRegion("FirstWindow");
                // SetFirewall quotes the path, so the script gets it as one argument.
                string program = " [" + Application.ExecutablePath + "]";
                Assert.Equal(new[] { "fwchk.bat" + program, "fwset.bat" + program }, sandbox.Calls());

                // Exit code 1 now counts as allowed. SetFirewall(true) therefore only checks,
                // while SetFirewall(false) checks and then deletes. That adds three names to the
                // two from startup.
                sandbox.Script("fwchk.bat", 1);
                NetSetCustom frame = (NetSetCustom)Sandbox.Find(region, "NetSetFrame");
                frame.SetFirewall(true);
                frame.SetFirewall(false);
                Assert.Equal(new[] { "fwchk.bat", "fwset.bat", "fwchk.bat", "fwchk.bat", "fwdel.bat" },
                    sandbox.Calls().Select(c => c.Split(' ')[0]));
            });
        }

        [Fact]
        public void FirewallCheckReadsOnlyExitCodeZeroAsNotAllowed()
        {
            Sandbox.Run(sandbox =>
            {
                FirewallSetting firewall = new FirewallSetting();
                // No fwchk.bat exists yet, so CallBatch returns -1, and -1 counts as allowed.
                Assert.True(firewall.IsFirewallAllowedProgramSet("p"));
                sandbox.Script("fwchk.bat", 0);
                Assert.False(firewall.IsFirewallAllowedProgramSet("p"));
                sandbox.Script("fwchk.bat", 2);
                // Exit code 2 counts as allowed too, so only 0 means not set.
                Assert.True(firewall.IsFirewallAllowedProgramSet("p"));
            });
        }

        [Fact]
        public void IPTextBoxUpdatesBothWaysAndGivesEmptyForAPartialEntry()
        {
            Sandbox.Run(sandbox =>
            {
                IPTextBox box = new IPTextBox();
                box.IPAddress = "10.1.2.3";
                Assert.True(box.UpdateData(true));
                // UpdateData(true) splits IPAddress over seven children: four octets with dots
                // between them.
                Assert.Equal(new[] { "10", ".", "1", ".", "2", ".", "3" }, box.Controls.Cast<Control>().Select(c => c.Text));
                box.Controls[2].Text = "7";
                Assert.True(box.UpdateData(false));
                Assert.Equal("10.7.2.3", box.IPAddress);
                box.Controls[4].Text = "";
                box.UpdateData(false);
                // One empty octet empties the whole address, not just its part.
                Assert.Equal("", box.IPAddress);
                box.IPAddress = "10.1";
                Assert.False(box.UpdateData(true));
                box.Controls[4].Text = "5";
                Assert.True(box.UpdateData(false));
                Assert.Equal("10.1.5.3", box.IPAddress);
            });
        }

        [Fact]
        public void IPTextBoxClampsOctetsAndTheFirstOctetOfAnAddress()
        {
            Sandbox.Run(sandbox =>
            {
                IPTextBox mask = new IPTextBox();
                // In the default mode, an octet above 255 drops to 255 when it loses focus, and
                // text that is not a number becomes 0.
                Assert.Equal("255", Leave(mask, 0, "300"));
                Assert.Equal("0", Leave(mask, 0, "x"));
                IPTextBox address = new IPTextBox();
                address.IsIPAddressMode = true;
                // In address mode, the first octet is held between 1 and 223, so 0 becomes 1 and
                // 240 becomes 223.
                Assert.Equal("1", Leave(address, 0, "0"));
                Assert.Equal("223", Leave(address, 0, "240"));
                // The other octets keep the plain 0 to 255 range, even in address mode.
                Assert.Equal("0", Leave(address, 2, "0"));
                Assert.Equal("255", Leave(address, 6, "999"));
            });
        }

        /// <summary>
        /// Raises LostFocus on one octet by calling Control's protected OnLostFocus through
        /// reflection, then returns the text the box left there.
        /// </summary>
        private static string Leave(IPTextBox box, int index, string text)
        {
            Control octet = box.Controls[index];
            octet.Text = text;
            typeof(Control).GetMethod("OnLostFocus", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(octet, new object[] { EventArgs.Empty });
            return octet.Text;
        }
    }
}
