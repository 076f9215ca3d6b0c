/*
 * Installs, starts, stops and removes a Windows service whose executable sits in the app folder.
 * AssemblyInstaller registers and unregisters the service, and ServiceController changes its
 * state. InstallNStartSrv reinstalls and then starts the service on the calling thread.
 * StopNUninstallSrv hands the stop-and-remove work to a lazily created TaskUniqueDispatcher and
 * drops the request while that dispatcher reports it is still handling. Every method catches its
 * own exceptions and passes them to ExceptionHelper.ExceptionParser instead of throwing, so
 * callers see only a bool, an int or nothing.
 */
namespace CynoNia.Model.VMSHelper;

using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Threading;

public class VMSServerHelper
{
    private static readonly string _sServiceName;
    private static readonly string _sServiceFullPath;
    /// <summary>
    /// Created on the first StopNUninstallSrv call and reused afterwards; HandleUninstallSrvSync
    /// clears its handling flag when each run ends.
    /// </summary>
    private static TaskUniqueDispatcher? _objUninstallTask;

    /// <summary>
    /// The fields get defaults before the try, so if building the path throws, the service path
    /// stays empty rather than unset.
    /// </summary>
    static VMSServerHelper()
    {
        _sServiceName = "VMSServer";
        _sServiceFullPath = string.Empty;
        _objUninstallTask = null;

        try
        {
            // The executable name is joined straight onto GlobalDefines._sAppPath with no
            // separator added, so that folder string has to end with one.
            _sServiceFullPath = GlobalDefines._sAppPath + _sServiceName + ".exe";
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
    }    

    /// <summary>
    /// The result comes from HandleStartSrv alone; the bool from HandleInstallSrv is not read. An
    /// install that leaves no service therefore shows up here as false from the start step.
    /// </summary>
    public static bool InstallNStartSrv()
    {
        var bRes = false;
        try
        {                                   
            HandleInstallSrv();
            bRes = HandleStartSrv();
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return bRes;
    }

    public static void StopNUninstallSrv()
    {
        try
        {
            // The ??= keeps every later call on the same dispatcher, so its handling flag can be
            // checked across calls.
            _objUninstallTask ??= new TaskUniqueDispatcher(false, false, false);
            // A request that arrives while an uninstall is still being handled is dropped, not
            // queued.
            if(_objUninstallTask.GetIfThreadHandling())
            {
                return;
            }
            _objUninstallTask.HandleTaskManagePatcher(HandleUninstallSrvSync);
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        
        return;
    }

    /// <summary>
    /// Work item for the dispatcher. It returns 0 once HandleUninstallSrv returns and 1 only if it
    /// throws. The bool that HandleUninstallSrv returns is not inspected, so 0 means the call
    /// completed, not that the service is gone.
    /// </summary>
    private static int HandleUninstallSrvSync(CancellationToken arg)
    {
        var nRes = 1;
        try
        {            
            HandleUninstallSrv();
            nRes = 0;
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        finally
        {
            // The finally resets the dispatcher's handling flag even after an error; without it,
            // every later StopNUninstallSrv would see the dispatcher as busy and return at once.
            try
            {
                _objUninstallTask?.SetThreadQuitHandling(false);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, e);
            }
        }
        return nRes;
    }

    /// <summary>
    /// An existing service is uninstalled first, so the install always registers the current
    /// executable under the service name.
    /// </summary>
    private static bool HandleInstallSrv()
    {
        bool bRes = true;
        try
        {
            if (IsServiceExisted(_sServiceName))
            {
                UninstallService(_sServiceFullPath);
            }

            bRes = InstallService(_sServiceFullPath);
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }        
        return bRes;
    }
    /// <summary>
    /// A missing service counts as already uninstalled and returns true. Otherwise the service is
    /// stopped before removal. ServiceStop's result is not checked, so removal is attempted even if
    /// stopping failed.
    /// </summary>
    private static bool HandleUninstallSrv()
    {
        bool bRes = false;
        try
        {
            if (!IsServiceExisted(_sServiceName))
            {
                bRes = true;
            }
            else
            {
                ServiceStop(_sServiceName);
                bRes = UninstallService(_sServiceFullPath);
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return bRes;
    }
    /// <summary>
    /// Returns false when the service does not exist, since there is nothing to start.
    /// </summary>
    private static bool HandleStartSrv()
    {
        bool bRes = false;
        try
        {
            if(IsServiceExisted(_sServiceName))
            {
                bRes = ServiceStart(_sServiceName);
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return bRes;
    }
    private static bool HandleStopSrv()
    {
        bool bRes = false;
        try
        {
            if (!IsServiceExisted(_sServiceName))
            {
                bRes = true;
            }
            else
            {
                bRes = ServiceStop(_sServiceName);             
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return bRes;
    }

    /// <summary>
    /// Runs the installer classes inside the service executable. Install and Commit share one
    /// savedState dictionary because Commit reads what Install recorded in it.
    /// </summary>
    private static bool InstallService(string serviceFilePath)
    {
        var res = false;
        try
        {
            using (var Installer = new AssemblyInstaller())
            {
                Installer.UseNewContext = true;
                Installer.Path = serviceFilePath;
                IDictionary savedState = new Hashtable();
                Installer.Install(savedState);
                Installer.Commit(savedState);
                res = true;
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return res;
    }

    private static bool UninstallService(string serviceFilePath)
    {
        var res = false;       
        try
        {
            using (var Installer = new AssemblyInstaller())
            {
                Installer.UseNewContext = true;
                Installer.Path = serviceFilePath;
                Installer.Uninstall(null);
                res = true;
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return res;
    }

    private static bool ServiceStart(string sServiceName)
    {
        bool bRes = false;
        try
        {
            using (var pService = new ServiceController(sServiceName))
            {
                // Start is issued only from Stopped. Any other status, such as StartPending or
                // Running, is reported as success. Start itself does not wait for the service to
                // reach Running.
                if (pService.Status == ServiceControllerStatus.Stopped)
                {
                    pService.Start();                    
                }
                bRes = true;
            }                                                           
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return bRes;
    }

    private static bool ServiceStop(string sServiceName)
    {
        bool bRes = false;
        try
        {
            using (var pService = new ServiceController(sServiceName))
            {
                // As with start, Stop is sent only when the status is Running. Pending states
                // count as success, and the call does not wait for Stopped.
                if (pService.Status == ServiceControllerStatus.Running)
                {
                    pService.Stop();
                }
                bRes = true;
            }                                                                       
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return bRes;
    }

    private static bool IsServiceExisted(string sServiceName)
    {        
        try
        {
            // Scans every installed service and compares names with StringHelper.Compare, passing
            // true as its third argument. An exception while listing services makes the service
            // count as absent.
            foreach (var srv in ServiceController.GetServices())
            {
                if (StringHelper.Compare(srv.ServiceName, sServiceName, true))
                {
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            ExceptionHelper.ExceptionParser(false, e);
        }
        return false;
    }
}
