/*
 * Declares plain data holders with no logic or shared state: a table-values type built on
 * BaseTableValues over IVYTATableValue, and three classes of settable string properties that each
 * carry UID and IV001.
 */
using System.Collections.Concurrent;
using CsvHelper;
using CsvHelper.Configuration;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using WeltaRia.DatabaseHelper;
using WeltaRia.DataInterface;
using WeltaRia.Defines;
using WeltaRia.FactoryTable;
using Newtonsoft.Json;

namespace WeltaRia.FactoryTable
{
    public class IVYTATableValues : BaseTableValues<IVYTATableValue>
    {
        /// <summary>
        /// Empty body, so any setup comes from BaseTableValues.
        /// </summary>
        public IVYTATableValues() { }
    }

    public class IVYTAFileUidIV001
    {
        public string UID { get; set; }

        public string IV001 { get; set; }
    }

    /// <summary>
    /// Holds the same fields as IVYTAFileUidIV001, plus IV003.
    /// </summary>
    public class IVYTAFileUidIIV001V003
    {
        public string UID { get; set; }

        public string IV003 { get; set; }

        public string IV001 { get; set; }
    }

    /// <summary>
    /// Each property starts null until assigned, since none has an initializer.
    /// </summary>
    public class IVYTAImportFileData
    {
        public string SN { get; set; }

        public string MAC { get; set; }

        public string UID { get; set; }

        public string TA007 { get; set; }

        public string TA009 { get; set; }

        public string IV001 { get; set; }

        public string IV002 { get; set; }
    }

}
