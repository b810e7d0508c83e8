using System.Collections.Generic;
using Tekla.Structures.Model;


using Cyvovo.Novapoint.Service.Geometry;
using Tekla.Structures.Geometry3d;

namespace NovapointConnector.Class_Feature.ExportClasses
{
    /// <summary>
    /// Wraps a circular rebar group for export as extrusion solids through the common rebar
    /// interface.
    /// </summary>
    public class MyCircleRebarGroup : IMyRebarClass
    {
        /// <summary>
        /// The tekla structures object to convert
        /// </summary>
        CircleRebarGroup myCircleRebarGroup { get; set; }

        /// <summary>
        /// Conversion result
        /// </summary>
        public List<ConvertedExtrusionSolid> ConvertedGeometry { get; set; } = new List<ConvertedExtrusionSolid>();

        /// <summary>
        /// Constructor
        /// </summary>
        public MyCircleRebarGroup(CircleRebarGroup circleGroup)
        {
            myCircleRebarGroup = circleGroup;
        }
        /// <summary>
        /// Overwrites ConvertedGeometry with the conversion for the given base point; a repeated
        /// call discards the earlier list.
        /// </summary>
        public void ConvertMyRebar(BasePoint inputBasepoint)
        {
            ConvertedGeometry = GeometryHandler.ConvertMyCircleRebarGroup(myCircleRebarGroup, inputBasepoint);
        }
        /// <summary>
        /// Get the embedded MyRebar object
        /// </summary>
        /// <returns></returns>
        public ModelObject GetRebar()
        {
            // Returns the same circle group instance passed to the constructor.
            return myCircleRebarGroup;
        }
    }

}
