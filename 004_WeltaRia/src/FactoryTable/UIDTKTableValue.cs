/*
 * Holds one UIDTK row as four string properties. The constants serve as SQL column names, as keys
 * for matching row dictionaries, and as JSON property names.
 */
namespace WeltaRia.FactoryTable {
    using Newtonsoft.Json;


    public class UIDTKTableValue {
        #region -- Local definitions --
        public const string _sTK001 = "TK001";
        public const string _sTK002 = "TK002";
        public const string _sTK003 = "TK003";
        public const string _sTK004 = "TK004";
        #endregion

        #region -- Runtime variables --
        [JsonProperty(_sTK001)]
        public string _sTK001Value { get; set; }
        [JsonProperty(_sTK002)]
        public string _sTK002Value { get; set; }
        [JsonProperty(_sTK003)]
        public string _sTK003Value { get; set; }
        [JsonProperty(_sTK004)]
        public string _sTK004Value { get; set; }
        #endregion
    }
}
