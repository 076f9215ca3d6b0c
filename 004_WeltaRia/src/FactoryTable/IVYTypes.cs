/*
 * Declares two integer enums: IVYTAImportType with three import kinds numbered 0 to 2, and
 * TA026BitDefines naming positions 0 and 1.
 */
using System.Collections.Concurrent;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using WeltaRia.DatabaseHelper;
using WeltaRia.Defines;
using Newtonsoft.Json;

namespace WeltaRia.FactoryTable
{
    public enum IVYTAImportType : int
    {
        IVYTAFileUidIV001 = 0,

        IVYTAFileUidIV001DevConfig,

        IVYTAImportFileData,
    }

    public enum TA026BitDefines : int
    {
        nBitUid = 0,
        nBitMac
    }
}
