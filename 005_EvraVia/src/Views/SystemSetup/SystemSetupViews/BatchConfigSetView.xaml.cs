/*
 * Runs the batch configuration page: the user picks a .bin file, imports it through a modal
 * dialog, or opens a modal export dialog. Choosing a file only fills the ImportSysInfosFile text
 * box. Importing re-checks that path and stores it in the shared static
 * DevConfigSetModule._CfgFileAboutToImport before the import dialog opens. Each handler sends
 * exceptions to ExceptionHelper.ExceptionParser rather than letting them escape the click event.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Concurrent;
using Microsoft.Win32;

using CynoNia;
using CynoNia.Defines;
using CyvaRia;

using EvraVia.ViewsModule;
using EvraVia.Views.SystemSetup.BatchConfigSet;
using DeviceUIModule = EvraVia.ViewsModule.DeviceUIModule;

using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
#pragma warning disable CA1031
#pragma warning disable CA1416
#pragma warning disable CA2211

namespace EvraVia.Views.SystemSetup.SystemSetupViews
{
    /// <summary>
    /// BatchConfigSetView.xaml 的交互逻辑
    /// </summary>
    public partial class BatchConfigSetView : UserControl
    {
        public BatchConfigSetView()
        {
            InitializeComponent();
        }

        private void HandleSelectRestoreFile(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bExisted = false;
                string sDstFileFullPath = "";
                // The call reports through its ref arguments whether an existing file was chosen
                // and that file's full path; if none was, the handler returns without touching the
                // text box.
                FilesManager.GetDstExistedFile(GlobalDefines._sChooseBinFile, ref bExisted, ref sDstFileFullPath);
                if (bExisted == false)
                    return;

                if (sDstFileFullPath.Contains(".bin") == false)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask,
                        LanguageDefines._objSelectAFile.ToString(), 0);
                    return;
                }
                ImportSysInfosFile.Text = sDstFileFullPath;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        private void HandleClickImportBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                string sFileName = ImportSysInfosFile.Text;
                // The text box can hold any text, so both emptiness and existence on disk are
                // checked again here.
                if (StringHelper.IsEmpty(ref sFileName) == true || File.Exists(ImportSysInfosFile.Text) == false)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask,
                        LanguageDefines._objSelectAFile.ToString(), 0);
                    return;
                }

                // The path goes into the static field before the dialog is created, and it keeps
                // that value after the dialog closes.
                DeviceUIModule.DevConfigSetModule._CfgFileAboutToImport = ImportSysInfosFile.Text;

                BatchCfgImportView win = new BatchCfgImportView();
                // ShowDialog blocks this handler until the import window closes.
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleClickBackupBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                BatchCfgExportView win = new BatchCfgExportView();
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}
