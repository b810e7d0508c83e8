/*
 * Reads the active file and model from the host session singleton on every property access and
 * wraps each result in a new proxy; ProcessDependencies forwards to the same session.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET;
    using Bentley.MstnPlatformNET;

    [ExcludeFromCodeCoverage]
    internal class SessionProxy : ISessionProxy
    {
        public string ActiveDgnFileName => Session.Instance.GetActiveFileName();
        /// <summary>
        /// Nothing is cached, so a later read reflects a change of active model; ActiveDgnModel and
        /// ActiveDgnModelInfo read on either side of such a change can describe different models.
        /// </summary>
        public IModelInfoProxy ActiveDgnModelInfo => new ModelInfoProxy(Session.Instance.GetActiveDgnModel().GetModelInfo());
        public bool ActiveDgnModelReadOnly => Session.Instance.GetActiveDgnModel().IsReadOnly;
        public IDgnModelProxy ActiveDgnModel => new DgnModelProxy(Session.Instance.GetActiveDgnModel());
        public IDgnFileProxy ActiveDgnFile => new DgnFileProxy(Session.Instance.GetActiveDgnFile());

        public void ProcessDependencies()
        {
            Session.Instance.ProcessDependencies();
        }
    }
}
