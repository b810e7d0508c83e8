/*
 * Shows the progress of a long-running operation in a WPF window and lets the user cancel it.
 * Callers on any thread can use UpdateProgress, SetOperationTitle and SafeClose; when called off
 * the UI thread, these queue their work on a dispatcher. UpdateProgressInternal clamps and writes
 * the new values, then pumps the dispatcher queue so they paint while the UI thread is busy.
 * Cancellation flows the other way: the Cancel button or closing the window sets the flag and
 * cancels the token source created in the constructor. OnClosed disposes that source, so callers
 * should take CancellationToken before the window closes.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;

namespace TBCQuadri
{
    public partial class ProgressDialog : Window
    {
        /// <summary>
        /// Created once in the constructor, cancelled by the Cancel button or by closing, and
        /// disposed in OnClosed.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Only ever set to true, in CancelButton_Click or OnClosing, so once cancelled the dialog
        /// stays cancelled.
        /// </summary>
        private bool _isCancelled = false;

        /// <summary>
        /// Falls back to CancellationToken.None, a token that never cancels, when the source is
        /// null.
        /// </summary>
        public CancellationToken CancellationToken => _cancellationTokenSource?.Token ?? CancellationToken.None;
        public bool IsCancelled => _isCancelled;

        public ProgressDialog()
        {
            try
            {
                InitializeComponent();
                
                // Position the dialog left of the screen centre
                PositionDialogLeftOfCenter();
                
                // Created after InitializeComponent and positioning; if either of those throws,
                // the catch below rethrows and no dialog is built.
                _cancellationTokenSource = new CancellationTokenSource();
                _isCancelled = false;
                
                // Ensure window is properly initialized
                this.Loaded += ProgressDialog_Loaded;
                ContentRendered += ProgressDialog_ContentRendered;
                
                this.Activated += (s, e) =>
                {
                };
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so this catch leaves behaviour
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// Example with a 1920x1080 screen and a 400x200 window: centreLeft is 760, the offset is
        /// 480, so Left is 280 and Top is 440.
        /// </summary>
        private void PositionDialogLeftOfCenter()
        {
            try
            {
                // Get screen dimensions
                double screenWidth = SystemParameters.PrimaryScreenWidth;
                double screenHeight = SystemParameters.PrimaryScreenHeight;
                
                // Calculate center position
                double centerLeft = (screenWidth - this.Width) / 2;
                double centerTop = (screenHeight - this.Height) / 2;
                
                // Move it left of center by quarter the screen width
                double leftOffset = SystemParameters.PrimaryScreenWidth / 4;
                
                // Position the dialog left of center
                this.Left = centerLeft - leftOffset;
                // Only the left and top edges are clamped. With a 1280-wide screen and an 800-wide
                // window, Left is 240 - 320 = -80, which becomes 0.
                this.Top = centerTop;
                
                // Ensure dialog stays within screen bounds
                if (this.Left < 0)
                {
                    this.Left = 0;
                }
                if (this.Top < 0)
                {
                    this.Top = 0;
                }
            }
            catch (Exception)
            {
                // Fallback to center positioning
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// Resets the texts and the bar when the window first loads, so values from the XAML
        /// designer do not show.
        /// </summary>
        private void ProgressDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // FORCE REFRESH ALL UI ELEMENTS
            try
            {
                this.UpdateLayout();
                this.InvalidateVisual();
                
                // Verify all controls are found
                if (this.ProgressText != null)
                {
                    this.ProgressText.Text = "Dialog loaded successfully";
                }
                
                if (this.CurrentTaskText != null)
                {
                    this.CurrentTaskText.Text = " ";
                }
                
                if (this.MainProgressBar != null)
                {
                    this.MainProgressBar.Value = 0;
                }
                
                // Force immediate UI refresh
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Queued at Render priority, so a second layout pass runs after the rest of
                    // the load work already in the queue.
                    this.UpdateLayout();
                }), DispatcherPriority.Render);
            }
            catch (Exception)
            {
                // Suppress error logging
            }
        }

        /// <summary>
        /// ContentRendered is raised after the first frame is drawn, so these visibility settings
        /// override any collapsed state from the XAML.
        /// </summary>
        private void ProgressDialog_ContentRendered(object sender, EventArgs e)
        {
            // Force visible controls after content is fully rendered
            try
            {
                if (this.MainProgressBar != null)
                {
                    this.MainProgressBar.Visibility = Visibility.Visible;
                }
                
                if (this.ProgressText != null)
                {
                    this.ProgressText.Visibility = Visibility.Visible;
                }
                
                if (this.CurrentTaskText != null)
                {
                    this.CurrentTaskText.Visibility = Visibility.Visible;
                }
                
                if (this.CancelButton != null)
                {
                    this.CancelButton.Visibility = Visibility.Visible;
                }
            }
            catch (Exception)
            {
                // Suppress error logging
            }
        }

        /// <summary>
        /// Off-thread calls are queued with BeginInvoke rather than waited for, so this returns
        /// before the UI changes. Queued updates at the same priority run in call order.
        /// </summary>
        public void UpdateProgress(int percentage, string? message = null, string? currentTask = null)
        {
            try
            {
                if (this.CheckAccess())
                {
                    UpdateProgressInternal(percentage, message, currentTask);
                }
                else
                {
                    // Use BeginInvoke to avoid deadlock
                    if (this.Dispatcher != null)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            UpdateProgressInternal(percentage, message, currentTask);
                        }));
                    }
                    else if (Application.Current?.Dispatcher != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            UpdateProgressInternal(percentage, message, currentTask);
                        }));
                    }
                    else
                    {
                        // Dispatcher.CurrentDispatcher returns the calling thread's dispatcher,
                        // creating one if that thread has none.
                        var dispatcher = Dispatcher.CurrentDispatcher;
                        if (dispatcher != null)
                        {
                            dispatcher.BeginInvoke(new Action(() =>
                            {
                                UpdateProgressInternal(percentage, message, currentTask);
                            }));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Suppress error logging
            }
        }

        /// <summary>
        /// The percentage is clamped to 0–100, so 150 shows as 100 and -5 as 0. A null or empty
        /// message or task leaves the current text unchanged.
        /// </summary>
        private void UpdateProgressInternal(int percentage, string? message, string? currentTask)
        {
            try
            {
                // Update progress bar
                if (MainProgressBar != null)
                {
                    MainProgressBar.Value = Math.Max(0, Math.Min(100, percentage));
                }
                
                // Update text elements
                if (!string.IsNullOrEmpty(message) && ProgressText != null)
                {
                    ProgressText.Text = message;
                }
                
                if (!string.IsNullOrEmpty(currentTask) && CurrentTaskText != null)
                {
                    CurrentTaskText.Text = currentTask;
                }
                
                // Force immediate refresh
                this.UpdateLayout();
                // Pumps the dispatcher so the new values render even when the UI thread itself is
                // running the long operation.
                ProcessUIMessages();
            }
            catch (Exception)
            {
                // Suppress error logging
            }
        }

        /// <summary>
        /// Does not close the window; the running operation must observe the token and then call
        /// SafeClose. Disabling the button prevents further clicks.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _isCancelled = true;
            _cancellationTokenSource?.Cancel();
            
            CancelButton.IsEnabled = false;
            CancelButton.Content = "Cancelling...";
            ProgressText.Text = "Cancelling operation...";
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Skips a second Cancel when the button has already cancelled. Closing by any route,
            // including SafeClose after normal completion, cancels the token.
            if (!_isCancelled)
            {
                _isCancelled = true;
                _cancellationTokenSource?.Cancel();
            }
            
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Disposed only after the window has closed; from here on, reading CancellationToken
            // touches a disposed source.
            _cancellationTokenSource?.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Close runs OnClosing, so this also marks the dialog cancelled and cancels the token if
        /// that has not already happened.
        /// </summary>
        public void SafeClose()
        {
            try
            {
                if (this.CheckAccess())
                {
                    this.Close();
                }
                else
                {
                    if (this.Dispatcher != null)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Close();
                        }));
                    }
                    else if (Application.Current?.Dispatcher != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Close();
                        }));
                    }
                    else
                    {
                        var dispatcher = Dispatcher.CurrentDispatcher;
                        if (dispatcher != null)
                        {
                            dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Close();
                            }));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Suppress error logging
            }
        }

        /// <summary>
        /// Each step posts ExitFrame at one priority, then pushes a nested message loop. That loop
        /// runs queued items of higher priority until ExitFrame ends the frame. Because Render
        /// outranks Input and Background, pending render work is handled during each frame.
        /// </summary>
        private void ProcessUIMessages()
        {
            try
            {
                var dispatcher = this.Dispatcher;
                
                // Input frame
                var frameInput = new DispatcherFrame();
                dispatcher.BeginInvoke(DispatcherPriority.Input, new DispatcherOperationCallback(ExitFrame), frameInput);
                // PushFrame blocks here while the nested loop runs. Other queued handlers,
                // including a Cancel click, can run inside this call.
                Dispatcher.PushFrame(frameInput);
                
                // Background frame
                var frameBackground = new DispatcherFrame();
                dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frameBackground);
                Dispatcher.PushFrame(frameBackground);
                
                // Render frame
                var frameRender = new DispatcherFrame();
                dispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(ExitFrame), frameRender);
                Dispatcher.PushFrame(frameRender);
            }
            catch (Exception)
            {
                // Suppress error logging
            }
        }

        /// <summary>
        /// Setting Continue to false makes the pushed frame's loop return once this callback
        /// finishes; the return value is not used.
        /// </summary>
        private object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null!;
        }

        /// <summary>
        /// The window caption gets title, and TitleText gets displayText, or title when displayText
        /// is null. An off-thread call requeues itself on the window's dispatcher, where
        /// CheckAccess then passes.
        /// </summary>
        public void SetOperationTitle(string title, string? displayText = null)
        {
            try
            {
                if (this.CheckAccess())
                {
                    this.Title = title;
                    if (this.TitleText != null)
                    {
                        this.TitleText.Text = displayText ?? title;
                    }
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetOperationTitle(title, displayText);
                    }));
                }
            }
            catch (Exception)
            {
                // Suppress error logging
            }
        }
    }
}
