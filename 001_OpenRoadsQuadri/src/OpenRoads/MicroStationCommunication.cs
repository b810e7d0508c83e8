/*
 * Turns MicroStation element proxies into export features and files them by category name in an
 * ExportedData container. ProcessMicroStationElement registers each element once in FeaturesInfo
 * under its external id. CaptureGeometry then picks a Gather method by proxy type. Each Gather
 * method builds Feature objects from a geometry converter (surface, point, curve, solid or the
 * shared conversion processor) and from the element's attributes. CaptureGeometry stores the EC
 * property settings in a field that attribute lookups read later. The status updates in the cell
 * and graphic paths index FeaturesInfo directly, so they expect ProcessMicroStationElement to have
 * registered the element already.
 */
using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.Linq;
using Bentley.GeometryNET;
using Bentley.ECObjects;
using Bentley.MstnPlatformNET;
using Novapoint.Service.TaskConnector;
using OpenRoadsQuadri.Entities;
using OpenRoadsQuadri.Entities.Export;
using Trimble.Quadri.ConnectorCommon.Logging;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Utilities;
using Cyvovo.Novapoint.Service.Geometry;
using static OpenRoadsQuadri.Utilities.OpenRoadsUtilities;

namespace OpenRoadsQuadri.OpenRoads;

/// <summary>
/// Holds no per-element state except the EC settings field and whatever state the conversion
/// processor keeps between calls.
/// </summary>
internal class MicroStationCommunication : IMicroStationCommunication
{
    private readonly IOpenRoadsSurface _openRoadsSurface;
    private readonly IOpenRoadsPoint _openRoadsPoint;
    private readonly IOpenRoadsCurve _openRoadsCurve;
    private readonly IOpenRoadsSolid _openRoadsSolid;
    private readonly ILogger _logger;
    private readonly IEntityAttributesProvider _entityAttributesProvider;
    private readonly IUtilityProxy _utility;
    /// <summary>
    /// This processor is used in two steps: call Process, then read UnsupportedGeometryFound and
    /// Geometries. The cell and graphic paths always read those results before calling Process
    /// again.
    /// </summary>
    private readonly IGeometryConversionProcessor _geometryConversionProcessor;
    /// <summary>
    /// Supplies UorToMeter, the factor that scales text coordinates and is passed to the volume
    /// lookup.
    /// </summary>
    private readonly Conversion _conversion;
    private readonly IQuadriVersionProvider _version;
    private readonly IDVector3dProvider _vectorProvider;
    /// <summary>
    /// Overwritten on every CaptureGeometry call and read by GetBaseAttributes, so attributes
    /// always reflect the settings of the current call.
    /// </summary>
    private ECPropertySettings _ecPropertySettings;

    public MicroStationCommunication(ILogger logger, IOpenRoadsSurface openRoadsSurface, IOpenRoadsPoint openRoadsPoint, IOpenRoadsCurve openRoadsCurve, IOpenRoadsSolid openRoadsSolid, IEntityAttributesProvider entityAttributesProvider, IUtilityProxy utility, IGeometryConversionProcessor geometryConversionProcessor, Conversion conversion, IQuadriVersionProvider version, IDVector3dProvider vectorProvider)
    {
        _logger = logger;
        _entityAttributesProvider = entityAttributesProvider;
        _openRoadsSurface = openRoadsSurface;
        _openRoadsPoint = openRoadsPoint;
        _openRoadsCurve = openRoadsCurve;
        _openRoadsSolid = openRoadsSolid;
        _utility = utility;
        _geometryConversionProcessor = geometryConversionProcessor;
        _conversion = conversion;
        _version = version;
        _vectorProvider = vectorProvider;
    }

