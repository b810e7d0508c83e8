namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnECInstance class.
    /// </summary>
    internal interface IDgnECInstanceProxy
    {
        /// <summary>
        /// Gets the class definition of the instance.
        /// </summary>
        IECClassProxy ClassDefinition { get; }

        /// <summary>
        /// Gets the value of the given property.
        /// </summary>
        IECPropertyValueProxy GetPropertyValue(string propetryName);
    }
}
