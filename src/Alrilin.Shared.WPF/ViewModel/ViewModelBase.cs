using System.ComponentModel;

namespace Alrilin.Shared.WPF.ViewModel
{
    /// <summary>
    /// Base of the view models: tells bound views which property has changed.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
