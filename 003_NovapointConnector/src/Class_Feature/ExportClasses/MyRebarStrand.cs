using System.Collections.Generic;
using Tekla.Structures.Model;

using Cyvovo.Novapoint.Service.Geometry;


namespace NovapointConnector.Class_Feature.ExportClasses
{
   /// <summary>
   /// Wraps a rebar strand for export as extrusion solids through the common rebar interface.
   /// </summary>
   public class MyRebarStrand: IMyRebarClass
    {
        /// <summary>
        /// The tekla structures object to convert
        /// </summary>
        RebarStrand myRebarStrand { get; set; }

        /// <summary>
        /// Conversion result
        /// </summary>
        public List<ConvertedExtrusionSolid> ConvertedGeometry { get; set; } = new List<ConvertedExtrusionSolid>();
        public MyRebarStrand(RebarStrand rebarStrand)
        {
            myRebarStrand = rebarStrand;
        }
        /// <summary>
        /// Overwrites ConvertedGeometry with the result for the given base point.
        /// </summary>
        public void ConvertMyRebar(BasePoint inputBasepoint)
        {
            ConvertedGeometry = GeometryHandler.ConvertMyRebarStrand(myRebarStrand, inputBasepoint);
        }

        /// <summary>
        /// Get the embedded MyRebar object
        /// </summary>
        /// <returns></returns>
        public ModelObject GetRebar()
        {
            // Returns the same strand instance passed to the constructor.
            return myRebarStrand;
        }
    }
}
