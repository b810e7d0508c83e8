/*
 * Converts the graphics of one element at a time into Geometry objects. Process clears the
 * previous results and the unsupported flag, resets the current transform to identity, and passes
 * the element to the element graphics processor. The Process* methods convert one input each
 * through an injected converter, applying the current transform to curves, solids and meshes. Each
 * success is added to Geometries and returns true. A failure sets UnsupportedGeometryFound and
 * returns false. The Announce* methods set the transform that later conversions use.
 */
using System;
using System.Collections.Generic;
using Bentley.DgnPlatformNET;
using OpenRoadsQuadri.OpenRoads.Proxies;
using Trimble.Quadri.ConnectorCommon.Logging;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    internal class GeometryConversionProcessor : IGeometryConversionProcessor
    {
        /// <summary>
        /// Returns the internal list itself, so the next Process call empties what callers hold
        /// unless they copy it first.
        /// </summary>
        public IEnumerable<Geometry> Geometries => _geometries;

        /// <summary>
        /// Once set by a failed conversion it stays true until the next Process call, so it reports
        /// whether anything in the whole element failed.
        /// </summary>
        public bool UnsupportedGeometryFound { get; set; }

        private readonly List<Geometry> _geometries = new List<Geometry>();
        private readonly ILogger _logger;
        private readonly IDTransform3dProvider _transform3dProvider;
        private readonly IOpenRoadsSurface _openRoadsSurface;
        private readonly IOpenRoadsCurveVector _openRoadsCurveVector;
        private readonly IMicroStationElementGraphicsProcessor _elementGraphicsProcessor;
        private readonly IOpenRoadsCurve _openRoadsCurve;
        private readonly IOpenRoadsSolid _openRoadsSolid;
        /// <summary>
        /// Starts as identity and is replaced by AnnounceTransform; every curve, solid and mesh
        /// conversion reads whatever value is current when it runs.
        /// </summary>
        private IDTransform3dProxy _currentTransform;

        public GeometryConversionProcessor(ILogger logger,
            IOpenRoadsCurve openRoadsCurve,
            IOpenRoadsSolid openRoadsSolid,
            IDTransform3dProvider transform3dProvider,
            IOpenRoadsSurface openRoadsSurface,
            IOpenRoadsCurveVector openRoadsCurveVector,
            IMicroStationElementGraphicsProcessor elementGraphicsProcessor)
        {
            _logger = logger;
            _openRoadsCurve = openRoadsCurve;
            _transform3dProvider = transform3dProvider;
            _openRoadsSurface = openRoadsSurface;
            _openRoadsCurveVector = openRoadsCurveVector;
            _elementGraphicsProcessor = elementGraphicsProcessor;
            _currentTransform = _transform3dProvider.CreateIdentity();
            _openRoadsSolid = openRoadsSolid;
        }

        public void Process(IElementProxy element)
        {
            // Clearing first makes each element's results stand alone rather than build up across
            // elements.
            _geometries.Clear();
            UnsupportedGeometryFound = false;
            // HACK: reset the transform variable here
            // because processing is triggered somewhere
            // where it would otherwise not have been cleared. 
            _currentTransform = _transform3dProvider.CreateIdentity();
            _elementGraphicsProcessor.Process(element);
        }

        /// <summary>
        /// The transform stays in effect for all later conversions until it is replaced or Process
        /// runs again.
        /// </summary>
        public void AnnounceTransform(IDTransform3dProxy transform)
        {
            _currentTransform = transform;
        }

        public void AnnounceIdentityTransform()
        {
            _currentTransform = _transform3dProvider.CreateIdentity();
        }

        public bool ProcessCurveVector(ICurveVectorProxy curves, bool isFilled)
        {
            try
            {
                // A parity region becomes one geometry from the curve vector converter, and the
                // fill flag plays no part in it.
                if (curves.IsParityRegion)
                {
                    var regionBase = _openRoadsCurveVector.ProcessParityRegionCurveVector(curves, _currentTransform);
                    _geometries.Add(regionBase);
                    return true;
                }

                var curveVT = _openRoadsCurve.CreateCurve(curves, _currentTransform);

                // A filled curve becomes the outer ring of a bounded surface with no inner rings;
                // an unfilled one is added as the bare curve.
                if (isFilled)
                {
                    var ba = new NDAPI_BoundedSurface()
                    {
                        OuterRing = curveVT,
                    };
                    _geometries.Add(ba);
                }
                else
                    _geometries.Add(curveVT);

                return true;
            }
            catch (Exception e)
            {
                // Any conversion exception is logged with its details and counts as unsupported
                // instead of stopping the element.
                _logger.Log($"Unsupported curve vector", LogEntryType.Warning, e);
                UnsupportedGeometryFound = true;
            }

            return false;
        }

        public bool ProcessSolidPrimitive(ISolidPrimitiveProxy primitive)
        {
            try
            {
                var res = _openRoadsSolid.CreateSolid(primitive, _currentTransform);
                _geometries.Add(res);
                return true;
            }
            catch (Exception e)
            {
                _logger.Log($"Unsupported solid primitive {primitive}", LogEntryType.Warning, e);
                UnsupportedGeometryFound = true;
            }

            return false;
        }

        public bool ProcessCurvePrimitive(ICurvePrimitiveProxy curve, bool isClosed, bool isFilled)
        {
            // Curve primitives are never converted: whatever the arguments, this logs, sets the
            // flag and returns false.
            _logger.Log("Unsupported curve", LogEntryType.Warning, null);
            UnsupportedGeometryFound = true;
            return false;
        }

        public bool ProcessSurface(IMicroStationBSplineSurfaceProxy surface)
        {
            try
            {
                // Surfaces are converted without the current transform. A null result falls
                // through to set the flag without any log entry.
                var res = _openRoadsSurface.CreateNurbsSurface(surface);
                if (res != null)
                {
                    _geometries.Add(res);
                    return true;
                }
            }
            catch
            {
                // The exception itself is not passed to the logger here.
                _logger.Log($"Unsupported surface", LogEntryType.Warning, null);
            }

            UnsupportedGeometryFound = true;
            return false;
        }

        public bool ProcessFacets(IPolyfaceHeaderProxy meshData, bool filled)
        {
            // The mesh is transformed before conversion, outside the try, so an exception from
            // this call is not caught here and does not set the flag.
            meshData.Transform(_currentTransform, false);

            try
            {
                var res = _openRoadsSurface.ConvertToSolid(meshData);
                if (res != null)
                {
                    _geometries.Add(res);
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.Log($"Unable to process mesh", LogEntryType.Warning, e);
            }

            // Reached when conversion throws or returns null.
            UnsupportedGeometryFound = true;
            return false;
        }
    }
}
