namespace Trimble.Quadri.ConnectorCommon.Quadri
{
    /// <summary>
    /// A send to one task: started, fed with features, then ended, or aborted on failure.
    /// </summary>
    public interface IQuadriSession
    {
        void StartSession(IQuadriTask task);

        void EndSession();

        void Abort();

        void ShowConversionRuleEditor();
    }
}
