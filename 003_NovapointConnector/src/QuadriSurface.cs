/*
 * Turns an imported feature whose geometry should be a TIN surface into a Tekla item.
 * InstansiateTeklaSurfaceItem first converts the TIN relative to the given base point, then builds
 * faceted brep input from this object and creates a TS_Item named from the feature. If the
 * geometry is not a TIN surface, it returns false and leaves the reason in internalWarning.
 */
using Novapoint.Service.TaskConnector;
using Cyvovo.Novapoint.Service.Geometry;
using Tekla.Structures.Model;

namespace NovapointConnector
{
    public class QuadriSurface : QuadriImportedFeature
    {
        /// <summary>
        /// Reset at the start of every conversion attempt, so the caller should read it right after
        /// a false result.
        /// </summary>
        public string internalWarning = "";
        public Class_Feature.QuadriTinSurface QuadriTinSurface;
        public Class_Feature.QuadriBoundedSolid NestedBoundedSolid;
        public QuadriSurface(QuadriFeature inputFeature)
        {
            TS_Feature = inputFeature;
        }

        private bool SetTinSurface(Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            internalWarning = "";

            // The as-cast yields null for any other geometry type, including bounded solids.
            NDAPI_TinSurface TinSurf = TS_Feature.Geometry as NDAPI_TinSurface;

            if (TinSurf is null)
            {
                internalWarning = "Surface geometry does not contain a TinSurface.";
                return false;

            }

            QuadriTinSurface = new Class_Feature.QuadriTinSurface(TinSurf, inputBasepoint);
            return true;
        }

        public bool InstansiateTeklaSurfaceItem(Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            if (!SetTinSurface(inputBasepoint))
            {
                return false;
            }
            // This runs only after the TIN conversion succeeded, so a failed call leaves
            // FBrepInput and TeklaItem as they were.
            this.FBrepInput = new FacetedBrepInput();
            this.FBrepInput.GenerateFacetedBrepInput(this);

            string InitialShapeName = ShapeNameHandler.CreateInitialShapeName(this.TS_Feature);

            TeklaItem = new TS_Item(InitialShapeName, this.TS_Feature.QuadriType, this.FBrepInput);
            return true;
        }
    }
}
