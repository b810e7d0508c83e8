namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the SolidPrimitive class.
    /// </summary>
    public interface ISolidPrimitiveProxy
    {
        /// <summary>
        /// Gets a value indicating whether this is a ruled sweep.
        /// </summary>
        bool IsDgnRuledSweep();

        /// <summary>
        /// Gets a value indicating whether this is a cone.
        /// </summary>
        bool IsDgnCone();

        /// <summary>
        /// Gets a value indicating whether this is an extrusion.
        /// </summary>
        bool IsDgnExtrusion();

        /// <summary>
        /// Gets a value indicating whether this is a box.
        /// </summary>
        bool IsDgnBox();

        /// <summary>
        /// Gets a value indicating whether this is a sphere.
        /// </summary>
        bool IsDgnSphere();

        /// <summary>
        /// Tries to get the ruled sweep detail.
        /// </summary>
        IDgnRuledSweepDetailProxy TryGetDgnRuledSweepDetail();

        /// <summary>
        /// Tries to get the cone detail.
        /// </summary>
        IDgnConeDetailProxy TryGetDgnConeDetail();

        /// <summary>
        /// Tries to get the extrusion detail.
        /// </summary>
        IDgnExtrusionDetailProxy TryGetDgnExtrusionDetail();

        /// <summary>
        /// Tries to get the box detail.
        /// </summary>
        IDgnBoxDetailProxy TryGetDgnBoxDetail();

        /// <summary>
        /// Tries to get the sphere detail.
        /// </summary>
        IDgnSphereDetailProxy TryGetDgnSphereDetail();

        /// <summary>
        /// Gets the string representation of the primitive.
        /// </summary>
        string ToString();
    }
}
