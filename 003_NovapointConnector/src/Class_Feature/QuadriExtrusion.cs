/*
 * Converts an extrusion solid into triangles in Tekla model coordinates, and from them into a
 * faceted brep input and a Tekla item. The constructor asks SetExtrusionSolid to tessellate the
 * feature's geometry and fill the vertex and index lists. Only when that succeeds does it build
 * FBrepInput from this object and then the item. On failure, internalWarning carries the message
 * and neither FBrepInput nor TeklaItem is set.
 */
using System;
using Exception = System.Exception;
using System.Collections.Generic;

using Cyvovo.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;
using Cyvovo.Novapoint.Service;

namespace NovapointConnector.Class_Feature
{
    public class QuadriExtrusion : QuadriImportedFeature
    {
        public QuadriTinSurface QuadriTinSurface;
        public NDAPI_ExtrusionSolid ExtrusionSolid = new NDAPI_ExtrusionSolid();
        public string internalWarning ="";

        public List<Tekla.Structures.Geometry3d.Point> DefiningSurfaceVertices = new List<Tekla.Structures.Geometry3d.Point>();
        /// <summary>
        /// Triangle corner indexes into DefiningSurfaceVertices, copied in tessellation order.
        /// </summary>
        public List<int> DefiningSurfaceIndexes = new List<int>();

        public QuadriExtrusion(QuadriFeature inputFeature, Tekla.Structures.Model.BasePoint inputBasepoint)
        {            
            // TS_Feature must be set first, since SetExtrusionSolid reads TS_Feature.Geometry.
            this.TS_Feature = inputFeature;
            string exception_message;
            if(!SetExtrusionSolid(inputFeature, inputBasepoint, out exception_message))
            {
                // When the geometry is not an extrusion, the out message is empty, so the warning
                // ends with no exception text.
                internalWarning = "Error occured when extracting extrusion geometry form Quadri feature.\n\nQuadri exception message: " + exception_message;
                return;
            }

            this.FBrepInput = new FacetedBrepInput();
            // Runs after SetExtrusionSolid so that the vertex and index lists are already filled.
            this.FBrepInput.GenerateFacetedBrepInput(this);

            string initialName = ShapeNameHandler.CreateInitialShapeName(this.TS_Feature);
            this.TeklaItem = new TS_Item(initialName, this.TS_Feature.QuadriType, this.FBrepInput);
        }

        public bool SetExtrusionSolid(QuadriFeature inputFeature, Tekla.Structures.Model.BasePoint inputBasepoint, out string extrusionExtractionError) 
        {
            extrusionExtractionError = "";
            NDAPI_ExtrusionSolid quadriExtrusionSolid = TS_Feature.Geometry as NDAPI_ExtrusionSolid;
            
            if (quadriExtrusionSolid != null)
            {
                ExtrusionSolid = quadriExtrusionSolid;

                TriangleSet triangleSet = new TriangleSet();

                // Tessellation errors are caught and returned as text instead of being thrown out
                // of the constructor.
                try
                {
                    triangleSet = GeometryHelper.Tesselate(ExtrusionSolid, true, 0.001);
                }
                catch (Exception e)
                {
                    extrusionExtractionError = e.Message;
                    return false;
                }
                
                this.DefiningSurfaceVertices.Clear();
                foreach(NDAPI_Point quadriPoint in triangleSet.Vertices) 
                {
                    this.DefiningSurfaceVertices.Add(PointConverter.ConvertCoordinateToTeklaModel(quadriPoint, inputBasepoint));
                }

                // Indexes arrive as uint and are cast to int one by one.
                foreach (uint quadriIndex in triangleSet.Indexes)
                {
                    this.DefiningSurfaceIndexes.Add((int)quadriIndex);
                }

                return true;
            }
            return false;
        }
    }
}
