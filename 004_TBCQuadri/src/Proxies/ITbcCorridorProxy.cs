namespace TBCQuadri.Proxies
{
    /// <summary>
    /// The corridor follows the alignment whose serial number is stored here; templates are placed
    /// by station distance.
    /// </summary>
    public interface ITbcCorridorProxy
    {
        string Name { get; set; }


        /// <summary>
        /// SerialNumber of the alignment
        /// </summary>
        uint AlignmentSerialNumber { get; set; }

        /// <summary>
        /// Adds a template to the corridor
        /// </summary>
        /// <param name="name">Template name</param>
        /// <param name="stationDistance">Station Distance</param>
        void AddTemplate(string name, double stationDistance);


        /// <summary>
        /// Adds a TBC-Entity by SerialNumber as a reference surface to the corridor
        /// </summary>
        void AddReferenceSurface(uint serialNumber);

        /// <summary>
        /// Adds a TBC-Entity by SerialNumber as a reference line to the corridor
        /// </summary>
        void AddReferenceLine(uint serialNumber);
    }
}
