/*
 * Static helpers that share no state: one resolves a process's owning user name through WMI, one
 * kills same-named processes outside session 0 and the current user session, and one reports
 * whether a path names an existing file or directory.
 */
using System;
using System.Management;
using System.Diagnostics;
using System.Security.Principal;
using System.ServiceProcess;
using System.Security.AccessControl;
using System.IO;

namespace LCService.Common
{
    public static class UserUtils
    {
        public static string GetProcessUserName(int pID)
        {
            string retVal = null;
            SelectQuery sq = new SelectQuery("Select * from Win32_Process WHERE processID=" + pID);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(sq);
            try
            {
                // Only the first matching process is used: GetOwner is invoked on it and its User
                // output is returned.
                foreach (ManagementObject mo in searcher.Get())
                {
                    ManagementBaseObject inPar = null;
                    ManagementBaseObject outPar = null;
                    inPar = mo.GetMethodParameters("GetOwner");
                    outPar = mo.InvokeMethod("GetOwner", inPar, null);
                    retVal = outPar["User"].ToString();
                    break;
                }
            }
            catch (Exception)
            {
                // Any WMI failure gives an empty string, while no matching process leaves null.
                retVal = "";
            }
            return retVal;
        }

        public static void KillOtherSessionProcess(string name)
        {
            Process[] procs = System.Diagnostics.Process.GetProcessesByName(name);
            foreach (Process item in procs)
            {
                // Session 0 processes are never killed.
                if (item.SessionId != 0)
                {
                    uint currentSessionId = ProcessEx.GetCurrentUserSession();
                    // MaxValue means no current user session, so that process is skipped rather
                    // than killed.
                    if (currentSessionId == UInt32.MaxValue) { continue; }
                    if (item.SessionId != currentSessionId)
                    {
                        item.Kill();
                    }
                }
            }
        }

        public static bool IsPathExists(string path)
        {
            if (File.Exists(path)) { return true; }
            if (Directory.Exists(path)) { return true; }
            return false;
        }


    }
}
