/*
 * Tests WeltaRia's factory database helpers. They export a queue of UIDTA rows to a GB2312 CSV and
 * read it back with CsvHelper, check that an export path without an extension is refused, and
 * check that an upper-case SELECT gets a row limit. They also check the toolbar-type tests in
 * IVYPublisherDefines and send a UIDTA query through a local agent on loopback. Tests that change
 * static settings (login type, toolbar type, config file path) save them first and restore them in
 * finally, because later tests read the same statics.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CsvHelper;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using WeltaRia;
using WeltaRia.DatabaseHelper;
using WeltaRia.Defines;
using WeltaRia.FactoryTable;
using Xunit;

namespace VMS.Tests.WeltaRia
{
    public class FactoryDatabaseTests
    {
        [Fact]
        public void ExportedUidtaRowReadsBackFromGb2312Csv()
        {
            // The random subfolder does not exist beforehand, so a true result and a readable file
            // mean the export created the folder itself.
            string sFile = Path.Combine(Path.GetTempPath(), "weltaria-" + Guid.NewGuid().ToString("N"), "uidta.csv");
            ConcurrentQueue<UIDTATableValue> queueRows = new ConcurrentQueue<UIDTATableValue>();
            queueRows.Enqueue(new UIDTATableValue { _sTA001Value = "SN0001", _sTA002Value = "A1B2C3D4E5F6", _sTA009Value = "机型C30" });

            Assert.True(IVYFactoryDatabaseHelper.HandleExportDataTableToFile(FactoryTableType.UIDTA, ref queueRows, sFile, out string sError), sError);

            // Reading back with GB2312 checks that the Chinese text in TA009 survives the export's
            // encoding.
            using (StreamReader objReader = new StreamReader(sFile, Encoding.GetEncoding("GB2312")))
            using (CsvReader objCsv = new CsvReader(objReader, CultureInfo.CurrentCulture))
            {
                // One queued row must give exactly one record, so the first CSV line must be read
                // as a header and not as data.
                UIDTACsvHeaderValue objRow = Assert.Single(objCsv.GetRecords<UIDTACsvHeaderValue>());
                Assert.Equal("SN0001", objRow.TA001);
                Assert.Equal("A1B2C3D4E5F6", objRow.TA002);
                Assert.Equal("机型C30", objRow.TA009);
            }
        }

        [Fact]
        public void ExportToPathWithoutExtensionIsRefused()
        {
            ConcurrentQueue<UIDTATableValue> queueRows = new ConcurrentQueue<UIDTATableValue>();
            // The path has no extension, so the export returns false, names the path in its error,
            // and leaves no file behind.
            string sFile = Path.Combine(Path.GetTempPath(), "weltaria-" + Guid.NewGuid().ToString("N"));

            Assert.False(IVYFactoryDatabaseHelper.HandleExportDataTableToFile(FactoryTableType.UIDTA, ref queueRows, sFile, out string sError));
            Assert.Contains(sFile, sError);
            Assert.False(File.Exists(sFile));
        }

        [Fact]
        public void UpperCaseQueryGetsTheRowLimit()
        {
            // Arguments are a flag, the SQL passed by ref, and a second flag; the private method
            // rewrites element 1 in place. "SELECT * FROM UIDTA" becomes "select Top 5000 *  FROM
            // UIDTA": only the keyword is lower-cased, and a double space is left before FROM.
            object[] arrArgs = { false, "SELECT * FROM UIDTA", false };
            Assert.True((bool)typeof(OledbFunctions).GetMethod("CheckNTranslateOLEDBSql", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, arrArgs));
            Assert.Equal("select Top 5000 *  FROM UIDTA", arrArgs[1]);
        }

        [Fact]
        public void AgeingToolbarIsAnAgeingToolAndTheDefaultAPublishTestTool()
        {
            // These statics are shared with other tests, so they are restored in finally.
            FactoryLoginType nSavedLoginType = GlobalDefines._nFactoryLoginType;
            FactoryToolBarType nSavedToolBarType = IVYPublisherDefines._nFactoryToolBarType;
            try
            {
                GlobalDefines._nFactoryLoginType = FactoryLoginType.IVYClient;
                IVYPublisherDefines._nFactoryToolBarType = FactoryToolBarType.Aging;
                Assert.True(IVYPublisherDefines.IsAgeingTool(false));
                Assert.False(IVYPublisherDefines.IsPublishTestTool());

                // With TotalButtons both answers flip: the toolbar is no longer an ageing tool and
                // reads as a publish test tool.
                IVYPublisherDefines._nFactoryToolBarType = FactoryToolBarType.TotalButtons;
                Assert.False(IVYPublisherDefines.IsAgeingTool(false));
                Assert.True(IVYPublisherDefines.IsPublishTestTool());
            }
            finally
            {
                GlobalDefines._nFactoryLoginType = nSavedLoginType;
                IVYPublisherDefines._nFactoryToolBarType = nSavedToolBarType;
            }
        }

        [Fact]
        public void QueryReachesAgentServiceWithSqlAndPcMac()
        {
            // This machine is the agent, the main one too (the caller's setting): the fixed one is never dialled.
            string sOldConfigFile = ConfigHelper._ConfigFilePath;
            // Pointing the config path at a temp file keeps UpdateShortcutConfig from writing the
            // real config; the file is deleted in finally.
            ConfigHelper._ConfigFilePath = Path.Combine(Path.GetTempPath(), "weltaria-" + Guid.NewGuid().ToString("N") + ".exe.config");
            ConfigHelper.UpdateShortcutConfig(IVYPublisherDefines._sMainAgentServiceAddressKey, "127.0.0.1");
            FactoryLoginType nSavedLoginType = GlobalDefines._nFactoryLoginType;
            // The TCP listener on 9015 only accepts a connection, and its accept is never awaited;
            // the HTTP listener on 9017 answers the queries.
            TcpListener objTcpAgent = new TcpListener(IPAddress.Loopback, 9015);
            HttpListener objHttpAgent = new HttpListener();
            objHttpAgent.Prefixes.Add("http://127.0.0.1:9017/");
            List<string> listSql = new List<string>();
            List<string> listMac = new List<string>();
            try
            {
                objTcpAgent.Start();
                objTcpAgent.AcceptTcpClientAsync();
                objHttpAgent.Start();
                Task objServe = Task.Run(() =>
                {
                    // Exactly two HTTP requests are served. The assertions read index 1, the
                    // request made by QueryUIDTAInfos.
                    for (int nIndex = 0; nIndex < 2; nIndex++)
                    {
                        HttpListenerContext objContext = objHttpAgent.GetContext();
                        lock (listSql)
                        {
                            listSql.Add(objContext.Request.QueryString["REQSQL"]);
                            listMac.Add(objContext.Request.QueryString["PCMAC"]);
                        }
                        // Every request gets the same reply: Ret 0 and empty RetData.
                        byte[] byBody = Encoding.UTF8.GetBytes("{\"Ret\":0,\"DatabaseStatus\":\"0\",\"RetData\":\"\"}");
                        objContext.Response.OutputStream.Write(byBody, 0, byBody.Length);
                        objContext.Response.Close();
                    }
                });

                Assert.True(IVYFactoryDatabaseHelper.ConnectToAgentService(true, false, false, "127.0.0.1", "127.0.0.1", "", "", null,
                    out string sNotice, out bool bIsNewIP), sNotice);

                GlobalDefines._nFactoryLoginType = FactoryLoginType.IVYClient;
                UIDTATableValue objDepends = new UIDTATableValue { _sTA001Value = "SN0001" };
                UIDTATableValue objDeny = new UIDTATableValue();
                IVYFactoryDatabaseHelper.QueryUIDTAInfos(false, ref objDepends, ref objDeny, out ConnectionState nState, out ConcurrentQueue<UIDTATableValue> queueRows);

                // Waiting up to 10 s for both requests ensures listSql and listMac have two
                // entries before index 1 is read.
                Assert.True(objServe.Wait(10000));
                Assert.StartsWith("select Top 5000 *  from UIDTA where ", listSql[1]);
                Assert.Contains("'SN0001'", listSql[1]);
                // PCMAC must be 12 upper-case hex digits and equal this machine's MAC from
                // WindowInfos.
                Assert.Matches("^[0-9A-F]{12}$", listMac[1]);
                Assert.Equal(WindowInfos.GetMacByNetworkInterface(), listMac[1]);
                Assert.Equal("http://127.0.0.1:9017/", IVYFactoryDatabaseHelper.GetAgentServiceHttpUrl(true));
            }
            finally
            {
                GlobalDefines._nFactoryLoginType = nSavedLoginType;
                File.Delete(ConfigHelper._ConfigFilePath);
                ConfigHelper._ConfigFilePath = sOldConfigFile;
                objHttpAgent.Close();
                objTcpAgent.Stop();
            }
        }
    }
}
