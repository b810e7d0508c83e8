/*
 * Turns a feature whose geometry is a polyline into an importable item. Its vertices are converted
 * into model coordinates relative to the base point, meshed by FacetedBrepInput as a
 * triangular-section strip, and wrapped with a generated shape name into a TS_Item. Each of the
 * two failure paths adds a line to LineWarning and ends the constructor.
 */
using System.Collections.Generic;
using Tekla.Structures.Model;
using Cyvovo.Novapoint.Service.Geometry;

namespace NovapointConnector
{
    public class QuadriLine : QuadriImportedFeature
    {
        /// <summary>
        /// Converted Points of line according to model local coordinate system
        /// </summary>
        public List<Tekla.Structures.Geometry3d.Point> ConvertedLineVertices { get; set; }

        public NDAPI_Polyline PolyLine { get; private set; }

        public System.Text.StringBuilder LineWarning { get; set; } = new System.Text.StringBuilder();

        public Tekla.Structures.Model.PolyBeam polyBeam = new Tekla.Structures.Model.PolyBeam();

        public QuadriLine(QuadriFeature inputQuadri_Feature, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            LineWarning.Append("");
            TS_Feature = inputQuadri_Feature;
            // Set before the geometry check so the list is empty rather than null for a
            // non-polyline feature; in that case FBrepInput and TeklaItem are not assigned here.
            ConvertedLineVertices = new List<Tekla.Structures.Geometry3d.Point>();
            if (!GetPolyLine())
            {
                LineWarning.Append(TS_Feature.NTCFeatureName + " does not have expected polyline geometry.\n");
                return;
            }
            ConvertedLineVertices = PointConverter.ConvertCoordinateToTeklaModel(PolyLine.Vertices, inputBasepoint);

            FBrepInput = new FacetedBrepInput();
            FBrepInput.GenerateFacetedBrepInput(this);

            string shapeName = ShapeNameHandler.CreateInitialShapeName(TS_Feature);

            TeklaItem = new TS_Item(shapeName, TS_Feature.QuadriType, this.FBrepInput);

            // A non-empty internal status from the item is reported together with the feature
            // name.
            if (TeklaItem.internalStatus != "")
            {
                LineWarning.Append(TS_Feature.NTCFeatureName + " " + TeklaItem.internalStatus + "\n");
                return;
            }

        }

        private bool GetPolyLine()
        {
            if (TS_Feature.Geometry is NDAPI_Polyline input)
            { PolyLine = input; return true; }
            else
            { return false; }
        }

    }
}