    /// <summary>
    /// The first matching case wins. If a proxy implements several of these interfaces, the earlier
    /// case decides its category name, so reordering cases can move elements between categories.
    /// Proxies matching no case are ignored without logging or a status change.
    /// </summary>
    public void CaptureGeometry(ExportedData exportedData, IElementProxy element, ECPropertySettings ecPropertySettings)
    {
        // Set before dispatch because every Gather path reaches GetBaseAttributes, and the mesh
        // path passes this field on directly.
        _ecPropertySettings = ecPropertySettings;
        switch (element)
        {
            case ITextNodeElementProxy textNode:
                GatherTextElement(exportedData, textNode);
                break;
            case ITextElementProxy text:
                GatherTextElement(exportedData, text);
                break;
            case IMeshHeaderElementProxy meshElement:
                GatherMeshElement(exportedData, meshElement);
                break;
            case IBrepCellHeaderElementProxy brepCell:
                GatherBrepCell(exportedData, brepCell);
                break;
            case ILineElementProxy lineElement:
                // Lines go through a point check first, so a degenerate line can end up under
                // "Points" instead of "Lines".
                GatherLineOrPointElement(exportedData, lineElement, lineElement.GetCurveVector());
                break;
            case ILineStringElementProxy lineString:
                GatherCurveElement(exportedData, lineString, lineString.GetCurveVector(), "LineStrings");
                break;
            case IComplexStringElementProxy complexString:
                GatherCurveElement(exportedData, complexString, complexString.GetCurveVector(), "ComplexStrings");
                break;
            case IArcElementProxy arcElement:
                GatherCurveElement(exportedData, arcElement, arcElement.GetCurveVector(), "ArcElements");
                break;
            case IBSplineElementProxy bSpline:
                GatherBSplineElement(exportedData, bSpline);
                break;
            case IEllipseElementProxy ellipseElement:
                GatherEllipseElement(exportedData, ellipseElement);
                break;
            case ISolidElementProxy solid:
                GatherSolidElement(exportedData, solid);
                break;
            case IConeElementProxy coneElement:
                GatherConeElement(exportedData, coneElement);
                break;
            case IDtmElementProxy dtm:
                GatherDtmElement(exportedData, dtm);
                break;
            case IComplexShapeElementProxy:
                GatherGraphicElement(exportedData, element, "ComplexShapes");
                break;
            case IShapeElementProxy:
                GatherGraphicElement(exportedData, element, "Shapes");
                break;
            case ICellHeaderElementProxy:
                GatherCellElement(exportedData, element);
                break;
            case ISharedCellElementProxy:
                GatherGraphicElement(exportedData, element, "SharedCells");
                break;
            case IParametricCellElementProxy:
                GatherGraphicElement(exportedData, element, "ParametricCells");
                break;
            case IGroupedHoleElementProxy:
                GatherGraphicElement(exportedData, element, "GroupedHoles");
                break;
            case IExtendedElementElementProxy:
                GatherGraphicElement(exportedData, element, "ExtendedElements");
                break;
            case ISurfaceElementProxy:
                GatherGraphicElement(exportedData, element, "SurfaceElements");
                break;
            case IBSplineSurfaceElementProxy bSplineElement:
                GatherBSplineSurfaceElement(exportedData, bSplineElement);
                break;
        }
    }

    /// <summary>
    /// Memoises per external id. A second call for the same element returns the same entity object.
    /// An id listed in SkippedElements returns null, and nothing is registered for it.
    /// </summary>
    public ExportEntityInformation ProcessMicroStationElement(ExportedData data, IElementProxy element, bool evaluateECExpressions)
    {
        var id = element.GetExternalId();
        if (data.FeaturesInfo.TryGetValue(id, out var exportEntity))
        {
            return exportEntity;
        }

        if (data.SkippedElements.Contains(element.GetExternalId())) return null;
        var name = element.Description;
        ExportEntityInformation feature;
        // Invisible elements get an entity type without a category, so
        // GetMicroStationElementCategory is not called for them and nothing is logged for
        // unsupported invisible types.
        if (element.IsInvisible)
        {
            feature = new InvisibleExportEntityInformation
            {
                Id = id,
                Name = name
            };
        }
        else
        {
            feature = new MicroStationElementExportEntityInformation
            {
                Id = id,
                Name = name,
                Category = GetMicroStationElementCategory(element),
            };
        }
        // The earlier TryGetValue check means this path never adds the same id twice.
        data.FeaturesInfo.Add(feature.Id, feature);
        return feature;
    }

