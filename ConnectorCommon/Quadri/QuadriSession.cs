using Novapoint.Service.TaskConnector;

namespace Trimble.Quadri.ConnectorCommon.Quadri
{
    /// <summary>
    /// Wraps a server session; features are sent through BackingSession while it runs.
    /// </summary>
    public class QuadriSession : IQuadriSession
    {
        public QuadriSession(Session session)
        {
            BackingSession = session;
        }

        public Session BackingSession { get; }

        public void StartSession(IQuadriTask task)
        {
            BackingSession.StartSession(((QuadriTask)task).BackingTask);
        }

        public void EndSession()
        {
            BackingSession.EndSession();
        }

        /// <summary>
        /// Ends the session and takes back what it sent.
        /// </summary>
        public void Abort()
        {
            BackingSession.Abort();
        }

        public void ShowConversionRuleEditor()
        {
            BackingSession.ShowConversionRuleEditor();
        }
    }
}
