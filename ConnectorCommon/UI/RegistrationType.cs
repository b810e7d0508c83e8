namespace Trimble.Quadri.ConnectorCommon.UI
{
    /// <summary>
    /// Lifetime of a shared service: one per container scope, a new one per request, or one
    /// instance built up front.
    /// </summary>
    public enum RegistrationType
    {
        Singleton,
        Transient,
        Instance
    }
}
