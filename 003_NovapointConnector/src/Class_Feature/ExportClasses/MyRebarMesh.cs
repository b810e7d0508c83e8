using System.Collections.Generic;
using Tekla.Structures.Model;


using Cyvovo.Novapoint.Service.Geometry;

namespace NovapointConnector.Class_Feature.ExportClasses
{
    /// <summary>
    /// Wraps a rebar mesh for export as extrusion solids through the common rebar interface.
    /// </summary>
    public class MyRebarMesh: IMyRebarClass
    {
        /// <summary>
        /// The tekla structures object to convert
        /// </summary>
        RebarMesh myRebarMesh { get; set; }

        /// <summary>
        /// Conversion result
        /// </summary>
        public List<ConvertedExtrusionSolid> ConvertedGeometry { get; set; } = new List<ConvertedExtrusionSolid>();

        /// <summary>
        /// Constructor
        /// </summary>
        public MyRebarMesh(RebarMesh rebarMesh)
        {
            myRebarMesh = rebarMesh;
            
        }
        /// <summary>
        /// Overwrites ConvertedGeometry with the result for the given base point; earlier results
        /// are dropped.
        /// </summary>
        public void ConvertMyRebar(BasePoint inputBasepoint)
        {
            ConvertedGeometry = GeometryHandler.ConvertMyRebarMesh(myRebarMesh, inputBasepoint);
        }
        /// <summary>
        /// Get the embedded MyRebar object
        /// </summary>
        /// <returns></returns>
        public ModelObject GetRebar()
        {
            // Returns the same mesh instance passed to the constructor.
            return myRebarMesh;
        }
    }
}
