using Cyvovo.Novapoint.Service.Geometry;

namespace NovapointConnector
{
    // Used by the export process to pair a model object with the extrusion solid converted from it
    public class ConvertedExtrusionSolid
    {
        public Tekla.Structures.Model.ModelObject TeklaObject { get; set; }
        public NDAPI_ExtrusionSolid NovaSolid { get; set; }

        public ConvertedExtrusionSolid(Tekla.Structures.Model.ModelObject inputTeklaPart, NDAPI_ExtrusionSolid inputNovaSolid)
        {
            this.NovaSolid = inputNovaSolid;
            TeklaObject = inputTeklaPart;
        }
    }

    // Used by the export process to pair a model object with the bounded solid converted from it
    public class ConvertedBoundedSolid : IExportModelObject
    {
        public Tekla.Structures.Model.ModelObject TeklaObject { get; set; }
        public NDAPI_Solid QuadriSolid { get; set; }

        public ConvertedBoundedSolid(Tekla.Structures.Model.ModelObject inputTeklaPart, NDAPI_BoundedSolid inputNovaSolid)
        {
            this.QuadriSolid = inputNovaSolid;
            TeklaObject = inputTeklaPart;
        }
    }
}
