namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the TextBlock class.
    /// </summary>
    public interface ITextBlockProxy
    {
        /// <summary>
        /// Gets the text as a string.
        /// </summary>
        string ToTextString();

        /// <summary>
        /// Gets the user origin.
        /// </summary>
        IDPoint3dProxy GetUserOrigin();

        /// <summary>
        /// Gets the orientation.
        /// </summary>
        IDMatrix3dProxy GetOrientation();
    }
}