    /// <summary>
    /// Uses the same first-match order as CaptureGeometry, but the cases are ordered differently.
    /// Unknown types do not throw: they are logged at Info level and mapped to Unsupported.
    /// </summary>
    internal MicroStationElementCategory GetMicroStationElementCategory(IElementProxy element)
    {
        switch (element)
        {
            case ITextNodeElementProxy:
                return MicroStationElementCategory.TextNode;
            case ITextElementProxy:
                return MicroStationElementCategory.Text;
            case IDtmElementProxy:
                return MicroStationElementCategory.Dtm;
            case IMeshHeaderElementProxy:
                return MicroStationElementCategory.Mesh;
            case ICellHeaderElementProxy:
                return MicroStationElementCategory.Cell;
            case ISharedCellElementProxy:
                return MicroStationElementCategory.SharedCell;
            case IBrepCellHeaderElementProxy:
                return MicroStationElementCategory.BrepCell;
            case IParametricCellElementProxy:
                return MicroStationElementCategory.ParametricCell;
            case ILineElementProxy:
                return MicroStationElementCategory.Line;
            case ILineStringElementProxy:
                return MicroStationElementCategory.LineString;
            case IComplexStringElementProxy:
                return MicroStationElementCategory.ComplexString;
            case IShapeElementProxy:
                return MicroStationElementCategory.Shape;
            case IComplexShapeElementProxy:
                return MicroStationElementCategory.ComplexShape;
            case IArcElementProxy:
                return MicroStationElementCategory.Arc;
            case ISolidElementProxy:
                return MicroStationElementCategory.Solid;
            case IConeElementProxy:
                return MicroStationElementCategory.Cone;
            case IEllipseElementProxy:
                return MicroStationElementCategory.Ellipse;
            case IGroupedHoleElementProxy:
                return MicroStationElementCategory.GroupedHole;
            case IExtendedElementElementProxy:
                return MicroStationElementCategory.ExtendedElement;
            case ISurfaceElementProxy:
                return MicroStationElementCategory.SurfaceElement;
            case IBSplineElementProxy:
                return MicroStationElementCategory.BSplineCurve;
            case IBSplineSurfaceElementProxy:
                return MicroStationElementCategory.BSplineSurface;
            default:
                _logger.Log($"Unsupported MicroStation element of type {element.ElementType}", LogEntryType.Info);
                return MicroStationElementCategory.Unsupported;
        }
    }

    private void GatherDtmElement(ExportedData exportedData, IDtmElementProxy element)
    {
        // Asks for the mesh with the model's full triangle count, and the converter output is cast
        // to Geometry. This path does not set a status in FeaturesInfo.
        var dtm = element.GetDTM();
        var feature = new Feature
        {
            Geometry = (Geometry)_openRoadsSurface.ConvertDtmElementToTinSurface(dtm.GetMesh(true, dtm.TrianglesCount)),
            Attributes = GetBaseAttributes(element)
        };
        exportedData.Features.GetOrCreate("TerrainModels").Add(new ExportFeature
             {
                Feature = feature,
                ExternalId = element.GetExternalId()
             });
    }

    /// <summary>
    /// A cell with no children is converted as a whole under "Cells". Otherwise each child is
    /// converted separately, and every feature still carries the parent cell's external id.
    /// </summary>
    private void GatherCellElement(ExportedData exportedData, IElementProxy element)
    {
        var children = element.GetChildren();
        if (!children.Any())
        {
            GatherGraphicElement(exportedData, element, "Cells");
            return;
        }

        var unsupportedChilds = 0;
        var exportFeatures = new List<ExportFeature>();
        foreach (var child in children)
        {
            // A child whose conversion finds any unsupported geometry is skipped entirely and
            // counted. Its supported parts are not exported.
            _geometryConversionProcessor.Process(child);
            if (_geometryConversionProcessor.UnsupportedGeometryFound)
            {
                _logger.Log("Unsupported geometry found, skipping " + child.Description);
                unsupportedChilds++;
                continue;
            }

            var childFeatures = new List<ExportFeature>();
            var baseAttributes = GetBaseAttributes(child);
            foreach (var geometry in _geometryConversionProcessor.Geometries)
            {
                var feature = new Feature
                {
                    Geometry = geometry,
                    Attributes = new List<KeyValuePair<string, string>>(baseAttributes)
                };

                childFeatures.Add(new ExportFeature
                {
                    Feature = feature,
                    ExternalId = element.GetExternalId()
                });
            }

            // Sequencing applies only within one child's features. For example, two children that
            // each yield one geometry produce two features with the same unchanged parent id,
            // while a child yielding three gets SetExternalIdSeq applied to its three.
            if (childFeatures.Count > 1)
            {
                childFeatures.SetExternalIdSeq();
            }

            exportFeatures.AddRange(childFeatures);
        }


        if (exportFeatures.Any())
        {
            exportedData.Features.GetOrCreate("Cells").AddRange(exportFeatures);

            if (unsupportedChilds > 0)
            {
                // Example: children A (3 geometries), B (1 geometry) and C (unsupported) give 4
                // features and log "exported 2 elements, skipping 1". The count is of children,
                // not features.
                _logger.Log($"[{element.Description}] exported {children.Count() - unsupportedChilds} elements, skipping {unsupportedChilds} elements");
            }

            return;
        }
        // Reached only when no child produced a feature. The element must already be in
        // FeaturesInfo, or this indexer lookup fails.
        var entityInformation = exportedData.FeaturesInfo[element.GetExternalId()];
        // Example: two children both unsupported gives Failed. One unsupported child plus one
        // child that converts to no geometry gives Processed.
        if (children.Count() == unsupportedChilds)
        {
            _logger.Log("Unsupported geometry found, skipping " + element.Description, LogEntryType.Warning);
            entityInformation.Status = EntityProcessedStatus.Failed;
            return;
        }

        entityInformation.Status = EntityProcessedStatus.Processed;
    }

