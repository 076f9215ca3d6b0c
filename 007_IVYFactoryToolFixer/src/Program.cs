namespace IVYFactoryToolFixer
{
    using CynoNia.Model.Wins;
    using IVYFactoryToolFixer.Models;
    using System;
    using System.IO;

    internal class Program
    {
        private static void Main(string[] args)
        {
            try
            {
                bool bIsAgent = true;
                // The marker sits beside the program (FilesManager writes it into IVYFixer and
                // starts the fixer without changing the working directory).
                string csCheckReferFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Is_VMS");
                string csVMSName = string.Empty;
                if (System.IO.File.Exists(csCheckReferFilePath))
                {
                    bIsAgent = false;
                    // The file text, with surrounding whitespace and newlines trimmed, becomes
                    // the VMS process name used by the kill and config lookup.
                    csVMSName = System.IO.File.ReadAllText(csCheckReferFilePath).Trim();
                }
                if (bIsAgent)
                {
                    IVYFixerHelper.EnsureIVYAgentServiceConfigs();
                    IVYFixerHelper.EnsureIVYFactoryToolConfigs();
                }
                else
                {
                    IVYFixerHelper.EnsureEvraViaConfigs(csVMSName);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}
