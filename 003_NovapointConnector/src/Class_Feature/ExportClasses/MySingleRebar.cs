using System.Collections.Generic;
using Tekla.Structures.Model;

using Cyvovo.Novapoint.Service.Geometry;
using System.Xml.Serialization;


namespace NovapointConnector.Class_Feature.ExportClasses
{
    /// <summary>
    /// Wraps one single rebar so it can be converted to extrusion solids through the common rebar
    /// interface.
    /// </summary>
    public class MySingleRebar : IMyRebarClass
    {
        /// <summary>
        /// The tekla structures object to convert
        /// </summary>
        SingleRebar mySingleRebar { get; set; }
        /// <summary>
        /// Conversion result
        /// </summary>
        public List<ConvertedExtrusionSolid> ConvertedGeometry { get; set; } = new List<ConvertedExtrusionSolid>();

        /// <summary>
        /// Constructor
        /// </summary>
        public MySingleRebar(SingleRebar singleRebar)
        {
            mySingleRebar = singleRebar;
        }
        /// <summary>
        /// Replaces any earlier result rather than appending, so calling it twice gives the latest
        /// conversion only.
        /// </summary>
        public void ConvertMyRebar(BasePoint inputBasepoint)
        {
            ConvertedGeometry = GeometryHandler.ConvertMySingleRebar(mySingleRebar, inputBasepoint);
        }
        /// <summary>
        /// Get the embedded MyRebar object
        /// </summary>
        /// <returns></returns>
        public ModelObject GetRebar()
        {
            // Returns the wrapped object as given to the constructor.
            return mySingleRebar;
        }
    }
}