    /// <summary>
    /// Three outcomes. Unsupported geometry marks the element Failed and exports nothing. A
    /// supported conversion with zero geometries marks it Processed. Otherwise features are added
    /// and the status is left unchanged.
    /// </summary>
    private void GatherGraphicElement(ExportedData exportedData, IElementProxy element, string exportFeatureCategory)
    {
        _geometryConversionProcessor.Process(element);
                    
        if (_geometryConversionProcessor.UnsupportedGeometryFound)
        {
            exportedData.FeaturesInfo[element.GetExternalId()].Status = EntityProcessedStatus.Failed;
            _logger.Log("Unsupported geometry found, skipping " + element.Description, LogEntryType.Warning);
            return;
        }

        if (!_geometryConversionProcessor.Geometries.Any())
        {
            exportedData.FeaturesInfo[element.GetExternalId()].Status = EntityProcessedStatus.Processed;
            return;
        }

        // Fetched only after both early returns, so a category list is created only when at least
        // one geometry will be added to it.
        var features = exportedData.Features.GetOrCreate(exportFeatureCategory);

        var elementFeatures = new List<ExportFeature>();
        var baseAttributes = GetBaseAttributes(element);
        foreach (var geometry in _geometryConversionProcessor.Geometries)
        {
            var feature = new Feature
            {
                Geometry = geometry,
                Attributes = new List<KeyValuePair<string, string>>(baseAttributes)
            };

            // Looked up once per geometry, so each feature of the element gets the same volume
            // entries. A null result adds nothing.
            var volume = GetVolumeAttribute(element);
            if (volume != null)
            {
                feature.Attributes.AddRange(volume);
            }

            elementFeatures.Add(new ExportFeature
            {
                Feature = feature,
                ExternalId = element.GetExternalId()
            });
        }

        if (elementFeatures.Count > 1)
        {
            // Sequencing runs only for multi-geometry elements. A single-geometry element keeps
            // its plain external id.
            elementFeatures.SetExternalIdSeq();
        }

        features.AddRange(elementFeatures);
    }

    private void GatherBrepCell(ExportedData exportedData, IBrepCellHeaderElementProxy brepCell)
    {
        GatherGraphicElement(exportedData, brepCell, "BrepCells");
    }

    private void GatherMeshElement(ExportedData exportedData, IMeshHeaderElementProxy meshElement)
    {
        // The surface converter builds the whole export feature here. It gets only the element's
        // basic attributes plus the EC settings, not the merged list from GetBaseAttributes.
        var exportFeature = _openRoadsSurface.ConvertMeshToFeature(_entityAttributesProvider.GetMicroStationElementAttributes(meshElement), meshElement, _ecPropertySettings);
        exportedData.Features.GetOrCreate("MeshElements").Add(exportFeature);
    }

    private void GatherLineOrPointElement(ExportedData exportedData, IElementProxy element, ICurveVectorProxy curve)
    {
        // Whether the curve counts as a point is decided entirely by IsPoint. If it is one, the
        // point feature is the only output and the curve path is skipped.
        if (_openRoadsPoint.IsPoint(curve))
        {
            var feature = new Feature
            {
                Geometry = (Geometry)_openRoadsPoint.CreatePoint(curve),
                Attributes = GetBaseAttributes(element)
            };
            exportedData.Features.GetOrCreate("Points").Add(new ExportFeature
            {
                Feature = feature,
                ExternalId = element.GetExternalId()
            });
            return;
        }

        GatherCurveElement(exportedData, element, curve, "Lines");
    }

