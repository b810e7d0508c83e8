/*
 * Turns geometry items received from Quadri, grouped in a dictionary by geometry type name, into
 * TBC project objects, and records how each one fared. ImportMultiGeo runs one handler per type
 * key in a fixed order. Each handler casts its items, asks the TBC interface or surface provider
 * to build an object, and reports the outcome through ImportSuccess or ImportFailure. It then
 * removes its key, so the dictionary shrinks as the import goes on. Polylines must run before TIN
 * surfaces, because the surface components that polylines store in the ImportCache are read back
 * when surfaces are built. RawDataBlock and the static CurrentTask are set beforehand and read
 * during the import.
 */
using Microsoft.Extensions.Logging;
using Novapoint.Service.TaskConnector;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Cyvovo.Novapoint.Service.Geometry;
using TBCQuadri.Proxies;
using TBCQuadri.Utilities;
using Trimble.Vce.Alignment.Linestring;
using Trimble.Vce.Alignment.RoadIntersection;
using Trimble.Vce.Core;
using Trimble.Vce.Coordinates;
using Trimble.Vce.Core.Features;
using Trimble.Vce.Data.Construction.IFC;
using Trimble.Vce.Data.Construction.IFC.DataRecords;
using Trimble.Vce.Gem;
using Trimble.Vce.Interfaces.BIMInterfaces;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.Core;
using Trimble.Vce.Interfaces.FeatureDefinitions;
using Trimble.Vce.Interfaces.SnapIn;
using Trimble.Vce.Quadri;
using Attribute = Novapoint.Service.TaskConnector.Attribute;
using Exception = System.Exception;

namespace TBCQuadri
{
    /// <summary>
    /// Every type handler takes the same caller-owned lists and changes them in place: importedList
    /// collects the created objects, failedList collects the features that failed or are
    /// unsupported, and geometryTypes is emptied key by key.
    /// </summary>
    internal class MultiGeometryImporter
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Builds curves, points, arcs, circles, line strings, design curves and solids in the TBC
        /// project, and detects whether an extrusion solid is a pipe.
        /// </summary>
        private readonly ITbcInterface _tbcCommunication;
        /// <summary>
        /// Builds TIN surfaces from Quadri data, either as one Model3D or, for a multi-geometry
        /// with a single surface, as a shell object.
        /// </summary>
        private readonly ITbcSurfaceProvider _tbcSurfaceProvider;
        /// <summary>
        /// Receives one success or failure entry per geometry item, keyed by the item's name and
        /// feature.
        /// </summary>
        private readonly QuadriSummaryFormHelper _summaryForm;
        private readonly IRawDataContainerProxy _rawDataContainer;

        /// <summary>
        /// Decides how feature attributes are written for objects that are not IFC meshes.
        /// NoAttributes skips them entirely. UseExisting keeps a non-empty incoming code and name.
        /// Any other mode, including this default, replaces the code and name with a generated one.
        /// </summary>
        public FeatureDefinitionMode FeatureDefinitionMode { get; set; } = FeatureDefinitionMode.UseQuadri;

        public MultiGeometryImporter(ILogger logger, ITbcInterface tbcCommunication, ITbcSurfaceProvider tbcSurfaceProvider, 
            QuadriSummaryFormHelper summaryForm, IRawDataContainerProxy rawDataContainer)
        {
            _logger = logger;
            _tbcCommunication = tbcCommunication;
            _tbcSurfaceProvider = tbcSurfaceProvider;
            _summaryForm = summaryForm;
            _rawDataContainer = rawDataContainer;
        }

        /// <summary>
        /// Stays null until BeginRawDataBlock runs. It is passed to the feature definition helper
        /// during attribute import, and CompleteRawDataBlock does nothing while it is null.
        /// </summary>
        private IRawDataBlockProxy RawDataBlock { get; set; }

        /// <summary>
        /// Call this before ImportMultiGeo so that feature definitions created during the import
        /// receive this block instead of null. Each call adds a new block to the container and
        /// replaces the previous reference.
        /// </summary>
        public void BeginRawDataBlock(IProject project, string taskName)
        {
            RawDataBlock = GetCurrentOperationRawDataBlock(project, taskName);
        }

        /// <summary>
        /// Links the created objects to the block. Every serial number given is added, with no
        /// check for duplicates or for numbers that are already present.
        /// </summary>
        public void CompleteRawDataBlock(IEnumerable<uint> serialNumbers)
        {
            if (RawDataBlock == null)
                return;

            foreach (var serialNumber in serialNumbers)
            {
                RawDataBlock.RelatedObjects.Add(serialNumber);
            }
        }

