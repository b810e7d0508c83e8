using System.ComponentModel;
using System.Threading;

namespace Trimble.Quadri.ConnectorCommon.UI.Models
{
    /// <summary>
    /// What the progress window shows, and the token source through which it cancels the work.
    /// </summary>
    public class ProgressModel : INotifyPropertyChanged
    {
        private ProgressStatus _status;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Cancellable { get; set; }
        public string Title { get; set; }
        public CancellationTokenSource TokenSource { get; set; }

        public ProgressStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            }
        }

        /// <summary>
        /// Asks the work to stop; a model that is not cancellable ignores the request.
        /// </summary>
        public void Cancel()
        {
            if (Cancellable)
            {
                TokenSource.Cancel();
            }
        }
    }
}
