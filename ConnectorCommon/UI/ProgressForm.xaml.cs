using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Quadri.ConnectorCommon.UI.Utilities;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    /// <summary>
    /// Shows the model's title and latest status. The work runs on the same thread as this
    /// window, so each update lets the window render and handle a Cancel click before the work
    /// goes on.
    /// </summary>
    public partial class ProgressForm : Window, IProgressForm
    {
        private readonly IWindowsUtilities _windowsUtilities;
        private readonly ProgressModel _model;

        public ProgressForm(IWindowsUtilities windowsUtilities, ProgressModel model)
        {
            _windowsUtilities = windowsUtilities;
            _model = model;
            InitializeComponent();
            Title = model.Title;
            CancelButton.Visibility = model.Cancellable ? Visibility.Visible : Visibility.Collapsed;
            model.PropertyChanged += ModelChanged;
            Loaded += (sender, e) => _windowsUtilities.HideControlBox(this);
            Closed += (sender, e) => model.PropertyChanged -= ModelChanged;
        }

        private void ModelChanged(object sender, PropertyChangedEventArgs e)
        {
            ProgressStatus status = _model.Status;
            MessageText.Text = status.Message;
            Bar.IsIndeterminate = status.Total <= 0;
            Bar.Maximum = Math.Max(status.Total, 1);
            Bar.Value = status.Current;
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            CancelButton.IsEnabled = false;
            MessageText.Text = "Cancelling...";
            _model.Cancel();
        }
    }
}