        /// <summary>
        /// Adds a fresh raw data block to the project's container and fills its file properties so
        /// that the import appears as one named source operation.
        /// </summary>
        private IRawDataBlockProxy GetCurrentOperationRawDataBlock(IProject project, string taskName)
        {
            var rawDataBlock = _rawDataContainer.AddRawDataBlock(project);
            // Splitting on the characters that are invalid in file names and joining with "_"
            // replaces each such character with one underscore. For example, each ':' in the time
            // part becomes '_', and two invalid characters in a row give two underscores.
            rawDataBlock.FileProperties.FullName = string.Join("_", $"Import from Quadri Task '{taskName}' at {DateTime.Now}".Split(Path.GetInvalidFileNameChars()));
            // UniqueId is derived from the file properties after FullName has been assigned.
            // CreationTimeString is only set afterwards.
            rawDataBlock.UniqueId = rawDataBlock.FileProperties.ComputeFileHashCode();
            rawDataBlock.FileProperties.CreationTimeString = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
            return rawDataBlock;
        }

        /// <summary>
        /// Handlers run in this order: polylines, TIN surfaces, multi-geometries, bounded solids,
        /// bounded surfaces, design curves, extended design curves, line strings, arcs, circles,
        /// points and extrusion solids. Cancellation is checked between steps. An early return
        /// leaves the keys that have not been handled in geometryTypes, with no failures recorded
        /// for them.
        /// </summary>
        public void ImportMultiGeo(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList,
            List<Feature> failedList, List<Geometry> unsupportedList, List<string> unsupportedTypes, CancellationToken cancellationToken = default)
        {
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // Must precede ImportTinSurfaces, because each imported polyline is stored in
                // importCache.SurfaceComponents, which the surface import then queries.
                ImportPolylines(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportTinSurfaces(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportMultiGeos(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportBoundedSolids(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportBoundedSurfaces(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportDesignCurves(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportExtendedDesignCurves(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportLineStrings(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportArcs(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportCircles(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportPoints(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ImportExtrusionSolids(importCache, project, geometryTypes, importedList, failedList, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // Any key still present at this point had no handler. Its type name is added once
                // to unsupportedTypes, and each of its items is added to unsupportedList and
                // reported as Unsupported.
                var keysToRemove = new List<string>();
                foreach (string key in geometryTypes.Keys)
                {
                    if (!unsupportedTypes.Contains(key))
                    {
                        unsupportedTypes.Add(key);
                    }

                    foreach (GeometryItem geometryItem in geometryTypes[key])
                    {
                        unsupportedList.Add(geometryItem.Geometry);
                        ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Unsupported);
                    }

                    // Keys are collected first and removed after the loop, because removing
                    // entries from a Dictionary while enumerating its Keys would throw.
                    keysToRemove.Add(key);
                }

                foreach (var key in keysToRemove)
                {
                    geometryTypes.Remove(key);
                }
            }
            catch (Exception e)
            {
                // When a handler throws, the keys already removed by earlier handlers are gone, so
                // this cleanup only sees the type that failed and those after it. Items whose
                // Status was set by ImportSuccess are not reported again. Every other item is
                // reported as Failed, and unsupportedTypes is not updated.
                _logger.LogError(e, "Error when receiving data from Quadri");

                // All remaining keys are cleared, so the caller receives an empty dictionary after
                // an exception, just as it does after a run that finishes normally.
                var keysToRemove = new List<string>();
                foreach (string key in geometryTypes.Keys)
                {
                    foreach (GeometryItem geometryItem in geometryTypes[key])
                    {
                        if (!geometryItem.Status)
                        {
                            ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                        }
                    }

                    keysToRemove.Add(key);
                }

                foreach (var key in keysToRemove)
                {
                    geometryTypes.Remove(key);
                }
            }
        }

        /// <summary>
        /// Items under "NDAPI_Polyline" are cast to NDAPI_Polyline, so the list is expected to hold
        /// only that type. A wrong type throws and is handled by the catch in ImportMultiGeo.
        /// </summary>
        private void ImportPolylines(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList, CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_Polyline", out List<GeometryItem> polylineGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_Polyline"} has {polylineGeometryItems.Count} entities.");

                int counter = 0;
                foreach (GeometryItem geometryItem in polylineGeometryItems)
                {
                    // Cancellation is only checked on items 0, 10, 20 and so on. Up to nine more
                    // items may be imported after a cancel request before the loop notices it.
                    if (counter % 10 == 0 && cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // The curve is built as a surface curve when the feature has an attribute
                    // whose key is exactly "Surface Name", whatever its value.
                    bool isSurface = geometryItem.Feature.Attributes.Any(kvp => kvp.Key == "Surface Name");
                    ISnapIn polylineSnapIn = _tbcCommunication.ImportNDAPI_Curve(project, (NDAPI_Polyline)geometryItem.Geometry, geometryItem.Name, geometryItem.LayerSerial,
                                                                                 geometryItem.Color, isSurface);

                    if (polylineSnapIn != null)
                    {
                        ImportSuccess(project, geometryItem, importedList, polylineSnapIn, importCache.FeatureCodeCache);
                        // Registered as a reference line only when the cache finds a corridor for
                        // this feature. Otherwise the null-conditional skips the call.
                        importCache.Corridors.GetCorridor(geometryItem.Feature)?.AddReferenceLine(polylineSnapIn.SerialNumber);
                        // Each imported polyline is stored by its feature so that a later TIN
                        // surface can use it as a component.
                        importCache.SurfaceComponents.StoreComponent(geometryItem.Feature, polylineSnapIn);
                    }
                    else
                    {
                        ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                    }

                    counter++;
                }

                // The key is only removed after the whole list has been processed. A cancelled run
                // returns before this line and leaves the key in place.
                geometryTypes.Remove("NDAPI_Polyline");
            }
        }

        /// <summary>
        /// Each TIN item becomes its own surface, built from a one-element list. Cancellation is
        /// checked on every fifth item (0, 5, 10, …).
        /// </summary>
        private void ImportTinSurfaces(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList,
            CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_TinSurface", out List<GeometryItem> surfaceGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_TinSurface"} has {surfaceGeometryItems.Count} entities.");

                int counter = 0;
                foreach (GeometryItem geometryItem in surfaceGeometryItems)
                {
                    if (counter % 5 == 0 && cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Components are looked up by the surface item's name. A null result is
                    // replaced by an empty list before the call, so the provider never receives
                    // null here.
                    IList<ISnapIn> components = importCache.SurfaceComponents.GetComponents(geometryItem.Name);

                    Model3D surface = _tbcSurfaceProvider.ImportNDAPI_TinSurfaces(project, new List<NDAPI_TinSurface>() { (NDAPI_TinSurface)geometryItem.Geometry }, geometryItem.Name,
                                                                                  geometryItem.Color, geometryItem.Classification, components ?? new List<ISnapIn>());

                    if (surface != null)
                    {
                        ImportSuccess(project, geometryItem, importedList, surface, importCache.FeatureCodeCache);
                        // Only successful surfaces with a matching corridor are added as reference
                        // surfaces.
                        importCache.Corridors.GetCorridor(geometryItem.Feature)?.AddReferenceSurface(surface.SerialNumber);
                    }
                    else
                    {
                        ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                    }

                    counter++;
                }

                geometryTypes.Remove("NDAPI_TinSurface");
            }
        }

        /// <summary>
        /// A multi-geometry is handled according to how many TIN surfaces it contains, and any
        /// non-TIN members are ignored.
        /// </summary>
        private void ImportMultiGeos(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList,
            CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_MultiGeometry", out List<GeometryItem> multiGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_MultiGeometry"} has {multiGeometryItems.Count} entities.");

                int counter = 0;
                foreach (GeometryItem geometryItem in multiGeometryItems)
                {
                    if (counter % 5 == 0 && cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    NDAPI_MultiGeometry multiGeo = (NDAPI_MultiGeometry)geometryItem.Geometry;

                    List<NDAPI_TinSurface> allSurfaces = new List<NDAPI_TinSurface>();
                    // Collects only the NDAPI_TinSurface entries. For example, a multi-geometry
                    // holding two TIN surfaces and one polyline yields a list of two, and takes
                    // the merged-surface branch below.
                    foreach (Geometry multiGeoEntry in multiGeo.Geometries)
                    {
                        if (multiGeoEntry is NDAPI_TinSurface surface)
                        {
                            allSurfaces.Add(surface);
                        }
                    }

                    // A single surface is imported as a shell with layer and task name, and it is
                    // not registered with any corridor.
                    if (allSurfaces.Count == 1)
                    {
                        ISnapIn surface = _tbcSurfaceProvider.ImportNDAPI_TinSurfacesAsShell(project, allSurfaces, geometryItem.Name, geometryItem.Color, geometryItem.Classification, geometryItem.LayerSerial,
                                                                                          GetCurrentTaskName());
                        if (surface != null)
                        {
                            ImportSuccess(project, geometryItem, importedList, surface, importCache.FeatureCodeCache);
                        }
                        else
                        {
                            ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                        }
                    }
                    else if (allSurfaces.Count > 0)
                    {
                        Model3D surface = _tbcSurfaceProvider.ImportNDAPI_TinSurfaces(project, allSurfaces, geometryItem.Name, geometryItem.Color, geometryItem.Classification, null);
                        if (surface != null)
                        {
                            ImportSuccess(project, geometryItem, importedList, surface, importCache.FeatureCodeCache);
                            importCache.Corridors.GetCorridor(geometryItem.Feature)?.AddReferenceSurface(surface.SerialNumber);
                        }
                        else
                        {
                            ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                        }
                    }
                    else
                    {
                        ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Unsupported);
                    }

                    counter++;
                }

                geometryTypes.Remove("NDAPI_MultiGeometry");
            }
        }

        /// <summary>
        /// Each bounded solid becomes one TBC solid, labelled with the current task name.
        /// Cancellation is checked before every item.
        /// </summary>
        private void ImportBoundedSolids(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList,
            CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_BoundedSolid", out List<GeometryItem> solidGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_BoundedSolid"} has {solidGeometryItems.Count} entities.");

                foreach (GeometryItem geometryItem in solidGeometryItems)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    ISnapIn solidSnapIn = _tbcCommunication.CreateTbcSolidFromQuadriSolid(project, (NDAPI_BoundedSolid)geometryItem.Geometry, geometryItem.Color,
                                                                                          geometryItem.Name, geometryItem.LayerSerial, GetCurrentTaskName());
                    if (solidSnapIn != null)
                    {
                        ImportSuccess(project, geometryItem, importedList, solidSnapIn, importCache.FeatureCodeCache);
                    }
                    else
                    {
                        ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                    }
                }

                geometryTypes.Remove("NDAPI_BoundedSolid");
            }
        }

        /// <summary>
        /// A bounded surface is imported as curves only, an outer ring plus its inner rings, each
        /// built on the same layer and colour. The outer ring alone decides success or failure.
        /// </summary>
        private void ImportBoundedSurfaces(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList,
            CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_BoundedSurface", out List<GeometryItem> surfaceGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_BoundedSurface"} has {surfaceGeometryItems.Count} entities.");

                foreach (GeometryItem geometryItem in surfaceGeometryItems)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    NDAPI_BoundedSurface boundedSurface = (NDAPI_BoundedSurface)geometryItem.Geometry;

                    // The optional surface flag is not passed here, so the curve is built with
                    // that parameter's default.
                    ISnapIn outerRing = _tbcCommunication.ImportNDAPI_Curve(project, boundedSurface.OuterRing, geometryItem.Name,
                                                                            geometryItem.LayerSerial, geometryItem.Color);

                    if (outerRing != null)
                    {
                        ImportSuccess(project, geometryItem, importedList, outerRing, importCache.FeatureCodeCache);
                    }
                    else
                    {
                        ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                        // When the outer ring fails, the inner rings of that surface are skipped.
                        continue;
                    }

                    // Inner ring results are discarded. They are not added to importedList, the
                    // summary, QuadriInfo or attributes, and a failing inner ring is not reported.
                    foreach (var innerRing in boundedSurface.InnerRings)
                    {
                        _tbcCommunication.ImportNDAPI_Curve(project, innerRing, geometryItem.Name, geometryItem.LayerSerial, geometryItem.Color);
                    }
                }

                geometryTypes.Remove("NDAPI_BoundedSurface");
            }
        }

