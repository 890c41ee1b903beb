using System;
using System.Diagnostics;

namespace Velvenor.ZenveVik.Management.Common.SysModule
{
    /// <summary>
    /// Runs the command lines of device events and jobs through the system shell.
    /// </summary>
    public static class CommandProcess
    {
        /// <summary>
        /// Runs the command and waits for it at most the timeout. A command still running then is
        /// killed and a TimeoutException is thrown; otherwise its exit code is returned.
        /// </summary>
        public static int Exec(string command, TimeSpan timeout)
        {
            if (string.IsNullOrEmpty(command))
            {
                throw new ArgumentException("command is null or empty");
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/c " + command,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using (var process = Process.Start(startInfo))
            {
                if (!process.WaitForExit((int)Math.Min(timeout.TotalMilliseconds, int.MaxValue)))
                {
                    process.Kill();
                    throw new TimeoutException(string.Format("Command '{0}' did not finish within '{1}'", command, timeout));
                }

                return process.ExitCode;
            }
        }
    }
}
