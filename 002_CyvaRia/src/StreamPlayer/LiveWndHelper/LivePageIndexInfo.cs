/*
 * Bindable page number and page name. Each setter stores the value and raises a change
 * notification under the string in one of the two constants, with no equality check, so assigning
 * the current value still notifies listeners.
 */
using CynoNia.MVVM;
using CynoNia.Model;
using CynoNia.Model.Wins;

namespace CyvaRia.StreamPlayer.LiveWndHelper
{
    public class LivePageIndexInfo : IVYBaseMvvmModule
    {
        /// <summary>
        /// Listeners match on this string, so it must equal the property name PageIndex exactly.
        /// </summary>
        public const string _sIndexName = "PageIndex";
        public const string _sValueName = "PageName";
        private int nPageIndex { get; set; }
        public int PageIndex
        {
            get => nPageIndex;
            set
            {
                nPageIndex = value;
                OnPropertyChanged(_sIndexName);
            }
        }
        private string sPageName { get; set; }
        public string PageName
        {
            get => sPageName;
            set
            {
                sPageName = value;
                OnPropertyChanged(_sValueName);
            }
        }
        public LivePageIndexInfo()
        {

        }
    }
}
