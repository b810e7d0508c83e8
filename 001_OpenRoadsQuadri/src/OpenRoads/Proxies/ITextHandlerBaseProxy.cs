namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the TextHandlerBase class.
    /// </summary>
    public interface ITextHandlerBaseProxy
    {
        /// <summary>
        /// Gets the ids of the text parts.
        /// </summary>
        ITextPartIdCollectionProxy GetTextPartIds();

        /// <summary>
        /// Gets the text part with the given id.
        /// </summary>
        ITextBlockProxy GetTextPart(ITextPartIdProxy textPartId);
    }
}
