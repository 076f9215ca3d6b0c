/*
 * Holds one row of the UIDTL table as string properties: NUMID plus TL001 to TL007. Each constant
 * is both the column name and the JSON property name used by Newtonsoft.Json.
 */
namespace WeltaRia.FactoryTable {
    using Newtonsoft.Json;


    public class UIDTLTableValue {
        #region -- Local definitions --
        /// <summary>
        /// Eight column names in all. NUMID is the only one outside the TL numbering.
        /// </summary>
        public const string _sNUMID = "NUMID";
        public const string _sTL001 = "TL001";
        public const string _sTL002 = "TL002";
        public const string _sTL003 = "TL003";
        public const string _sTL004 = "TL004";
        public const string _sTL005 = "TL005";
        public const string _sTL006 = "TL006";
        public const string _sTL007 = "TL007";
        #endregion

        #region -- Runtime variables --
        /// <summary>
        /// JsonProperty ties each property to its column constant, so serialized keys match the
        /// table's column names rather than the C# property names.
        /// </summary>
        [JsonProperty(_sNUMID)]
        public string _sNUMIDValue { get; set; }
        [JsonProperty(_sTL001)]
        public string _sTL001Value { get; set; }
        [JsonProperty(_sTL002)]
        public string _sTL002Value { get; set; }
        [JsonProperty(_sTL003)]
        public string _sTL003Value { get; set; }
        [JsonProperty(_sTL004)]
        public string _sTL004Value { get; set; }
        [JsonProperty(_sTL005)]
        public string _sTL005Value { get; set; }
        [JsonProperty(_sTL006)]
        public string _sTL006Value { get; set; }
        [JsonProperty(_sTL007)]
        public string _sTL007Value { get; set; }
        #endregion
    }
}
