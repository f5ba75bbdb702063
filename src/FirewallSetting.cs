/*
 * Checks, adds and removes a firewall program entry by running one of three batch files through
 * AppExec with the caller's argument, and passes back the batch call's integer result.
 */
using System;

namespace netset
{
    public class FirewallSetting
    {
        private int ExecBat(string cmdName)
        {
            // -1 is returned without running anything when the command name is empty.
            int nret = -1;
            if (cmdName != String.Empty)
            {
                AppExec exec = new AppExec();
                nret = exec.CallBatch(cmdName);
            }
            return nret;
        }
        private int ExecBat(string cmdName, string arg)
        {
            int nret = -1;
            if (cmdName != String.Empty)
            {
                AppExec exec = new AppExec();
                nret = exec.CallBatch(cmdName, arg);
            }
            return nret;
        }

        public bool IsFirewallAllowedProgramSet(string arg)
        {
            int nret = ExecBat(@"../batch/fwchk.bat", arg);
            // Any nonzero result from the check batch counts as set; only 0 means not set.
            return (nret == 0) ? false : true;
        }

        public int SetFirewallAllowedProgram(string arg)
        {
            return ExecBat(@"../batch/fwset.bat", arg);
        }

        public int DeleteFirewallAllowedProgram(string arg)
        {
            return ExecBat(@"../batch/fwdel.bat", arg);
        }
    }
}
