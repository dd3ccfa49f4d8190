using System;
using System.Diagnostics;
using System.Management;

namespace updater
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// Queries WMI for the parent process id. GetProcessById throws if no process with that id
        /// is running, for example when the parent has exited.
        /// </summary>
        public static Process Parent(this Process process)
        {
            var id = 0;

            using (var search = new ManagementObjectSearcher(
                $"SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {process.Id}")) {
                foreach (var result in search.Get())
                {
                    id = Convert.ToInt32(result["ParentProcessId"]);
                    break;
                }
            }

            return Process.GetProcessById(id);
        }
    }
}
