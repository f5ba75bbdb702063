using System;
using System.Diagnostics;

namespace netset
{
    /// <summary>
    /// Runs a batch script, a path relative to the working directory such as ../batch/fwchk.bat,
    /// and waits for it to end.
    /// </summary>
    public class AppExec
    {
        public int CallBatch(string script)
        {
            return CallBatch(script, "");
        }

        /// <summary>
        /// Returns the script's exit code, or -1 when it can't be started: an empty name or a
        /// missing file. The file is started itself, not through a shell.
        /// </summary>
        public int CallBatch(string script, string arguments)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(script, arguments);
                info.UseShellExecute = false;
                using (Process process = Process.Start(info))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
