namespace OpenRoadsQuadri.Quadri
{
    /// <summary>
    /// Provides the stations of a vertical alignment element.
    /// </summary>
    internal interface IVerticalAlignmentElementProvider
    {
        /// <summary>
        /// Gets the start station
        /// </summary>
        double StartStation { get; }

        /// <summary>
        /// Gets the end station
        /// </summary>
        double EndStation { get; }
    }
}
