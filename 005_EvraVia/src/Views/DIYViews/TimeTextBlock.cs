/*
 * Holds a TextBlock together with a begin and end DateTime as public fields, with no behaviour of
 * its own.
 */
using System;
using System.Windows.Controls;
using CynoNia.Model.Wins;
using System.Diagnostics.CodeAnalysis;

namespace EvraVia.Views.DIYViews
{
    public class TimeTextBlock
    {
        public DateTime _objBeginTime;
        public DateTime _objEndTime;
        public TextBlock _objTextBlock;

        public TimeTextBlock()
        {
        }
    }
}