        /// <summary>
        /// Plain design curves and extended design curves share one import routine. Each key is
        /// removed only if that routine was entered.
        /// </summary>
        private void ImportDesignCurves(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList,
            CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_DesignCurve", out List<GeometryItem> designCurveGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_DesignCurve"} has {designCurveGeometryItems.Count} entities.");

                ImportAllDesignCurves(importCache, project, designCurveGeometryItems, importedList, failedList, cancellationToken);

                geometryTypes.Remove("NDAPI_DesignCurve");
            }
        }

        /// <summary>
        /// Items under the extended key are also cast to NDAPI_DesignCurve inside
        /// ImportAllDesignCurves.
        /// </summary>
        private void ImportExtendedDesignCurves(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList,
            CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_ExtendedDesignCurve", out List<GeometryItem> extendedDesignCurveGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_ExtendedDesignCurve"} has {extendedDesignCurveGeometryItems.Count} entities.");

                ImportAllDesignCurves(importCache, project, extendedDesignCurveGeometryItems, importedList, failedList, cancellationToken);

                geometryTypes.Remove("NDAPI_ExtendedDesignCurve");
            }
        }

        /// <summary>
        /// Same pattern as the polyline handler: one TBC line per item, and cancellation checked
        /// only on every tenth item.
        /// </summary>
        private void ImportLineStrings(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList,
            CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_LineString", out List<GeometryItem> lineStringGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_LineString"} has {lineStringGeometryItems.Count} entities.");

                int counter = 0;
                foreach (GeometryItem geometryItem in lineStringGeometryItems)
                {
                    if (counter % 10 == 0 && cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    ISnapIn lineSnapIn = _tbcCommunication.ImportNDAPI_LineString(project, (NDAPI_LineString)geometryItem.Geometry,
                                                                               geometryItem.Name, geometryItem.LayerSerial, geometryItem.Color);
                    if (lineSnapIn != null)
                    {
                        ImportSuccess(project, geometryItem, importedList, lineSnapIn, importCache.FeatureCodeCache);
                    }
                    else
                    {
                        ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                    }

                    counter++;
                }

                geometryTypes.Remove("NDAPI_LineString");
            }
        }

        /// <summary>
        /// Items are imported as three-point arcs, one object per item, and cancellation is checked
        /// before every item.
        /// </summary>
        private void ImportArcs(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList,
            CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_Arc3P", out List<GeometryItem> arcGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_Arc3P"} has {arcGeometryItems.Count} entities.");

                foreach (GeometryItem geometryItem in arcGeometryItems)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    ISnapIn arcSnapIn = _tbcCommunication.ImportNDAPI_Arc3P(project, (NDAPI_Arc3P)geometryItem.Geometry,
                                                                             geometryItem.Name, geometryItem.LayerSerial, geometryItem.Color);
                    if (arcSnapIn != null)
                    {
                        ImportSuccess(project, geometryItem, importedList, arcSnapIn, importCache.FeatureCodeCache);
                    }
                    else
                    {
                        ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                    }
                }

                geometryTypes.Remove("NDAPI_Arc3P");
            }
        }

        /// <summary>
        /// Each circle item becomes one TBC circle, with cancellation checked before every item.
        /// </summary>
        private void ImportCircles(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList,
            CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_Circle", out List<GeometryItem> circleGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_Circle"} has {circleGeometryItems.Count} entities.");

                foreach (GeometryItem geometryItem in circleGeometryItems)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    ISnapIn circleSnapIn = _tbcCommunication.ImportNDAPI_Circle(project, (NDAPI_Circle)geometryItem.Geometry,
                                                                              geometryItem.Name, geometryItem.LayerSerial, geometryItem.Color);
                    if (circleSnapIn != null)
                    {
                        ImportSuccess(project, geometryItem, importedList, circleSnapIn, importCache.FeatureCodeCache);
                    }
                    else
                    {
                        ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                    }
                }

                geometryTypes.Remove("NDAPI_Circle");
            }
        }

        /// <summary>
        /// Each point item becomes one TBC point. For points, CreateFeatureData can reuse the
        /// point's own feature code.
        /// </summary>
        private void ImportPoints(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList, List<Feature> failedList,
            CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_Point", out List<GeometryItem> pointGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_Point"} has {pointGeometryItems.Count} entities.");

                foreach (GeometryItem geometryItem in pointGeometryItems)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    ISnapIn pointSnapIn = _tbcCommunication.ImportNDAPI_Point(project, (NDAPI_Point)geometryItem.Geometry, geometryItem.Name, geometryItem.LayerSerial, geometryItem.Color);

                    if (pointSnapIn != null)
                    {
                        ImportSuccess(project, geometryItem, importedList, pointSnapIn, importCache.FeatureCodeCache);
                    }
                    else
                    {
                        ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                    }
                }

                geometryTypes.Remove("NDAPI_Point");
            }
        }

        /// <summary>
        /// Each extrusion solid produces up to two objects: its path curve, when the path is a
        /// polyline or line string, and the solid itself. The solid is attempted whether or not the
        /// path import worked.
        /// </summary>
        private void ImportExtrusionSolids(ImportCache importCache, IProject project, Dictionary<string, List<GeometryItem>> geometryTypes, List<ISnapIn> importedList,
            List<Feature> failedList, CancellationToken cancellationToken = default)
        {
            if (geometryTypes.TryGetValue("NDAPI_ExtrusionSolid", out List<GeometryItem> solidGeometryItems))
            {
                _logger.LogInformation($"Geometry Item {"NDAPI_ExtrusionSolid"} has {solidGeometryItems.Count} entities.");

                foreach (GeometryItem geometryItem in solidGeometryItems)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Items that are not NDAPI_ExtrusionSolid are skipped without any success or
                    // failure being recorded, but the key is still removed at the end.
                    if (geometryItem.Geometry is NDAPI_ExtrusionSolid extrusionSolid)
                    {
                        NDAPI_Curve extrusionPath = extrusionSolid.ExtrusionCurve;

                        ISnapIn pathSnapIn = null;
                        if (extrusionPath is NDAPI_Polyline polyline)
                        {
                            // FirstOrDefault on KeyValuePair returns a default pair whose Value is
                            // null when the attribute is missing. So surfaceName != null is false
                            // both when the key is absent and when its value is null.
                            string surfaceName = geometryItem.Feature.Attributes.Where(kvp => kvp.Key == "Surface Name").FirstOrDefault().Value;
                            pathSnapIn = _tbcCommunication.ImportNDAPI_Curve(project, polyline, geometryItem.Name, geometryItem.LayerSerial, geometryItem.Color, surfaceName != null);
                            if (pathSnapIn != null)
                            {
                                // The path object is added straight to importedList, so it gets no
                                // summary entry, no QuadriInfo and no attributes, and the item's
                                // Status is not changed.
                                importedList.Add(pathSnapIn);
                            }
                        }
                        else if (extrusionPath is NDAPI_LineString lineString)
                        {
                            pathSnapIn = _tbcCommunication.ImportNDAPI_LineString(project, lineString, geometryItem.Name, geometryItem.LayerSerial, geometryItem.Color);
                            if (pathSnapIn != null)
                            {
                                importedList.Add(pathSnapIn);
                            }
                        }
                        else
                        {
                            _logger.LogWarning("Unable to make a TBC Line from ExtrusionPath of Quadri NDAPI_ExtrusionSolid " + geometryItem.Name);
                        }

                        ISnapIn solidSnapIn = _tbcCommunication.CreateTbcSolidFromQuadriExtrusionSolid(project, extrusionSolid, geometryItem.Color, geometryItem.Name, geometryItem.Classification,
                                                                                                       geometryItem.LayerSerial, GetCurrentTaskName(), _logger);

                        if (solidSnapIn != null)
                        {
                            // Pipe attributes are added to the feature before ImportSuccess, so
                            // they reach FillAttributesForFeature along with the other attributes.
                            // InvariantCulture keeps the decimal point fixed, for example "0.5"
                            // and never "0,5".
                            if (_tbcCommunication.ExtrusionSolidIsPipe(extrusionSolid, out double diameter, out double thickness))
                            {
                                geometryItem.Feature.Attributes.Add(new KeyValuePair<string, string>("Pipe Diameter", diameter.ToString(CultureInfo.InvariantCulture)));
                                geometryItem.Feature.Attributes.Add(new KeyValuePair<string, string>("Pipe Thickness", thickness.ToString(CultureInfo.InvariantCulture)));
                            }
                            ImportSuccess(project, geometryItem, importedList, solidSnapIn, importCache.FeatureCodeCache);
                        }
                        else
                        {
                            ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                        }
                    }
                }

                geometryTypes.Remove("NDAPI_ExtrusionSolid");
            }
        }

        /// <summary>
        /// Imports each design curve as one TBC line and reports the outcome. Because cancellation
        /// returns from here, the calling handler then removes its key even though the list was
        /// only partly processed.
        /// </summary>
        private void ImportAllDesignCurves(ImportCache importCache, IProject project, List<GeometryItem> designCurves, List<ISnapIn> importedList, List<Feature> failedList,
                                           CancellationToken cancellationToken = default)
        {
            foreach (GeometryItem geometryItem in designCurves)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ISnapIn lineSnapIn = _tbcCommunication.ImportNDAPI_DesignCurve(project, (NDAPI_DesignCurve)geometryItem.Geometry,
                    geometryItem.Name, geometryItem.LayerSerial, geometryItem.Color);

                if (lineSnapIn != null)
                {
                    ImportSuccess(project, geometryItem, importedList, lineSnapIn, importCache.FeatureCodeCache);
                }
                else
                {
                    ImportFailure(geometryItem.Feature, geometryItem.Name, failedList, EntityProcessedStatus.Failed);
                }
            }
        }

        /// <summary>
        /// The order matters: the object is recorded, the summary updated, a QuadriInfo link
        /// created and the attributes written, and only then is Status set to true. The catch in
        /// ImportMultiGeo uses Status to avoid reporting an imported item as failed.
        /// </summary>
        public void ImportSuccess(IProject project, GeometryItem geometryItem, List<ISnapIn> importedList, ISnapIn snap, HashSet<FeatureCodeCacheItem> featureCodeCache)
        {
            importedList.Add(snap);
            _summaryForm.AddImportSuccess(geometryItem.Name, geometryItem.Feature);
            // A null task is passed, so the link carries no TaskGuid. When the feature has no
            // source GUID, no link is created at all.
            CreateQuadriInfo(project, snap, geometryItem.Feature, null);
            FillAttributesForFeature(project, geometryItem.Feature.Attributes, snap, geometryItem.FeatureCode, featureCodeCache);
            geometryItem.Status = true;
        }

        /// <summary>
        /// Only records the failure. Status is left as it was, and no TBC object is touched.
        /// </summary>
        public void ImportFailure(Feature feature, string name, List<Feature> failedList, EntityProcessedStatus reason)
        {
            failedList.Add(feature);
            _summaryForm.AddImportFailure(name, feature, reason);
        }

        /// <summary>
        /// IFC meshes always receive their attributes as BIM properties, whatever
        /// FeatureDefinitionMode says. Other objects receive feature definition attributes unless
        /// the mode is NoAttributes.
        /// </summary>
        private void FillAttributesForFeature(IProject project, List<KeyValuePair<string, string>> inputAttributes, ISnapIn snap, string featureCode,
            HashSet<FeatureCodeCacheItem> featureCodeCacheItems)
        {
            if (snap is IFCMesh ifcMesh)
            {
                List<KeyValuePair<string, string>> propertiesToImport = RemoveConnectorAttributes(inputAttributes);
                if (propertiesToImport.Count > 0)
                {
                    ImportBimEntityAttributes(ifcMesh, propertiesToImport);
                }
            }
            else if (FeatureDefinitionMode != FeatureDefinitionMode.NoAttributes)
            {
                var featureData = CreateFeatureData(snap, featureCode, inputAttributes);
                if (featureData != null)
                {
                    ImportFeatureAttributes(project, snap, featureData, featureCodeCacheItems);
                }
            }
        }

        /// <summary>
        /// Keeps only attributes that are not connector attributes, and drops later keys that
        /// differ only by case. For example, "Width"=3 followed by "width"=4 keeps only "Width"=3.
        /// </summary>
        private List<KeyValuePair<string, string>> RemoveConnectorAttributes(List<KeyValuePair<string, string>> inputAttributes)
        {
            var propertiesToImport = new List<KeyValuePair<string, string>>();

            foreach (var attribute in inputAttributes)
            {
                var name = attribute.Key;
                // Each new key is compared against every key kept so far, so the cost grows with
                // the square of the attribute count.
                if (!IsConnectorAttribute(name) && propertiesToImport.FindIndex(x => x.Key.ToLower() == name.ToLower()) == -1)
                {
                    propertiesToImport.Add(new KeyValuePair<string, string>(attribute.Key, attribute.Value));
                }
            }
            return propertiesToImport;
        }

        /// <summary>
        /// The "OBJ_" prefix and the exact names are compared case-sensitively, so "obj_x" or
        /// "name" are kept as ordinary attributes.
        /// </summary>
        private static bool IsConnectorAttribute(string name)
        {
            return name.StartsWith("OBJ_") || name == "Name" || name == "Layer" || name == "Color" || name == "Feature"
                || name == "SOURCE_FEATURE_GUID" || name == "Feature Definition Code" || name == "Feature Definition Name";
        }

        private void ImportBimEntityAttributes(IFCMesh ifcMesh, List<KeyValuePair<string, string>> propertiesToImport)
        {
            IBIMEntity bimEntity = ifcMesh.BIMEntity;
            if (bimEntity != null)
            {
                foreach (var attribute in propertiesToImport)
                {
                    // Every attribute becomes a standard property in one property set named
                    // "Quadri Properties", in the order of the filtered list.
                    bimEntity.AddProperty(new PropertyRecord(PropertyType.Standard, "Quadri Properties", attribute.Key, attribute.Value));
                }
            }
            else
            {
                _logger.LogWarning($"BimEntity Object not found on on object {ifcMesh.SerialNumber}");
            }
        }

        /// <summary>
        /// Returns null when filtering leaves no attributes, or when the object is neither a point
        /// nor a line string. In both cases the caller skips the feature definition.
        /// </summary>
        private FeatureData CreateFeatureData(ISnapIn snap, string featureCode, List<KeyValuePair<string, string>> attributeList)
        {
            // Filtering uses the original list, but the name and category lookups below read the
            // unfiltered attributeList.
            var attributes = RemoveConnectorAttributes(attributeList);
            if (attributes.Count == 0)
                return null;

            var attributeTypeDictionary = FeatureData.GetAttributeTypeDictionary(attributes);

            switch (snap)
            {
                // For points, an explicit featureCode wins over the point's own code. The category
                // falls back to "Quadri" when the attributes give none.
                case Trimble.Vce.Coordinates.Point tbcPoint:
                    return new FeatureData
                    {
                        Name = FeatureData.GetFeatureName(attributeList) ?? tbcPoint.Name,
                        Code = featureCode ?? tbcPoint.FeatureCode,
                        Category = FeatureData.GetCategoryName(attributeList) ?? "Quadri",
                        Attributes = attributes,
                        AttributeTypeDictionary = attributeTypeDictionary,
                        Layer = tbcPoint.Layer,
                        GeometryType = GeometryTypes.GeomTypeCircle
                    };
                case Linestring tbcLinestring:
                    return new FeatureData
                    {
                        Name = FeatureData.GetFeatureName(attributeList) ?? tbcLinestring.Name,
                        Code = null,
                        Category = FeatureData.GetCategoryName(attributeList) ?? "Quadri",
                        Attributes = attributes,
                        AttributeTypeDictionary = attributeTypeDictionary,
                        Layer = tbcLinestring.Layer,
                        GeometryType = GeometryTypes.GeomTypePolyline
                    };
                default:
                    _logger.LogWarning("Unsupported geometry type " + snap.GetType().Name);
                    return null;
            }
        }

        /// <summary>
        /// Ensures the project has a feature definition block, settles the code and name, and hands
        /// creation or reuse of the definition to the helper together with RawDataBlock and the
        /// shared code cache.
        /// </summary>
        private void ImportFeatureAttributes(IProject project, ISnapIn snap, FeatureData featureData, HashSet<FeatureCodeCacheItem> featureCodeCache)
        {
            // The feature settings are taken from a fixed index of the project's concordance and
            // cast to FeatureSettings.
            var featureSettings = (FeatureSettings)((IProjectInternals)project).Concordance[18];
            if (featureSettings.FeatureDefinitionBlock == null)
            {
                // The first import into a project without a definition block creates one, and
                // later imports reuse it.
                featureSettings.FeatureDefinitionBlock = featureSettings.FeatureDefinitionBlockContainer.Add();
            }

            // A generated code replaces the incoming one unless the mode is UseExisting and a code
            // is present. For example, under UseQuadri a point with code "X" still gets a code
            // like "Quadri <geometry type> Autogen" followed by a random number.
            if (string.IsNullOrEmpty(featureData.Code) || FeatureDefinitionMode != FeatureDefinitionMode.UseExisting)
            {
                featureData.Code = GetSafeNewFeatureName(featureSettings.FeatureDefinitionBlock, $"Quadri {featureData.GeometryType} Autogen");
            }
            if (string.IsNullOrEmpty(featureData.Name) || FeatureDefinitionMode != FeatureDefinitionMode.UseExisting)
            {
                // Under the same rule the name is set equal to the code, so generated definitions
                // are named after their code.
                featureData.Name = featureData.Code;
            }

            FxlAndFeatureDefinitionHelper.CreateNewFeatureDefinitionIfNeeded(_logger, RawDataBlock, project, featureSettings.FeatureDefinitionBlock, featureData, snap,
                                                                             featureCodeCache);
        }

        /// <summary>
        /// Appends a random number from 0 to 99999 to baseName, and draws again while an existing
        /// definition in the block has exactly that code (ordinal, case-sensitive). For example,
        /// "Quadri X Autogen" might become "Quadri X Autogen4271".
        /// </summary>
        private string GetSafeNewFeatureName(IFeatureDefinitionBlock featureDefinitionBlock, string baseName)
        {
            Random random = new Random();
            string safeName = baseName + random.Next(100000).ToString();
            while (featureDefinitionBlock.FeatureDefinitions.FirstOrDefault((IFeatureDefinition fd) => System.String.Equals(fd.Code, safeName)) != null)
            {
                safeName = baseName + random.Next(100000).ToString();
            }
            return safeName;
        }

        /// <summary>
        /// Creates a QuadriInfo record linking the TBC object's serial number to the Quadri feature
        /// GUID. It returns null, with nothing created, when the feature has no source GUID.
        /// </summary>
        internal static QuadriInfo CreateQuadriInfo(IProject project, ISnapIn snap, Feature feature, Task task)
        {
            var featureGuid = QuadriObjectUtilities.GetSourceFeatureGuid(feature);
            if (string.IsNullOrEmpty(featureGuid))
                return null;

            QuadriInfo quadriInfo = null;
            // The object is created and its fields are set inside one transaction, which is
            // committed before the TBC objects are used.
            using (TransactMethodCall trMethodCall = new TransactMethodCall((ITransactionCollector)project.TransactionManager))
            {
                quadriInfo = (QuadriInfo)RoadIntersectionUpmostContainer.ProvideObject(project).Add(typeof(QuadriInfo));
                quadriInfo.FeatureGuid = featureGuid;
                quadriInfo.QuadriVariable1 = string.Empty;
                quadriInfo.QuadriVariable2 = string.Empty;
                quadriInfo.EntitySerialNumber = snap.SerialNumber;
                trMethodCall.Commit();
            }

            // The task GUID is only set when a task is passed in.
            if (task != null)
            {
                quadriInfo.TaskGuid = task.GUID;
            }

            return quadriInfo;
        }

        /// <summary>
        /// Static, so every importer instance and every static caller share the same current task.
        /// </summary>
        public static IQuadriTask CurrentTask { get; set; }

        /// <summary>
        /// Returns an empty string while no task is set. Otherwise it returns the task's Name,
        /// which solid and shell imports receive as their task label.
        /// </summary>
        public static string GetCurrentTaskName()
        {
            string currentTaskName = "";
            if (CurrentTask != null)
            {
                currentTaskName = CurrentTask.Name;
            }

            return currentTaskName;
        }
    }
}
