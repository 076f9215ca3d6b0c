/*
 * Holds small value-and-text pairs, with constants naming which property is the value and which is
 * the text, a per-message record tying selection state to its UI object and rich media data, and a
 * comparer that sorts in reverse order.
 */
using CynoNia.Model.Wins;
using System;
using System.Collections.Generic;
using CynoNia.Defines.CloudDefines;

namespace EvraVia.Views.CloudMsg
{
    public class DevMacToName
    {
        /// <summary>
        /// These strings must match the property names below, so renaming sMac or sName without
        /// them breaks the pairing.
        /// </summary>
        public const string _sSelectValue = "sMac";
        public const string _sDisplayMember = "sName";
        public string sMac { get; set; }
        public string sName { get; set; }
    }

    public class CloudMsgTypeToString
    {
        public const string _sSelectValue = "nType";
        public const string _sDisplayMember = "sType";
        public CloudMsgTypeInVMS nType { get; set; }
        public string sType { get; set; }
    }

    public class CloudMessageInfos
    {
        public bool _bIsSelected { get; set; }
        public string _sMsgId { get; set; }
        public string _sRichMediaPath { get; set; }
        public string _sRichId { get; set; }

        public IVYOneCloudMsgUI       _objIVYOneCloudMsgUI       { get; set; }
        public DevRichMediaReqInfo    _objDevRichMediaReqInfo    { get; set; }
        public AIFacePositions        _objAIFacePositions        { get; set; }
    }

    public class DescendingComparer<T> : IComparer<T> where T : IComparable<T>
    {
        public int Compare(T x, T y)
        {
            try
            {
                // Swapping the arguments reverses the natural order: Compare(1, 2) returns 1, so 2
                // sorts first.
                return y.CompareTo(x);
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ExceptionParser(false, ref Ex, true);
            }
            // Reached after an exception, such as y being null; the pair is then treated as equal.
            return 0;
        }
    }
}
