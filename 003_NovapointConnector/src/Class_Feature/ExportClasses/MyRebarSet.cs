using System.Collections.Generic;
using Tekla.Structures.Model;


using Cyvovo.Novapoint.Service.Geometry;
using System.Xml.Serialization;


namespace NovapointConnector.Class_Feature.ExportClasses
{
   /// <summary>
   /// Wraps a rebar set for export as extrusion solids; the whole set is converted in one call
   /// here.
   /// </summary>
   public class MyRebarSet: IMyRebarClass
    {
        /// <summary>
        /// The tekla structures object to convert
        /// </summary>
        RebarSet myRebarSet { get; set; }

        /// <summary>
        /// Child object with its own conversion result
        /// </summary>
        List<MySingleRebar> mySingleRebarChildren { get; set; }

        /// <summary>
        /// Conversion result
        /// </summary>
        public List<ConvertedExtrusionSolid> ConvertedGeometry { get; set; } = new List<ConvertedExtrusionSolid>();

        /// <summary>
        /// Constructor
        /// </summary>
        public MyRebarSet(RebarSet rebarSet)
        {
            myRebarSet = rebarSet;
        }

        /// <summary>
        /// The result comes from the set itself; the child list is not used by this conversion and
        /// ConvertedGeometry is replaced each call.
        /// </summary>
        public void ConvertMyRebar(BasePoint inputBasepoint)
        {
            ConvertedGeometry = GeometryHandler.ConvertMyRebarSet(myRebarSet, inputBasepoint);
        }
        /// <summary>
        /// Get the embedded MyRebar object
        /// </summary>
        /// <returns></returns>
        public ModelObject GetRebar()
        {
            // Returns the same set instance passed to the constructor.
            return myRebarSet;
        }

    }
}
