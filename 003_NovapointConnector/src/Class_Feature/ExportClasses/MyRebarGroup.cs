using System.Collections.Generic;
using Tekla.Structures.Model;

using Cyvovo.Novapoint.Service.Geometry;

namespace NovapointConnector.Class_Feature.ExportClasses
{
    /// <summary>
    /// Wraps a rebar group for export as extrusion solids through the common rebar interface.
    /// </summary>
    public class MyRebarGroup: IMyRebarClass
    {
        /// <summary>
        /// The tekla structures object to convert
        /// </summary>
        RebarGroup myRebarGroup { get; set; }

        /// <summary>
        /// Conversion result
        /// </summary>
        public List<ConvertedExtrusionSolid> ConvertedGeometry { get; set; } = new List<ConvertedExtrusionSolid>();

        /// <summary>
        /// Constructor
        /// </summary>
        public MyRebarGroup(RebarGroup rebarGroup)
        {
            myRebarGroup = rebarGroup;
        }
        /// <summary>
        /// Overwrites ConvertedGeometry with the result for the given base point; earlier results
        /// are dropped.
        /// </summary>
        public void ConvertMyRebar(BasePoint inputBasepoint)
        {
            ConvertedGeometry = GeometryHandler.ConvertMyRebarGroup(myRebarGroup, inputBasepoint);
        }
        /// <summary>
        /// Get the embedded MyRebar object
        /// </summary>
        /// <returns></returns>
        public ModelObject GetRebar()
        {
            // Returns the same group instance passed to the constructor.
            return myRebarGroup;
        }
    }
}
