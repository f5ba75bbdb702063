/*
 * Tests the shipped netset.xml. For each of three region keys, the NetworkSettingWindow region
 * shows a four-column adapter list. Next and Cancel close the window with exit codes 0 and -1, and
 * Detail runs open_pdf.bat with a PDF path that depends on the region.
 */
using System.Windows.Forms;
using Xunit;

namespace netset.Tests
{
    /// <summary>The shipped netset.xml, which the build copies beside the program.</summary>
    public class LayoutTests
    {
        [Theory]
        [InlineData("japan")]
        [InlineData("usuk")]
        [InlineData("asia")]
        public void ShippedLayoutShowsTheNetworkFrameForEachRegion(string region)
        {
            Sandbox.Run(sandbox =>
            {
                // Open resolves the layout against the test output directory, where the build
                // copies netset.xml.
                PfvRegion start = Sandbox.Open("netset.xml", region).GetPfvRegion("NetworkSettingWindow");
                Assert.True(start.Visible);
                Assert.Equal(4, ((ListView)Sandbox.Find(start, "ListViewNet")).Columns.Count);
            });
        }

        [Fact]
        public void NextClosesWithZeroAndCancelWithMinusOne()
        {
            Sandbox.Run(sandbox =>
            {
                MainWindow next = Sandbox.Open("netset.xml", "usuk");
                // ExitCode is first set to 5, so a 0 afterwards can only come from the Next click.
                next.ExitCode = 5;
                ((Button)Sandbox.Find(next.GetPfvRegion("NetworkSettingWindow"), "NextButton")).PerformClick();
                Assert.True(next.IsDisposed);
                Assert.Equal(0, next.ExitCode);

                MainWindow cancel = Sandbox.Open("netset.xml", "usuk");
                ((Button)Sandbox.Find(cancel.GetPfvRegion("NetworkSettingWindow"), "CancelButton")).PerformClick();
                Assert.True(cancel.IsDisposed);
                // Cancel also disposes the window, but it leaves -1, the value Main returns.
                Assert.Equal(-1, cancel.ExitCode);
            });
        }

        [Fact]
        public void DetailOpensTheJapaneseOrTheEnglishPdf()
        {
            Sandbox.Run(sandbox =>
            {
                sandbox.Script("open_pdf.bat", 0);
                foreach (string region in new[] { "japan", "usuk" })
                {
                    ((Button)Sandbox.Find(Sandbox.Open("netset.xml", region).GetPfvRegion("NetworkSettingWindow"), "DetailButton")).PerformClick();
                }
                // The loop opens japan first and usuk second, so the _jp path is logged before the
                // _en path.
                Assert.Equal(new[] {
                    "open_pdf.bat [../content/Confirming_Camera_System_IP_Address_jp.pdf]",
                    "open_pdf.bat [../content/Confirming_Camera_System_IP_Address_en.pdf]" }, sandbox.Calls());
            });
        }
    }
}
