/*
 * Tests how buttons move between the regions of one MainWindow, using the layouts in data/.
 * Forward, failing and unmatched buttons are checked, along with an app-select chain that ends at
 * AppEndWindow, a repeatable cancel dialog, an error dialog followed by an install-cancel dialog,
 * a combo box that swaps list boxes, and the copy window. Regions that show as dialogs are
 * answered from a message-loop timer set up by Sandbox.WhenIdle, since the click that opens one
 * does not return until the dialog is answered.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace netset.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// Find needs exactly one control of that name anywhere under the region, or Single throws.
        /// </summary>
        private static void Click(MainWindow window, string windowName, string button)
        {
            ((Button)Sandbox.Find(window.GetPfvRegion(windowName), button)).PerformClick();
        }

        [Fact]
        public void EachButtonFollowsItsOwnNextAndAFailingCommandItsFail()
        {
            Sandbox.Run(sandbox =>
            {
                MainWindow window = Sandbox.Open("data/flow.xml", "usuk");
                // Forward shows only FwdWindow: both the start and back regions end up hidden.
                Click(window, "StartWindow", "Forward");
                Assert.True(window.GetPfvRegion("FwdWindow").Visible);
                Assert.False(window.GetPfvRegion("BackWindow").Visible);
                Assert.False(window.GetPfvRegion("StartWindow").Visible);

                window = Sandbox.Open("data/flow.xml", "usuk");
                // This test writes no scripts, and the Failing button ends at FailWindow, not
                // FwdWindow.
                Click(window, "StartWindow", "Failing");
                Assert.True(window.GetPfvRegion("FailWindow").Visible);
                Assert.False(window.GetPfvRegion("FwdWindow").Visible);

                window = Sandbox.Open("data/flow.xml", "usuk");
                // A button whose click leads nowhere leaves StartWindow showing.
                Click(window, "StartWindow", "Nowhere");
                Assert.True(window.GetPfvRegion("StartWindow").Visible);
            });
        }

        [Fact]
        public void AppSelectChainRunsTheCheckedCommandAndEndsAtAppEndWindow()
        {
            Sandbox.Run(sandbox =>
            {
                // Both scripts exit 0, so the only difference between them is which one gets
                // called.
                sandbox.Script("a.bat", 0);
                sandbox.Script("b.bat", 0);
                MainWindow window = Sandbox.Open("data/select.xml", "usuk");
                Click(window, "SelectWindow", "Go");
                Assert.True(window.GetPfvRegion("InstallA").Visible);

                PfvRegion end = window.GetPfvRegion("AppEndWindow");
                bool endShown = false;
                // AppEndWindow opens from inside the InstallA click, so this timer clicks Done
                // once the region is visible. Returning true stops the timer.
                Sandbox.WhenIdle(() =>
                {
                    if (end.Visible)
                    {
                        endShown = true;
                        Click(window, "AppEndWindow", "Done");
                    }
                    return endShown;
                });
                Click(window, "InstallA", "Go");
                // DoEvents lets any pending tick run before the asserts.
                Application.DoEvents();
                Assert.True(endShown);
                Assert.True(window.IsDisposed);
                Assert.False(window.GetPfvRegion("InstallB").Visible);
                // Only the checked command ran: b.bat and InstallB were never reached, and Done
                // closed the window.
                Assert.Equal(new[] { "a.bat" }, sandbox.Calls());
            });
        }

        [Fact]
        public void AppCancelWindowWaitsForItsButtonEachTimeAndTheWindowBehindWorksAgain()
        {
            Sandbox.Run(sandbox =>
            {
                MainWindow window = Sandbox.Open("data/flow.xml", "usuk");
                int clicks = 0;
                // Ok is clicked each time AppCancelWindow shows, and the timer stops after the
                // second click.
                Sandbox.WhenIdle(() =>
                {
                    if (window.GetPfvRegion("AppCancelWindow").Visible)
                    {
                        clicks++;
                        Click(window, "AppCancelWindow", "Ok");
                    }
                    return clicks == 2;
                });
                Click(window, "StartWindow", "Stop");
                // Each Stop returns only after its Ok, so two Stops make two clicks.
                Click(window, "StartWindow", "Stop");
                Assert.Equal(2, clicks);
                // Back still works after the dialogs, so the start region has not been left
                // blocked.
                Click(window, "StartWindow", "Back");
                Assert.True(window.GetPfvRegion("BackWindow").Visible);
            });
        }

        [Fact]
        public void OpenErrorDialogReturnsTheClickedInstCancelButton()
        {
            Sandbox.Run(sandbox =>
            {
                MainWindow window = Sandbox.Open("data/dialogs.xml", "usuk");
                Sandbox.WhenIdle(() =>
                {
                    // The error dialog is answered with Ok, then InstCancelWindow with Quit. Only
                    // Quit stops the timer.
                    foreach (string[] pick in new[] { new[] { "ErrorDialogWindow", "Ok" }, new[] { "InstCancelWindow", "Quit" } })
                    {
                        if (window.GetPfvRegion(pick[0]).Visible)
                        {
                            Click(window, pick[0], pick[1]);
                            return pick[1] == "Quit";
                        }
                    }
                    return false;
                });
                // Quit is expected to come back as 1. ComboWindow is enabled again once the
                // dialogs close.
                Assert.Equal(1, window.OpenErrorDialog());
                Assert.True(window.GetPfvRegion("ComboWindow").Enabled);
            });
        }

        [Fact]
        public void ComboAppSelShowsTheSelectedListBoxInThePanel()
        {
            Sandbox.Run(sandbox =>
            {
                PfvRegion region = Sandbox.Open("data/dialogs.xml", "usuk").GetPfvRegion("ComboWindow");
                ((ComboBox)Sandbox.Find(region, "ComboAppSel")).SelectedIndex = 1;
                // The panel is looked up by name among the region's direct children only.
                Control panel = region.Controls.Find("panel", false)[0];
                // Index 1 leaves exactly ListBoxs[1] as the panel's single child.
                Assert.Same(region.ListBoxs[1], panel.Controls.Cast<Control>().Single());
            });
        }

        [Fact]
        public void CopyRunsTheScriptPerFileStopsAtAMissingSourceAndHides()
        {
            Sandbox.Run(sandbox =>
            {
                // This copy.bat really copies its two arguments, so the target files appear in
                // work/.
                sandbox.Script("copy.bat", 0, "cp \"$1\" \"$2\"");
                PfvRegion region = Sandbox.Open("data/dialogs.xml", "usuk").GetPfvRegion("CopyWindow");
                // One source name has a space in it, which checks that each name reaches the
                // script as a single argument.
                File.WriteAllText("one file", "1");
                File.WriteAllText("two", "2");
                var files = new List<NetSetCopyList> {
                    new NetSetCopyList { Src = "one file", Dst = "one copy" },
                    new NetSetCopyList { Src = "two", Dst = "two.copy" } };
                // Every file copied, so Copy returns true and hides the region.
                Assert.True(new PfvCopyWindow(files, region, "../batch/copy.bat").Copy());
                Assert.Equal("2", File.ReadAllText("two.copy"));
                Assert.False(region.Visible);

                files.Insert(1, new NetSetCopyList { Src = "missing", Dst = "missing.copy" });
                files[2].Dst = "two.again";
                // The missing second source stops the run after the first file's call: the log
                // gains one more line for "one file" and none for "two.again".
                Assert.False(new PfvCopyWindow(files, region, "../batch/copy.bat").Copy());
                Assert.Equal(new[] { "copy.bat [one file] [one copy]", "copy.bat [two] [two.copy]", "copy.bat [one file] [one copy]" }, sandbox.Calls());
                Assert.False(region.Visible);
                // An empty list runs nothing, yet still returns true and hides the region.
                Assert.True(new PfvCopyWindow(new List<NetSetCopyList>(), region, "../batch/copy.bat").Copy());
                Assert.False(region.Visible);
            });
        }
    }
}
