/*
 * Checks startup with data/start.xml and with a layout file that does not exist. It also covers
 * AppExec's exit codes.
 */
using System.Windows.Forms;
using Xunit;

namespace netset.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheFirstWindowsRegionWithItsControls()
        {
            Sandbox.Run(sandbox =>
            {
                MainWindow window = Sandbox.Open("data/start.xml", "usuk");
                PfvRegion region = window.GetPfvRegion("FirstWindow");
                Assert.True(region.Visible);
                // The region's text and the visibility of each control come from the layout file.
                Assert.Equal("Pick an adapter", Sandbox.Find(region, "Guide").Text);
                Assert.True(Sandbox.Find(region, "Shown").Visible);
                Assert.False(Sandbox.Find(region, "Hidden").Visible);
            });
        }

        [Fact]
        public void MissingLayoutClosesTheWindow()
        {
            Sandbox.Run(sandbox =>
            {
                MainWindow window = Sandbox.Open("data/none.xml", "usuk");
                // A layout file that is missing closes the window, so the Show call in Open leaves
                // it hidden.
                Assert.False(window.Visible);
            });
        }

        [Fact]
        public void AppExecReturnsTheExitCodeOrMinusOne()
        {
            Sandbox.Run(sandbox =>
            {
                sandbox.Script("three.bat", 3);
                AppExec exec = new AppExec();
                // The script exits 3, and the arguments "a b" reach it as two separate arguments.
                Assert.Equal(3, exec.CallBatch("../batch/three.bat", "a b"));
                Assert.Equal(new[] { "three.bat [a] [b]" }, sandbox.Calls());
                // A missing file and a null name both fail to start, and the catch turns either
                // into -1.
                Assert.Equal(-1, exec.CallBatch("../batch/missing.bat"));
                Assert.Equal(-1, exec.CallBatch(null));
            });
        }
    }
}
