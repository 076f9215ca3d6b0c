/*
 * Checks the shared helper library through xunit facts: the log writer, three task dispatchers,
 * the local setting store, version comparison, the install config merge, week-of-month dates, zone
 * offset parsing, JSON post bodies, the cloud AES pair and HTTP calls to a local listener. Each
 * fact builds its own inputs, and temporary files or folders get unique GUID names that are
 * removed in finally blocks. Facts that run work on other threads wait on events with 15000 ms
 * limits, so a stuck dispatcher fails the fact instead of hanging the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CynoNia.Defines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using Xunit;

namespace VMS.Tests.CynoNiaJobs
{
    public class CynoNiaJobsTests
    {
        [Fact]
        public void LogLineWrittenByLogHelperLandsInLogFile()
        {
            // A fresh GUID marker means no earlier log line can satisfy the search.
            string sMarker = "log-check-" + Guid.NewGuid().ToString("N");
            LogHelper.WriteLog(sMarker);

            // Every *.log file in the Log folder is scanned, so the fact does not depend on which
            // file name the helper picks.
            string sLogDir = Path.Combine(GlobalDefines._sAppPath, "Log");
            Assert.Contains(Directory.GetFiles(sLogDir, "*.log"), sFile => File.ReadAllText(sFile).Contains(sMarker));
        }

        [Fact]
        public void QueuedTaskRunsOnTaskQueueDispatcher()
        {
            var objDispatcher = new TaskQueueDispatcher(false, true, false);
            var objRan = new ManualResetEventSlim(false);
            int nRanWorkType = -1;

            // The job runs on another thread; it stores the work type it is handed, and 7 must
            // come through unchanged.
            Assert.True(objDispatcher.HandleTaskQueuePatcher(7, (ct, nWorkType) => { nRanWorkType = nWorkType; objRan.Set(); return 0; }));

            Assert.True(objRan.Wait(15000));
            Assert.Equal(7, nRanWorkType);
            // Reached only if the assertions pass; a failed assertion skips it.
            objDispatcher.SetTaskOwnerDisposed();
        }

        [Fact]
        public void NewerTaskReplacesOlderOnTaskUniqueDispatcher()
        {
            var objOlderStarted = new ManualResetEventSlim(false);
            var objOlderCancelled = new ManualResetEventSlim(false);
            var objNewerRan = new ManualResetEventSlim(false);
            bool bNewerCancelled = true;

            // The older job signals that it started and then blocks on its token's wait handle;
            // only a cancellation, not the 15 s timeout, sets objOlderCancelled.
            Assert.True(TaskUniqueDispatcher.HandleTaskPatcherInPool(DeviceSetupMenu.CameraName, (ct, nMenu) =>
            {
                objOlderStarted.Set();
                if (ct.WaitHandle.WaitOne(15000))
                {
                    objOlderCancelled.Set();
                }
                return 0;
            }));
            Assert.True(objOlderStarted.Wait(15000));

            // The same key, CameraName, is submitted again while the older job is still blocked.
            Assert.True(TaskUniqueDispatcher.HandleTaskPatcherInPool(DeviceSetupMenu.CameraName, (ct, nMenu) =>
            {
                bNewerCancelled = ct.IsCancellationRequested;
                objNewerRan.Set();
                return 0;
            }));

            // A second job for one key must cancel the running one and itself run with an
            // uncancelled token.
            Assert.True(objOlderCancelled.Wait(15000));
            Assert.True(objNewerRan.Wait(15000));
            Assert.False(bNewerCancelled);
        }

        [Fact]
        public void OlderTaskQueuedBeforeItStartsIsStillCancelled()
        {
            // Both jobs are queued on a one-at-a-time scheduler, so neither starts before the second call.
            var objPair = new ConcurrentExclusiveSchedulerPair();
            // The count reaches zero only after both jobs have run, in either order.
            var objBothRan = new CountdownEvent(2);
            // The flags start at the opposite of the expected values, so each assertion passes
            // only if its job really ran and recorded its token.
            bool bOlderCancelled = false;
            bool bNewerCancelled = true;

            Task.Factory.StartNew(() =>
            {
                TaskUniqueDispatcher.HandleTaskPatcherInPool(DeviceSetupMenu.DeviceTime, (ct, nMenu) => { bOlderCancelled = ct.IsCancellationRequested; objBothRan.Signal(); return 0; });
                TaskUniqueDispatcher.HandleTaskPatcherInPool(DeviceSetupMenu.DeviceTime, (ct, nMenu) => { bNewerCancelled = ct.IsCancellationRequested; objBothRan.Signal(); return 0; });
            }, CancellationToken.None, TaskCreationOptions.None, objPair.ExclusiveScheduler).Wait();

            Assert.True(objBothRan.Wait(15000));
            // The older job still runs, since it signals the countdown, but it sees a cancelled
            // token.
            Assert.True(bOlderCancelled);
            Assert.False(bNewerCancelled);
        }

        [Fact]
        public void GuardKeepsNewerCommonJobRunningWhenOlderEnds()
        {
            var objDispatcher = new TaskBaseDispatcher(true);
            var objOlderGate = new ManualResetEventSlim(false);
            var objNewerStarted = new ManualResetEventSlim(false);
            bool bNewerCancelled = true;

            // The older job holds until objOlderGate is set.
            objDispatcher.HandleTaskManagePatcher(ct => { objOlderGate.Wait(15000); return 0; });
            // Give the guard time to take up the older job.
            Thread.Sleep(1500);
            objDispatcher.HandleTaskManagePatcher(ct =>
            {
                objNewerStarted.Set();
                // WaitOne returns true only if the token is cancelled within 3 s, so false means
                // the newer job finished its full wait uncancelled.
                bNewerCancelled = ct.WaitHandle.WaitOne(3000);
                return 0;
            });
            Assert.True(objNewerStarted.Wait(15000));

            // Ending the older job must not clear the newer one: one second later the newer job is
            // still in its 3 s wait, so the dispatcher must still report handling.
            objOlderGate.Set();
            Thread.Sleep(1000);
            Assert.True(objDispatcher.GetIfThreadHandling());
            // The result is not asserted; this only gives the newer job time to finish before its
            // flag is read.
            SpinWait.SpinUntil(() => !objDispatcher.GetIfThreadHandling(), 15000);
            Assert.False(bNewerCancelled);
            objDispatcher.SetTaskOwnerDisposed();
        }

        [Fact]
        public void LocalSettingIsReadBackAfterStoreRestart()
        {
            // The temporary path ends in .exe.config like a real application config file and is
            // deleted afterwards.
            string sConfigFile = Path.Combine(Path.GetTempPath(), "vms-cfg-" + Guid.NewGuid().ToString("N") + ".exe.config");
            string sOldConfigFile = ConfigHelper._ConfigFilePath;
            try
            {
                ConfigHelper._ConfigFilePath = sConfigFile;
                // Writing through the setter stores 45 in the file at sConfigFile.
                LocalConfigHelper._LiveCruiseTime = 45;

                // Restart: forget the cached value and reopen the store from its file.
                GlobalDefines._nLiveCruiseTimeOut = 0;
                ConfigHelper._ConfigFilePath = sConfigFile;

                // With the cached value zeroed, 45 can only come from the reopened file.
                Assert.Equal(45, LocalConfigHelper._LiveCruiseTime);
            }
            finally
            {
                // The path is restored before the file is deleted.
                ConfigHelper._ConfigFilePath = sOldConfigFile;
                File.Delete(sConfigFile);
            }
        }

        [Fact]
        public void HigherVersionWithFewerPartsComparesHigher()
        {
            // As the NVR menu checks compare a firmware with "6.1.35.140000".
            Assert.Equal(1, StringHelper.CompareVersion("7.0", "6.1.35.140000", '.'));
        }

        [Fact]
        public void InstallMergeReplacesRuntimeSectionPlacedBeforeStartup()
        {
            string sRoot = Path.Combine(Path.GetTempPath(), "vms-merge-" + Guid.NewGuid().ToString("N"));
            string sInstallDir = Path.Combine(sRoot, "install");
            Directory.CreateDirectory(sInstallDir);
            // The install copy has startup first and a runtime section holding <new/>.
            File.WriteAllText(Path.Combine(sInstallDir, "VMSClient.exe.config"),
                "<?xml version=\"1.0\"?><configuration><startup><supportedRuntime version=\"v4.0\"/></startup><runtime><new/></runtime></configuration>");
            string sConfig = Path.Combine(sRoot, "VMSClient.exe.config");
            // The current config has runtime before startup and holds <old/>.
            File.WriteAllText(sConfig,
                "<?xml version=\"1.0\"?><configuration><runtime><old/></runtime><startup><supportedRuntime version=\"v4.0\"/></startup></configuration>");
            try
            {
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentVMS(Path.Combine(sRoot, "install.log"), sRoot, "VMSClient.exe", true);

                string sMerged = File.ReadAllText(sConfig);
                // The runtime content is replaced by the install's, while the current file's
                // section order and its startup section stay as they were.
                Assert.Equal("<?xml version=\"1.0\"?><configuration><runtime><new/></runtime><startup><supportedRuntime version=\"v4.0\"/></startup></configuration>", sMerged);
            }
            finally
            {
                // The recursive delete removes both configs and the install log.
                Directory.Delete(sRoot, true);
            }
        }

        [Fact]
        public void WeekdayOfSecondWeekRowIsThatWeekday()
        {
            // May 2024 starts on a Wednesday; its second Sunday-based row runs 5 to 11 May.
            TimeHelper.GetDateTime(2024, 5, 2, (int)DayOfWeek.Wednesday, out DateTime objTime);

            // Row one is 1 to 4 May (Wednesday to Saturday) and row two is 5 to 11 May, whose
            // Wednesday is the 8th.
            Assert.Equal(new DateTime(2024, 5, 8), objTime);
        }

        [Fact]
        public void WeekdayBeforeFirstDayIsFirstSuchWeekdayOfMonth()
        {
            // May 2024 starts on a Wednesday; its first Sunday is the 5th and its second the 12th.
            TimeHelper.GetDateTime(2024, 5, 1, (int)DayOfWeek.Sunday, out DateTime objFirst);
            TimeHelper.GetDateTime(2024, 5, 2, (int)DayOfWeek.Sunday, out DateTime objSecond);

            // Week 1 gives the 5th, not a Sunday in late April, and week 2 is seven days later.
            Assert.Equal(new DateTime(2024, 5, 5), objFirst);
            Assert.Equal(new DateTime(2024, 5, 12), objSecond);
        }

        [Fact]
        public void FifthWeekIsLastSuchWeekdayOfMonth()
        {
            // May 2024 has four Saturdays, the last on the 25th; September 2024 ends on Monday the 30th.
            TimeHelper.GetDateTime(2024, 5, 5, (int)DayOfWeek.Saturday, out DateTime objMay);
            // September 2024 has five Mondays (2, 9, 16, 23, 30), so week 5 is the 30th.
            TimeHelper.GetDateTime(2024, 9, 5, (int)DayOfWeek.Monday, out DateTime objSeptember);

            // May has only four Saturdays, so week 5 gives the last of them rather than a date in
            // June.
            Assert.Equal(new DateTime(2024, 5, 25), objMay);
            Assert.Equal(new DateTime(2024, 9, 30), objSeptember);
        }

        [Fact]
        public void NegativeZoneOffsetMinutesTakeHoursSign()
        {
            // The leading minus applies to the minutes too: "-3:30" is minus 3 h 30 min, not -3 h
            // plus 30 min.
            Assert.Equal(new TimeSpan(-3, -30, 0), TimeHelper.ParseTimeZone("-3:30"));
            // With zero hours there is no hour sign to carry, yet the minutes must still come out
            // negative.
            Assert.Equal(new TimeSpan(0, -30, 0), TimeHelper.ParseTimeZone("-0:30"));
        }

        [Fact]
        public void JsonPostValueWithQuoteAndBackslashStaysThatValue()
        {
            // The path value is C:\Rec\"Front" and holds both a backslash and a quote.
            var dicParams = new Dictionary<string, string> { { "name", "cam" }, { "path", "C:\\Rec\\\"Front\"" } };

            byte[] byteBody = StringHelper.FormatPostParameters(dicParams, Encoding.UTF8, "application/json");

            // In the JSON, each backslash becomes \\ and each quote \", and the keys stay in
            // insertion order.
            Assert.Equal("{\"name\":\"cam\",\"path\":\"C:\\\\Rec\\\\\\\"Front\\\"\"}", Encoding.UTF8.GetString(byteBody));
        }

        [Fact]
        public void CloudRuleEncryptDecryptRoundTrips()
        {
            byte[] byteOriginal = Encoding.UTF8.GetBytes("{\"uid\":\"TEST000001\",\"mac\":\"AA:BB:CC\"}");
            // The input is passed by ref, so the untouched original is kept as a separate copy for
            // comparison.
            byte[] byteInput = (byte[])byteOriginal.Clone();

            byte[] byteEncrypted = AESHelper.EncryptAsCloudRule(ref byteInput, "test-key-0123");
            Assert.NotNull(byteEncrypted);
            Assert.NotEqual(byteOriginal, byteEncrypted);

            // Decryption with the same key must report success and give back the original bytes.
            Assert.True(AESHelper.DecryptAsCloudRule(ref byteEncrypted, "test-key-0123", out byte[] byteDecrypted));
            Assert.Equal(byteOriginal, byteDecrypted);
        }

        [Fact]
        public void HttpWebSockHelperGetsAndPostsToLocalListener()
        {
            // Port 0 lets the OS choose a free port; it is read, then released for HttpListener to
            // bind.
            var objPortFinder = new TcpListener(IPAddress.Loopback, 0);
            objPortFinder.Start();
            int nPort = ((IPEndPoint)objPortFinder.LocalEndpoint).Port;
            objPortFinder.Stop();
            string sUrl = "http://127.0.0.1:" + nPort + "/api/";

            var objListener = new HttpListener();
            objListener.Prefixes.Add(sUrl);
            objListener.Start();
            var listRequests = new List<string>();
            // The server answers exactly two requests; it records the method, query and body of
            // each and replies with JSON echoing the method.
            Task objServer = Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext objContext = objListener.GetContext();
                    string sBody = new StreamReader(objContext.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    string sLine = objContext.Request.HttpMethod + " " + objContext.Request.Url.Query + " " + sBody;
                    // The server thread writes to the list, so it is locked.
                    lock (listRequests) { listRequests.Add(sLine); }
                    byte[] byteReply = Encoding.UTF8.GetBytes("{\"echo\":\"" + objContext.Request.HttpMethod + "\"}");
                    objContext.Response.ContentType = "application/json";
                    objContext.Response.OutputStream.Write(byteReply, 0, byteReply.Length);
                    objContext.Response.Close();
                }
            });
            try
            {
                // The dictionary parameter is expected to arrive in the query string as id=42.
                string sGet = HttpWebSockHelper.HttpRequestContent(false, HttpRequestType.GET, sUrl, null,
                    new Dictionary<string, string> { { "id", "42" } }, Encoding.UTF8, null, out Exception objGetEx, out string sGetErr);
                string sPost = HttpWebSockHelper.PostHttpRequestByJsonBody(false, HttpRequestType.POST, sUrl, "{\"name\":\"cam\"}",
                    null, Encoding.UTF8, out Exception objPostEx, out string sPostErr);

                // Waiting for the server ensures both requests are recorded before the list is
                // checked.
                Assert.True(objServer.Wait(15000));
                Assert.Null(objGetEx);
                Assert.Null(objPostEx);
                Assert.Equal("{\"echo\":\"GET\"}", sGet);
                Assert.Equal("{\"echo\":\"POST\"}", sPost);
                Assert.Contains(listRequests, s => s.StartsWith("GET ") && s.Contains("id=42"));
                Assert.Contains(listRequests, s => s.StartsWith("POST ") && s.Contains("{\"name\":\"cam\"}"));
            }
            finally
            {
                // Stopped in finally so the prefix is released even when an assertion fails.
                objListener.Stop();
            }
        }
    }
}
