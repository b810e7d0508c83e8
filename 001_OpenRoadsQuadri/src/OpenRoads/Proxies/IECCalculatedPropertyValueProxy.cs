namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a calculated ECPropertyValue.
    /// </summary>
    internal interface IECCalculatedPropertyValueProxy : IECPropertyValueProxy
    {
        /// <summary>
        /// Gets or sets a value indicating whether the property value should be calculated.
        /// </summary>
        bool ShouldCalculatePropertyValue { get; set; }

        /// <summary>
        /// Gets or sets the calculation state.
        /// </summary>
        CalculatedPropertyState State { get; set; }

        /// <summary>
        /// Calculates the property value.
        /// </summary>
        bool Calculate();
    }
}
