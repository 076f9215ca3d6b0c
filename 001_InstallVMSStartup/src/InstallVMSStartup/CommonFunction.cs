/*
 * Runs one command line through a hidden cmd.exe by writing it to the shell's standard input, and
 * returns what the shell printed to standard output; error output is not returned.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace InstallVMSStartup
{
    class CommonFunction
    {
        /// <summary>
        ///   run cmd function
        /// </summary>
        public static string RunCMDCommand(string cmd)
        {
            string output;
            string exe = "cmd.exe";
            // Trailing '&' characters are trimmed and "&exit" is appended, so cmd runs the command
            // and then quits; e.g. "dir &" becomes "dir&exit". Without the exit, cmd would keep
            // waiting for input and ReadToEnd would not return.
            cmd = cmd.Trim().TrimEnd('&') + "&exit";

            using (var p = new Process())
            {
                try
                {
                    p.StartInfo.FileName = exe;
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardInput = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.Verb = "runas";

                    p.Start();
                    p.BeginErrorReadLine();
                    p.StandardInput.WriteLine(cmd);
                    p.StandardInput.AutoFlush = true;

                    // Standard output is read to the end before WaitForExit, so a full pipe cannot
                    // block cmd.exe. Standard error is drained asynchronously and discarded.
                    output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    p.Close();
                }
                catch (Exception)
                {
                    // Any failure yields an empty string, the same result as a command that
                    // printed nothing.
                    output = string.Empty;
                }
            }

            return output;
        }
    }
}
