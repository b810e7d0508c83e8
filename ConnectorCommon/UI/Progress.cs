using System.Threading;
using Trimble.Quadri.ConnectorCommon.UI.Models;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    /// <summary>
    /// Shows the progress form for as long as this object lives and passes each update to it
    /// through the model. The token is the model's, so cancelling in the form reaches the work.
    /// </summary>
    public class Progress : IProgress
    {
        private readonly ProgressModel _model;
        private readonly IProgressForm _form;

        public Progress(System.Func<ProgressModel, IProgressForm> createForm, ProgressModel model)
        {
            _model = model;
            _form = createForm(model);
            _form.Show();
        }

        public CancellationToken Token => _model.TokenSource.Token;

        public void Update(ProgressStatus status)
        {
            _model.Status = status;
        }

        public void Dispose()
        {
            _form.Close();
        }
    }
}
