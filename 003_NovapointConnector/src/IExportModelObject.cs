
/*
 * Pairs a Tekla model object with an NDAPI solid, both settable so either side can be replaced.
 */
using Cyvovo.Novapoint.Service.Geometry;
using Tekla.Structures.Model;

namespace NovapointConnector
{
    /// <summary>
    /// Interface
    /// </summary>
    public interface IExportModelObject
    {
        ModelObject TeklaObject { get; set; }
        NDAPI_Solid QuadriSolid { get; set; }
    }
}
