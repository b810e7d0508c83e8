/*
 * Converts a solid made of boundary surfaces into one faceted brep input and a Tekla item. Either
 * constructor gets the solid, from the feature's geometry or as a separate argument. It then wraps
 * each TIN or bounded-surface boundary in a converted surface object relative to the base point.
 * Each surface becomes a FacetedBrepInput, and all of them are merged into the first one. A failed
 * check sets internalWarning, marks IsValid false and stops before the item is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cyvovo.Novapoint.Service.Geometry;
using Tekla.Structures.Geometry3d;

namespace NovapointConnector.Class_Feature
{
    public class QuadriBoundedSolid : QuadriImportedFeature
    {
        public NDAPI_BoundedSolid BoundedSolid = new NDAPI_BoundedSolid();

        /// <summary>
        /// Converted boundaries, filled by SetSurfaces and read by CreateAndSetFBrep; TIN faces are
        /// merged before bounded-surface faces.
        /// </summary>
        List<QuadriTinSurface> QuadriTinSurfaces = new List<QuadriTinSurface>();
        List<QuadriBoundedSurface> QuadriBoundedSurfaces = new List<QuadriBoundedSurface>();

        public bool IsValid { get; private set; } = true;
        public string internalWarning = "";

        public NDAPI_TinSurface TinSurface = new NDAPI_TinSurface();
        
        public List<Point> DefiningSurfaceVertices = new List<Point>();


        public QuadriBoundedSolid(QuadriFeature inputFeature, Tekla.Structures.Model.BasePoint inputBasepoint) 
        {
            // TS_Feature is assigned before SetBoundedSolid because that method reads
            // TS_Feature.Geometry rather than its parameter.
            this.TS_Feature = inputFeature;

            if(!SetBoundedSolid(inputFeature))
            {
                this.internalWarning = "Input feature does not contain a bounded solid.\n";
                this.IsValid = false;
                return;
            }

            // A null solid or one with zero boundaries leaves nothing to convert, so the surfaces
            // and item are not built.
            if(this.BoundedSolid == null || this.BoundedSolid.Boundaries.Count <= 0)
            {
                this.internalWarning = "Bounded solid contains no boundaries.\n";
                this.IsValid = false;
                return;
            }

            // SetSurfaces must run first, because CreateAndSetFBrep only reads the surface lists
            // it fills.
            SetSurfaces(inputBasepoint);
            CreateAndSetFBrep();            

            string initialName = ShapeNameHandler.CreateInitialShapeName(this.TS_Feature);
            // The item is built from FBrepInput as CreateAndSetFBrep left it.
            this.TeklaItem = new TS_Item(initialName, this.TS_Feature.QuadriType, this.FBrepInput);
        }

        /// <summary>
        /// Used when the solid comes separately from the feature; this constructor does not check
        /// that the feature's own geometry is a bounded solid.
        /// </summary>
        public QuadriBoundedSolid(QuadriFeature inputFeature, NDAPI_BoundedSolid inputBoundedSolid, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            this.TS_Feature = inputFeature;
            this.BoundedSolid = inputBoundedSolid;

            if (this.BoundedSolid == null || this.BoundedSolid.Boundaries.Count <= 0)
            {
                this.internalWarning = "Bounded solid contains no boundaries.\n";
                this.IsValid = false;
                return;
            }

            SetSurfaces(inputBasepoint);
            CreateAndSetFBrep();

            string initialName = ShapeNameHandler.CreateInitialShapeName(this.TS_Feature);
            this.TeklaItem = new TS_Item(initialName, this.TS_Feature.QuadriType, this.FBrepInput);
        }

        private bool SetBoundedSolid(QuadriFeature inputFeature) 
        {
            NDAPI_BoundedSolid quadriBoundedSolid = TS_Feature.Geometry as NDAPI_BoundedSolid;

            if (quadriBoundedSolid != null)
            {
                BoundedSolid = quadriBoundedSolid;
                return true;
            }
            return false;

        }

        private void SetSurfaces(Tekla.Structures.Model.BasePoint inputBasepoint) 
        {
            // Boundaries that are neither TIN nor bounded surfaces are skipped without a warning.
            foreach (var sufaceBoundary in this.BoundedSolid.Boundaries)
            {
                var quadriTinSurface = sufaceBoundary as NDAPI_TinSurface;
                if (quadriTinSurface != null)
                {
                    QuadriTinSurfaces.Add(new QuadriTinSurface(quadriTinSurface, inputBasepoint));
                    continue;
                }

                var quadriBoundedSurface = sufaceBoundary as NDAPI_BoundedSurface;
                if (quadriBoundedSurface != null) 
                {
                    QuadriBoundedSurface convertedQuadriBoundedSurface = new QuadriBoundedSurface(quadriBoundedSurface, inputBasepoint);

                    // A bounded surface is kept only when its conversion reports an empty
                    // internalError; the other surfaces still form the solid when one is dropped.
                    if (convertedQuadriBoundedSurface.internalError == "")
                    {
                        QuadriBoundedSurfaces.Add(new QuadriBoundedSurface(quadriBoundedSurface, inputBasepoint));
                    }
                    continue;
                }               
            }
        }


        private void CreateAndSetFBrep() 
        {
            List<FacetedBrepInput> surfaceSurfaces = new List<FacetedBrepInput>();

            // With no usable surfaces, FBrepInput is left as it was and only the warning grows;
            // IsValid stays true on this path.
            if (this.QuadriTinSurfaces.Count == 0 && this.QuadriBoundedSurfaces.Count == 0)
            {
                this.internalWarning += ("Failed to get boundaries from bounded solid.\n");
                return;
            }

            foreach (var quadriTinSurface in QuadriTinSurfaces) 
            {
                FacetedBrepInput surfaceFacetedInput = new FacetedBrepInput();
                surfaceFacetedInput.GenerateFacetedBrepInput(quadriTinSurface);
                surfaceSurfaces.Add(surfaceFacetedInput);
            }

            foreach (var quadriBoundedSurface in QuadriBoundedSurfaces)
            {
                FacetedBrepInput surfaceFacetedInput = new FacetedBrepInput();
                surfaceFacetedInput.GenerateFacetedBrepInput(quadriBoundedSurface);
                surfaceSurfaces.Add(surfaceFacetedInput);
            }

            // Every later input is appended into the first. For example, with two TIN faces and
            // one bounded face, index 0 is the first TIN, then i = 1 adds the second TIN and i = 2
            // adds the bounded face.
            for (int i = 1; i < surfaceSurfaces.Count; i++) 
            {
                bool appended;
                surfaceSurfaces[0].Append(surfaceSurfaces[i], out appended);
            }

            this.FBrepInput = surfaceSurfaces[0];
        }
    }
}
