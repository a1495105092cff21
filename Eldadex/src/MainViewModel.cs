using System.ComponentModel;

namespace Eldadex
{
    /// <summary>
    /// View model of the welcome page; IsOpenCustom is bound to the sign-in sheet's IsOpen.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        bool isOpenCustom;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsOpenCustom
        {
            get { return isOpenCustom; }
            set
            {
                isOpenCustom = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsOpenCustom)));
            }
        }
    }
}
