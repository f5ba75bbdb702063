using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace netset.Tests
{
    /// <summary>
    /// Runs a test on the UI thread with work/ as the working directory, so that the
    /// program's ../batch scripts are the ones that the test writes into batch/ beside it. Each
    /// script logs its name and its arguments, each in brackets, to calls.log.
    /// </summary>
    public class Sandbox
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "netset-" + Guid.NewGuid().ToString("N"));

        // Mono's WinForms serves one UI thread per process well, so every test runs on this one.
        private static readonly BlockingCollection<Action> UiThreadWork = StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        public static void Run(Action<Sandbox> body)
        {
            Exception failure = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            UiThreadWork.Add(() =>
            {
                Sandbox sandbox = new Sandbox();
                Directory.CreateDirectory(Path.Combine(sandbox.Root, "batch"));
                Directory.CreateDirectory(Path.Combine(sandbox.Root, "work"));
                Environment.CurrentDirectory = Path.Combine(sandbox.Root, "work");
                try
                {
                    body(sandbox);
                }
                catch (Exception e)
                {
                    failure = e;
                }
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    form.Dispose();
                }
                Environment.CurrentDirectory = Path.GetTempPath();
                Directory.Delete(sandbox.Root, true);
                done.Set();
            });
            done.Wait();
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        public void Script(string name, int exitCode, string body = "")
        {
            string path = Path.Combine(Root, "batch", name);
            File.WriteAllText(path, "#!/bin/sh\n(printf %s " + name + "; for a; do printf ' [%s]' \"$a\"; done; echo) >> ../calls.log\n" + body + "\nexit " + exitCode + "\n");
            Process.Start("chmod", "+x " + path).WaitForExit();
        }

        public string[] Calls()
        {
            string log = Path.Combine(Root, "calls.log");
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        /// <summary>Starts MainWindow as Program does, on a layout of the tests' data.</summary>
        public static MainWindow Open(string layout, string region)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, layout);
            MainWindow window = new MainWindow(new string[] { path, region, "192.168.0.10" });
            window.Show();
            return window;
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        /// <summary>Calls step from the message loop, as in a modal dialog, until it returns true.</summary>
        public static void WhenIdle(Func<bool> step)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (sender, e) =>
            {
                if (step())
                {
                    timer.Stop();
                }
            };
            timer.Start();
        }
    }
}
