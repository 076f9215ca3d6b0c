using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CynoNia.MVVM
{
    /// <summary>
    /// Base of the bindable models: raises PropertyChanged for the named property.
    /// </summary>
    public class IVYBaseMvvmModule : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string sPropertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(sPropertyName));
        }
    }
}
