/*
 * Wraps one Tekla rebar object and converts it into extrusion solids relative to a base point.
 */
using System.Collections.Generic;
using Tekla.Structures.Model;

using Cyvovo.Novapoint.Service.Geometry;

namespace NovapointConnector.Class_Feature.ExportClasses
{
    /// <summary>
    /// Interface
    /// </summary>
    public interface IMyRebarClass
    {
        /// <summary>
        /// Each shown implementation overwrites ConvertedGeometry, so earlier results are
        /// discarded.
        /// </summary>
        void ConvertMyRebar(BasePoint inputBasepoint);
        List<ConvertedExtrusionSolid> ConvertedGeometry { get; set; }
        ModelObject GetRebar();
    }
}
