/*
 * Declares the typed WTTB row, with eight text columns WT001 to WT008 mapped to JSON through
 * Newtonsoft attributes, and a collection type over it.
 */
using CynoNia.Model.Wins;
using System.Collections.Concurrent;
using CynoNia.Model.WinApi;
using WeltaRia.Defines;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeltaRia.DataInterface;
using WeltaRia.DatabaseHelper;



namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// Adds nothing to BaseTableValues; it names the collection for WTTBTableValue rows.
    /// </summary>
    public class WTTBTableValues : BaseTableValues<WTTBTableValue>
    {  
    }
    /// <summary>
    /// Each constant holds a column name and is reused as that property's JsonProperty name, so
    /// serialized JSON uses the keys WT001 to WT008 rather than the C# property names.
    /// </summary>
    public class WTTBTableValue
    {
        public const string _sWT001 = "WT001";

        [JsonProperty(_sWT001)]
        public string _sWT001Value { get; set; }
        public const string _sWT002 = "WT002";

        [JsonProperty(_sWT002)]
        public string _sWT002Value { get; set; }
        public const string _sWT003 = "WT003";

        [JsonProperty(_sWT003)]
        public string _sWT003Value { get; set; }
        public const string _sWT004 = "WT004";

        [JsonProperty(_sWT004)]
        public string _sWT004Value { get; set; }
        public const string _sWT005 = "WT005";

        [JsonProperty(_sWT005)]
        public string _sWT005Value { get; set; }
        public const string _sWT006 = "WT006";

        [JsonProperty(_sWT006)]
        public string _sWT006Value { get; set; }
        public const string _sWT007 = "WT007";

        [JsonProperty(_sWT007)]
        public string _sWT007Value { get; set; }
        public const string _sWT008 = "WT008";

        [JsonProperty(_sWT008)]
        public string _sWT008Value { get; set; }
    }
}