    /// <summary>
    /// Used for line, line string, complex string and arc elements. The caller's category name is
    /// the only thing that separates them in the output.
    /// </summary>
    private void GatherCurveElement(ExportedData exportedData, IElementProxy element, ICurveVectorProxy curve, string exportFeatureCategory)
    {
        var feature = new Feature
        {
            Geometry = (Geometry)_openRoadsCurve.CreateCurve(curve),
            Attributes = GetBaseAttributes(element)
        };
        
        exportedData.Features.GetOrCreate(exportFeatureCategory).Add(new ExportFeature
        {
            Feature = feature,
            ExternalId = element.GetExternalId()
        });
    }

    private void GatherBSplineElement(ExportedData exportedData, IBSplineElementProxy bSpline)
    {
        // B-spline curves go through the same curve converter as other curves but are filed under
        // their own category.
        var curve = bSpline.GetCurveVector();
        var feature = new Feature
        {
            Geometry = (Geometry)_openRoadsCurve.CreateCurve(curve),
            Attributes = GetBaseAttributes(bSpline)
        };

        exportedData.Features.GetOrCreate("BSplineCurveElements").Add(new ExportFeature
        {
            Feature = feature,
            ExternalId = bSpline.GetExternalId()
        });
    }
    
    private void GatherBSplineSurfaceElement(ExportedData exportedData, IBSplineSurfaceElementProxy bSplineElement)
    {
        // The spline surface is converted to a NURBS surface and filed under
        // "BSplineSurfaceElements".
        IMicroStationBSplineSurfaceProxy bSplineSurface = bSplineElement.GetSplineSurface();
        var feature = new Feature
        {
            Geometry = (Geometry)_openRoadsSurface.CreateNurbsSurface(bSplineSurface),
            Attributes = GetBaseAttributes(bSplineElement)
        };

        exportedData.Features.GetOrCreate("BSplineSurfaceElements").Add(new ExportFeature
        {
            Feature = feature,
            ExternalId = bSplineElement.GetExternalId()
        });
    }

    private void GatherEllipseElement(ExportedData exportedData, IEllipseElementProxy ellipseElement)
    {
        var curve = ellipseElement.GetCurveVector();
        // Only the first primitive is checked for arc form, but the geometry is built from the
        // whole curve vector.
        var curvePrimitive = curve.GetCurvePrimitives().First();

        curvePrimitive.TryGetArc(out IDEllipse3dProxy arc);
        // If the first primitive is not an arc, nothing is exported and no status is set.
        if (arc != null)
        {
            var feature = new Feature
            {
                Geometry = (Geometry)_openRoadsCurve.CreateCurve(curve),
                Attributes = GetBaseAttributes(ellipseElement)
            };

            // Circular arcs go to "Circles" and all others to "Ellipses". The feature itself is
            // built the same way in both cases.
            if (arc.IsCircular())
            {
                exportedData.Features.GetOrCreate("Circles").Add(new ExportFeature
                {
                    Feature = feature,
                    ExternalId = ellipseElement.GetExternalId()
                });
            }
            else
            {
                exportedData.Features.GetOrCreate("Ellipses").Add(new ExportFeature
                {
                    Feature = feature,
                    ExternalId = ellipseElement.GetExternalId()
                });
            }
        }
    }

    private void GatherSolidElement(ExportedData exportedData, ISolidElementProxy solid)
    {
        // The solid primitive is converted, and the volume attributes are appended when the
        // provider returns any.
        var feature = new Feature
        {
            Geometry = (Geometry)_openRoadsSolid.CreateSolid(solid.GetSolidPrimitive()),
            Attributes = GetBaseAttributes(solid)
        };
        var volume = GetVolumeAttribute(solid);
        if (volume != null)
        {
            feature.Attributes.AddRange(volume);
        }

        exportedData.Features.GetOrCreate("SolidElements").Add(new ExportFeature
        {
            Feature = feature,
            ExternalId = solid.GetExternalId()
        });
    }
    
