namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DMatrix3d structure.
    /// </summary>
    public interface IDMatrix3dProxy
    {
        /// <summary>
        /// Multiplies a vector by the matrix.
        /// </summary>
        IDVector3dProxy Multiply(IDVector3dProxy vec);

        /// <summary>
        /// Checks whether the matrix is rigid with scale.
        /// </summary>
        bool IsRigidWithScale(out IDMatrix3dProxy matrix, out double scale);
    }
}
