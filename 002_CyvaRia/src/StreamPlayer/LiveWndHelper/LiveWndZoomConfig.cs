/*
 * Plain data object holding a player window's zoom factor, position and size, serialized by
 * Newtonsoft.Json under each JsonProperty name.
 */
using Newtonsoft.Json;
using System;
using System.Reflection.Emit;
using System.Windows;

namespace CyvaRia.StreamPlayer.LiveWndHelper
{
    public class LiveWndZoomConfig
    {
        /// <summary>
        /// JSON keys come from these attributes rather than the property names, so renaming a
        /// property leaves the serialized format unchanged.
        /// </summary>
        [JsonProperty("ZoomMultiple")]
        public float _nZoomMultiple { get; set; }

        [JsonProperty("PlayerWndLeft")]
        public Double _nPlayerWndLeft { get; set; }

        [JsonProperty("PlayerWndTop")]
        public Double _nPlayerWndTop { get; set; }

        [JsonProperty("PlayerWndWidth")]
        public Double _nPlayerWndWidth { get; set; }

        [JsonProperty("PlayerWndHeight")]
        public Double _nPlayerWndHeight { get; set; }
    }
}