    private void GatherConeElement(ExportedData exportedData, IConeElementProxy coneElement)
    {
        // Handled the same way as solids, except cones are filed under "ConeElements".
        var feature = new Feature
        {
            Geometry = (Geometry)_openRoadsSolid.CreateSolid(coneElement.GetSolidPrimitive()),
            Attributes = GetBaseAttributes(coneElement)
        };

        var volume = GetVolumeAttribute(coneElement);
        if (volume != null)
        {
            feature.Attributes.AddRange(volume);
        }
        exportedData.Features.GetOrCreate("ConeElements").Add(new ExportFeature
        {
            Feature = feature,
            ExternalId = coneElement.GetExternalId()
        });
    }

    private void GatherTextElement(ExportedData exportedData, ITextHandlerBaseProxy element)
    {
        // Requires 2023 version to avoid errors
        var version = _version.QuadriMainApplicationVersion();
        // Passes only when the major version is at least 23 and the build is above 34984. For
        // example, major 23 with build 34984 throws, while major 23 with build 35000 continues.
        // Throwing here ends the capture of this element.
        if (version.Major < 23 || (version.Major > 22 && version.Build <= 34984)) throw new Exception("Exporting TextElements requires a Quadri version greater than 2022 and build greater than 34984");
        // Declared with using, so the collection is disposed when the method returns, after every
        // text part has been read.
        using var textPartIdCollection = element.GetTextPartIds();
        var label = (IElementProxy)element;
        // Attributes are read once and copied into each text part's feature.
        var attributes = GetBaseAttributes(label);
        foreach (var textPartId in textPartIdCollection.TextPartIds)
        {
            var textBlock = element.GetTextPart(textPartId);
            var annotation = new NDAPI_Annotation();
            var insertionPointLine = new NDAPI_Polyline();
            // The origin is converted from UOR to meters. The same insertion point is used for the
            // annotation and as the first vertex of its location line.
            var insertionPoint = new NDAPI_Point(textBlock.GetUserOrigin().X * _conversion.UorToMeter,
                textBlock.GetUserOrigin().Y * _conversion.UorToMeter,
                textBlock.GetUserOrigin().Z * _conversion.UorToMeter);
            // Rotating the unit X vector by the text orientation gives the text's baseline
            // direction. That direction is scaled by UorToMeter like the origin.
            var rotAngleVector = textBlock.GetOrientation().Multiply(_vectorProvider.UnitX);
            var rotAngle = new NDAPI_Point(rotAngleVector.X * _conversion.UorToMeter,
                rotAngleVector.Y * _conversion.UorToMeter,
                rotAngleVector.Z *_conversion.UorToMeter);
            insertionPointLine.AppendVertex(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);
            // The location curve is a two-point line from the insertion point along the baseline
            // direction, which is how the annotation's rotation is recorded.
            insertionPointLine.AppendVertex(insertionPoint.X + rotAngle.X, insertionPoint.Y + rotAngle.Y, insertionPoint.Z + rotAngle.Z);
            // Carriage returns become newlines, so "\r\n" becomes "\n\n".
            var text = textBlock.ToTextString().Replace("\r", "\n");
            annotation.AddText(text);
            annotation.AddInsertionPoint(insertionPoint);
            annotation.AddLocationCurve(insertionPointLine);
            
            var feature = new Feature
            {
                Geometry = annotation,
                Attributes = new List<KeyValuePair<string, string>>(attributes)
            };
            
            // Each text part becomes its own feature. All parts share the element's external id,
            // and no sequencing is applied.
            exportedData.Features.GetOrCreate("TextElements").Add(new ExportFeature
            {
                Feature = feature,
                ExternalId = label.GetExternalId()
            });
        }
    }
    
    /// <summary>
    /// Returns the element's basic attributes followed by its EC property attributes. Duplicate
    /// keys are kept, not merged. The result depends on _ecPropertySettings, which CaptureGeometry
    /// sets.
    /// </summary>
    private List<KeyValuePair<string, string>> GetBaseAttributes(IElementProxy element)
    {
        var attributes = _entityAttributesProvider.GetMicroStationElementAttributes(element);
        var ecProperties = _entityAttributesProvider.GetElementECPropertyAttributes(element, _ecPropertySettings);
        return attributes.Concat(ecProperties).ToList();

    }

    /// <summary>
    /// Passes the UOR-to-meter factor so the provider can express volume in meters. Callers treat a
    /// null return as "no volume".
    /// </summary>
    private Dictionary<string, string> GetVolumeAttribute(IElementProxy element)
    {
        return _entityAttributesProvider.GetVolumeAttribute(element, _conversion.UorToMeter);
    }
}
