using System.ComponentModel;

namespace NovapointConnector
{
    /// <summary>
    /// Base class for items that notify bound views when a property changes.
    /// </summary>
    public class PropertyChangedImplemented : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
