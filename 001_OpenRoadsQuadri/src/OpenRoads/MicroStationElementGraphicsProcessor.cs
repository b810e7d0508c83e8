/*
 * Bridges the Bentley element-graphics walk to a GeometryConversionProcessor. Process hands the
 * wrapped element to ElementGraphicsOutput with this object as the receiver, and the platform then
 * calls the overrides below for each piece of geometry. Each callback wraps the Bentley value in
 * its proxy, forwards it, and maps the processor's true or false answer to BentleyStatus.Success
 * or Error. GeometryConversionProcessor must be assigned before Process is called, because every
 * callback dereferences it. Facet options are built once, on first request, and are reused for
 * later elements.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.DgnPlatformNET;
using Bentley.GeometryNET;
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    [ExcludeFromCodeCoverage]//Excluded cause it's not possible to mock Bentley classes.
    internal class MicroStationElementGraphicsProcessor : ElementGraphicsProcessor, IMicroStationElementGraphicsProcessor
    {
        /// <summary>
        /// Null until GetFacetOptions first runs ConfigureFacetOptions; after that the same
        /// instance is returned on every call.
        /// </summary>
        private FacetOptions _facetOptions;
        public IGeometryConversionProcessor GeometryConversionProcessor { get; set; }

        public void Process(IElementProxy element)
        {
            // The cast requires the concrete ElementProxy; any other IElementProxy implementation
            // throws InvalidCastException here.
            ElementGraphicsOutput.Process(((ElementProxy)element).BackingElement, this);
        }
        
        public override FacetOptions GetFacetOptions()
        {
            if (_facetOptions == null)
            {
                ConfigureFacetOptions();
            }
            return _facetOptions;
        }

        public override void AnnounceTransform(DTransform3d transform)
        {
            GeometryConversionProcessor.AnnounceTransform(new DTransform3dProxy(transform));
        }

        public override void AnnounceIdentityTransform()
        {
            GeometryConversionProcessor.AnnounceIdentityTransform();
        }
        
        public override BentleyStatus ProcessCurveVector(CurveVector curves, bool isFilled)
        {
            return GeometryConversionProcessor.ProcessCurveVector(new CurveVectorProxy(curves), isFilled) ? BentleyStatus.Success : BentleyStatus.Error;
        }
        
        public override BentleyStatus ProcessSolidPrimitive(SolidPrimitive primitive)
        {
            return GeometryConversionProcessor.ProcessSolidPrimitive(new SolidPrimitiveProxy(primitive)) ? BentleyStatus.Success : BentleyStatus.Error;
        }

        public override BentleyStatus ProcessCurvePrimitive(Bentley.GeometryNET.CurvePrimitive curve, bool isClosed, bool isFilled)
        {
            return GeometryConversionProcessor.ProcessCurvePrimitive(new CurvePrimitiveProxy(curve), isClosed, isFilled) ? BentleyStatus.Success : BentleyStatus.Error;
        }

        public override BentleyStatus ProcessSurface(MSBsplineSurface surface)
        {
            return GeometryConversionProcessor.ProcessSurface(new MicroStationBSplineSurfaceProxy(surface)) ? BentleyStatus.Success : BentleyStatus.Error;
        }

        public override BentleyStatus ProcessFacets(PolyfaceHeader meshData, bool filled)
        {
            return GeometryConversionProcessor.ProcessFacets(new PolyfaceHeaderProxy(meshData), filled) ? BentleyStatus.Success : BentleyStatus.Error;
        }
        
        public override bool ProcessAsFacets(bool isPolyface)
        {
            // Returning true here and false from ProcessAsBody asks the platform for faceted
            // meshes, which then arrive through ProcessFacets.
            return true;
        }

        public override bool ProcessAsBody(bool isCurved)
        {
            return false;
        }
        
        private void ConfigureFacetOptions()
        {
            _facetOptions = new FacetOptions();
            _facetOptions.SetDefaults();
            _facetOptions.SetCurveDefaultsDefaults();
            // Normals and parameters are requested so that each delivered facet set carries them
            // alongside the vertices.
            _facetOptions.NormalsRequired = true;
            _facetOptions.ParamsRequired = true;
        }
    }
}
