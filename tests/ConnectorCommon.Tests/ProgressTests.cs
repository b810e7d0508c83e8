/*
 * Checks that cancelling a progress model cancels the token of the Progress that wraps it only
 * when the model is cancellable, that Update reaches the model's status, and that each form shown
 * is closed again once both progresses are disposed.
 */
using System.Threading;
using Trimble.Quadri.ConnectorCommon.UI;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Xunit;

namespace ConnectorCommon.Tests
{
    public class ProgressTests
    {
        [Fact]
        public void CancellingTheModelCancelsTheProgressTokenOnlyWhenCancellable()
        {
            // Show adds one and Close takes one away, so Open counts forms still showing; both
            // progresses share this form, and the count must be back at zero after both using
            // blocks end.
            var form = new RecordingForm();
            var model = new ProgressModel { Cancellable = true, Title = "Send", TokenSource = new CancellationTokenSource() };
            var fixedModel = new ProgressModel { Cancellable = false, Title = "Prepare", TokenSource = new CancellationTokenSource() };

            using (IProgress progress = new Progress(m => form, model))
            using (IProgress fixedProgress = new Progress(m => form, fixedModel))
            {
                progress.Update(new ProgressStatus("Sending Features...", ProgressStep.InProgress, 1, 2));
                model.Cancel();
                fixedModel.Cancel();

                Assert.Equal("Sending Features...", model.Status.Message);
                Assert.True(progress.Token.IsCancellationRequested);
                Assert.False(fixedProgress.Token.IsCancellationRequested);
            }

            Assert.Equal(0, form.Open);
        }

        private class RecordingForm : IProgressForm
        {
            public int Open { get; private set; }

            public void Show() => Open++;

            public void Close() => Open--;
        }
    }
}
