/*
 * Plain holder of a player window's position, size and zoom: position starts at the origin, size
 * at zero and zoom at 1.0.
 */
using System.Windows;
using static CynoNia.Defines.CommonLibMainDefines;
using static CynoNia.Defines.SDKDefines;
using static CynoNia.Model.Wins.LocalConfigHelper;

namespace CynoNia.SDK
{
    public class PlayerWndPosition
    {
        public double _nPlayerWndLeft = 0.0;
        public double _nPlayerWndTop = 0.0;
        public double _nPlayerWndWidth;
        public double _nPlayerWndHeight;
        public float _nZoomMultiple = 1.0f;
    }
}
