/*
 * Describes a pipe by its horizontal and vertical polysegs and a shape type, alongside circular,
 * rectangular and user-defined dimensions. Unknown is 0, so an unset PipeShapeType reads as
 * Unknown.
 */
namespace TBCQuadri.Proxies
{
    public enum PipeShapeType
    {
        Unknown = 0,
        Circular = 1,
        Rectangular = 2,
        UserDefined = 3
    }

    public interface IUtilityLineProxy
    {
        #region Methods

        IPolySegProxy ComputePolySeg();
        IPolySegProxy ComputeVerticalPolySeg();
        PipeShapeType GetPipeShapeType();
        #endregion
        #region Properties
        CircularShellDimensions PipeDimensions { get; }
        RectangularShellDimensions RectangularPipeDimensions { get; }
        UserDefinedShellDimensions UserDefinedPipeDimensions { get; }
        #endregion
    }
}
