/*
 * Collects the design content of the active DGN file into one ExportedData: alignments and curves,
 * corridor surfaces, surface templates, 3D linear entities, terrain, 2D points and plain graphic
 * elements. GetExportData is the entry point. It sends one or all geometric models through
 * GetExportDataFromGeometricModel, which runs GatherAlignments and then GatherModelData, and it
 * finishes with the graphic-element pass. Each gatherer first registers an entity in
 * data.FeaturesInfo through ProcessModelEntity and converts geometry only when collection is on
 * and the element is selected, so an entity met twice is converted once. Per-export state
 * (_settings, _exportActiveModelOnly, _exportedAlignments and the injected caches) is set at the
 * start of GetExportData and cleared in its finally block, so the private gatherers depend on
 * being reached through it.
 */
using Bentley.CifNET.Formatting;
using Bentley.CifNET.SDK.Edit;
using Bentley.ECObjects.Expressions;
using Bentley.GeometryNET;
using Bentley.Internal.MstnPlatformNET;
using Novapoint.Service;
using Novapoint.Service.TaskConnector;
using Cyvovo.Novapoint.Service.Geometry;
using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Trimble.Quadri.ConnectorCommon.Logging;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Quadri.ConnectorCommon.UI;
using Trimble.Quadri.ConnectorCommon.Quadri;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.Utilities;
using OpenRoadsQuadri.Persistence;
using OpenRoadsQuadri.Quadri;

namespace OpenRoadsQuadri.OpenRoads
{

    /// <summary>
    /// Uses the provided services to communicate with Open Roads
    /// </summary>
    internal class OpenRoadsCommunication : IOpenRoadsCommunication
    {
        #region Fields & Properties

        private readonly ILogger _logger;
        private readonly IQuadriVersionProvider _quadriVersion;
        private readonly IOpenRoadsCorridor _openRoadsCorridor;
        private readonly OpenRoadsAlignment _alignment;
        private readonly IOpenRoadsSurface _surface;
        private readonly Conversion _conversion;
        private readonly IEntityAttributesProvider _entityAttributesProvider;
        private readonly IBentleyConnectionProvider _bentleyConnectionProvider;
        private readonly Proxies.ISessionProxy _session;
        private readonly IMicroStationCommunication _microStationCommunication;
        private readonly Proxies.IUtilityProxy _utility;

        /// <summary>
        /// Assigned only in GetExportData. It is null until the first export, and every converter
        /// call that reads _settings.ECPropertySettings relies on it being set by then.
        /// </summary>
        private QuadriConnectorSettings _settings;
        /// <summary>
        /// External ids of alignments already converted in the current export.
        /// ExportCorridorAlignment checks it so that an alignment shared by several corridors, or
        /// already handled by GatherAlignments, is not converted again. It is emptied in
        /// GetExportData's finally block.
        /// </summary>
        private readonly HashSet<string> _exportedAlignments = new HashSet<string>();
        private bool _exportActiveProfileOnly;
        /// <summary>
        /// Copied from the settings at the start of each export. GatherSurfaceTemplate passes it on
        /// when it looks up template sync ids.
        /// </summary>
        private bool _exportActiveModelOnly;
        /// <summary>
        /// These properties read the session proxy on every access, so they follow whichever file
        /// and model are active at the moment of the read rather than at construction.
        /// </summary>
        public Proxies.IDgnFileProxy ActiveDgnFile => _session.ActiveDgnFile;

        public string ActiveFileName => _session.ActiveDgnFileName;

        public Proxies.IModelInfoProxy ActiveModelInfo => _session.ActiveDgnModelInfo;

        public bool ActiveModelReadOnly => _session.ActiveDgnModelReadOnly;

        public Proxies.IDgnModelProxy ActiveModel => _session.ActiveDgnModel;

        public double MasterUnitsToMeter
        {
            // Recomputed from the format settings on every read instead of being cached, so a
            // change of master units takes effect at once.
            get { return FormatSettingsConstants.GetMasterUnitsToMeters(); }
        }

        #endregion Fields & Properties

        #region Constructors

        public OpenRoadsCommunication(ILogger logger, ISelectionHandler selectionHandler, IQuadriVersionProvider quadriVersion, IOpenRoadsCorridor openRoadsCorridor, OpenRoadsQuadri.OpenRoads.OpenRoadsAlignment alignment, IOpenRoadsSurface surface, Conversion conversion, IEntityAttributesProvider entityAttributesProvider, IBentleyConnectionProvider bentleyConnectionProvider, Proxies.ISessionProxy session, IMicroStationCommunication microStationCommunication, Proxies.IUtilityProxy utility)
        {
            _logger = logger;
            _quadriVersion = quadriVersion;
            _openRoadsCorridor = openRoadsCorridor;
            _alignment = alignment;
            _surface = surface;
            _conversion = conversion;
            _entityAttributesProvider = entityAttributesProvider;
            _bentleyConnectionProvider = bentleyConnectionProvider;
            _session = session;
            _microStationCommunication = microStationCommunication;
            _utility = utility;

            // Registers the symbol and named-expression providers with the process-wide managers
            // when the object is built, before any export runs.
            ECSymbolProviderManager.GlobalSymbolProviderManager.AddSymbolsProvider(new QuadriSymbolProvider());
            NamedExpressionManager.AddExpressionProvider(new QuadriNamedExpressionProvider());
        }

        #endregion Constructors

        #region Public Members

        /// <summary>
        /// Each call wraps the currently active consensus connection edit in a new Transaction.
        /// </summary>
        public ITransaction StartTransaction() => new Transaction(ConsensusConnectionEdit.GetActive());

        public IEnumerable<Proxies.IElementProxy> GetGraphicElements(bool exportActiveModelOnly)
        {
            var graphicElements = new List<Proxies.IElementProxy>();
            // With the active-model flag, only the active model's graphic elements are listed;
            // otherwise every model id of the active file is tried.
            if (exportActiveModelOnly)
            {
                graphicElements.AddRange(ActiveModel.GetGraphicElements());
            }
            else
            {
                var df = _session.ActiveDgnFile;
                foreach (int modelId in df.GetModelIds())
                {
                    var model = df.FindLoadedModelById(modelId);
                    // A null result means the model with that id is not loaded, and its elements
                    // are left out rather than loaded here.
                    if (model == null) continue;
                    graphicElements.AddRange(model.GetGraphicElements());
                }
            }

            // Always a new list; it is empty when no loaded model has graphic elements.
            return graphicElements;
        }

        public void UpdateUI()
        {
            // Posts the application's UI-sync system event so that dependent UI items refresh.
            UMDialogManager.SendUISyncMessage("SystemEvent.ApplicationSyncUIItem");
        }

        public void ImmediateUpdateUI()
        {
            // Same event as UpdateUI, sent through the immediate variant of the sync call.
            UMDialogManager.SendImmediateUISyncMessage("SystemEvent.ApplicationSyncUIItem");
        }

        /// <summary>
        /// When collectGeometry is false, entities are still registered in FeaturesInfo with their
        /// type and attributes, but no geometry is converted and Selected stays unset. Cancellation
        /// through progress.Token propagates out of this method as an exception, after the finally
        /// block has run.
        /// </summary>
        public ExportedData GetExportData(bool collectGeometry, QuadriConnectorSettings settings, IProgress progress, ISelectionHandler selectionHandler)
        {
            // The settings are stored before any gathering because the private gatherers read the
            // fields instead of taking the settings as a parameter.
            _exportActiveProfileOnly = settings.ExportActiveProfileOnly;
            _exportActiveModelOnly = settings.ExportActiveModelOnly;
            _settings = settings;
            try
            {
                var exportedData = new ExportedData();

                // The connection covers only the civil-model passes and is disposed before the
                // graphic elements are gathered.
                using (var connection = _bentleyConnectionProvider.GetConnectionToActiveDgnModel())
                {
                    if (settings.ExportActiveModelOnly)
                    {
                        GetExportDataFromGeometricModel(collectGeometry, progress, connection.GetActiveGeometricModel(), exportedData, selectionHandler);
                    }
                    else
                    {
                        // All geometric models share the one ExportedData. Because
                        // ProcessModelEntity keys on entity id, an entity reached through several
                        // models is registered only once.
                        foreach (var geomModel in connection.GetAllGeometricModels())
                        {
                            GetExportDataFromGeometricModel(collectGeometry, progress, geomModel, exportedData, selectionHandler);
                        }
                    }
                }

                _logger.Log("Gathering MicroStation elements..");
                progress.Update(new ProgressStatus("Gathering MicroStation Features...", ProgressStep.Step1));
                
                // This pass uses the same active-model flag, but it enumerates elements through
                // the session rather than through the connection.
                GatherMicroStationElements(exportedData, settings.ExportActiveModelOnly, collectGeometry, progress.Token, selectionHandler);

                return exportedData;
            }
            finally
            {
                // Need to clear the cache after every export
                _exportedAlignments.Clear();
                // The caches are cleared even when the export fails or is cancelled, so the next
                // export cannot see corridor alignments or entity attributes from this one.
                _openRoadsCorridor.ClearCorridorAlignmentCache();
                _entityAttributesProvider.ClearEntityCache();
            }
        }

        /// <summary>
        /// A null model is ignored. For a real model, alignments are gathered before the model data
        /// so that corridor alignments and curves are already registered when
        /// GatherLinearEntities3d looks them up.
        /// </summary>
        private void GetExportDataFromGeometricModel(bool collectGeometry, IProgress progress, Proxies.IGeometricModelProxy geomModel, ExportedData dgnData, ISelectionHandler selectionHandler)
        {
            if (geomModel != null)
            {
                var dgnFileName = geomModel.DgnModel.GetDgnFile().GetFileName();
                // Group key for this model's alignments and features; for example, model Design in
                // C:\proj\road.dgn gives "'Design' (road.dgn)". ExportCorridorAlignment and
                // GatherLinearEntities3d build the same key, so their entries land in the same
                // group.
                var model = $"'{geomModel.DgnModel.ModelName}' ({Path.GetFileName(dgnFileName)})";

                // The full file path is compared with the active file's name. Models that belong
                // to referenced files add nothing, not even registrations.
                if (dgnFileName != _session.ActiveDgnFileName) return;   // Entity is in a referenced file

                // The attribute cache is filled only when geometry will be converted, since
                // listing alone does not read full attributes per entity.
                if (collectGeometry)
                {
                    // Cache entities - avoids getting attributes one-by-one from iModel
                    _entityAttributesProvider.BuildCorridorCache(geomModel);
                }

                _logger.Log("Gathering Alignments...");
                progress.Update(new ProgressStatus("Gathering Alignments...", ProgressStep.Step1));

                GatherAlignments(dgnData, geomModel.Alignments, model, collectGeometry, false, progress.Token, selectionHandler);

                _logger.Log("Gathering features...");
                progress.Update(new ProgressStatus("Gathering Features...", ProgressStep.Step1));

                GatherModelData(dgnData, geomModel, collectGeometry, progress.Token, selectionHandler);
            }
        }

        /// <summary>
        /// Converts each source alignment and adds it either to data.Alignments or to data.Features
        /// under the given group name. isCorridorAlignment lets ExportCorridorAlignment force
        /// conversion of an alignment whose element is not selected.
        /// </summary>
        private void GatherAlignments(ExportedData data, IEnumerable<Proxies.IAlignmentProxy> sourceAlignments, string name, bool collectGeometry, bool isCorridorAlignment, CancellationToken token, ISelectionHandler selectionHandler)
        {
            // Both group lists are created up front, so a model with no alignments still gets
            // empty groups under its key.
            var dgnAlignments = data.Alignments.GetOrCreate(name);
            var dgnFeatures = data.Features.GetOrCreate(name);

            foreach (var sourceAlignment in sourceAlignments)
            {
                token.ThrowIfCancellationRequested();
                // These entries are skipped before registration, so they never show up in
                // FeaturesInfo.
                if (sourceAlignment.Element.TypeName == "Application Data") continue;

                // An entry counts as Alignment only when its feature definition name contains
                // "Alignment" and it has linear geometry; everything else is a Curve. The same
                // three-part test is repeated at the conversion branch below.
                var type = sourceAlignment.FeatureDefinition != null && sourceAlignment.FeatureDefinition.Name.Contains("Alignment") && sourceAlignment.LinearGeometry != null
                    ? "Alignment"
                    : "Curve";
                var entityInformation = ProcessModelEntity(data, sourceAlignment, type);

                // Null means the entity is not final or has no element. Processed means it was
                // already handled earlier in this export, for example as a corridor alignment.
                if (entityInformation == null || entityInformation.Processed)
                    continue;
                // Because && binds tighter than ||, this reads as !collectGeometry || (!selected
                // && !isCorridorAlignment). With collectGeometry true, an unselected element is
                // converted only when it comes in as a corridor alignment. Elements skipped here
                // are not marked Processed, so a later corridor pass can still convert them.
                if (!collectGeometry || !selectionHandler.IsElementToExportSelected(sourceAlignment) && !isCorridorAlignment)
                    continue;
                try
                {
                    // Set before conversion, so an element whose conversion fails stays Selected
                    // and is also marked Failed.
                    entityInformation.Selected = true;
                    var entityAttributes = _entityAttributesProvider.GetEntityAttributes(sourceAlignment);

                    if (sourceAlignment.FeatureDefinition != null && sourceAlignment.FeatureDefinition.Name.Contains("Alignment") && sourceAlignment.LinearGeometry != null)
                    {
                        _logger.Log($"Converting alignment {sourceAlignment.Name}...", LogEntryType.Debug);
                        // In this branch the alignment becomes alignment objects in
                        // data.Alignments. If none come out, the element falls back to
                        // linear-attribute features in data.Features.
                        if (_quadriVersion.IsQuadri2020OrPrevious())
                        {
                            var exportAlignments = _alignment.ConvertAlignment(_settings.ExportActiveProfileOnly, sourceAlignment, entityAttributes, entityInformation);
                            if (!exportAlignments.Any())
                            {
                                _logger.Log("Alignment elements not found. Converting linear attributes...");
                                var alignmentFeatures = _alignment.ConvertLinearEntitiesToFeatures(_settings, sourceAlignment, entityAttributes, entityInformation);
                                if (!alignmentFeatures.Any())
                                {
                                    _logger.Log($"No features created for alignment {sourceAlignment.FeatureDefinition.Name} Data loss?");
                                }

                                // External-id sequencing is applied only when one source element
                                // yields several features; a single feature keeps the id it was
                                // produced with.
                                if (alignmentFeatures.Count > 1)
                                {
                                    OpenRoadsUtilities.SetExternalIdSeq(alignmentFeatures);
                                }

                                dgnFeatures.AddRange(alignmentFeatures);
                            }
                            else
                            {
                                if (exportAlignments.Count > 1)
                                {
                                    OpenRoadsUtilities.SetExternalIdSeq(exportAlignments);
                                }

                                dgnAlignments.AddRange(exportAlignments);
                            }
                        }
                        else
                        {
                            // In the newer path the alignment always becomes features, and station
                            // equations are appended when the element has stationing.
                            var alignmentFeatures = _alignment.ConvertAlignmentToFeatures(_settings, sourceAlignment, entityAttributes, entityInformation);
                            if (!alignmentFeatures.Any())
                            {
                                _logger.Log($"No features created for alignment {sourceAlignment.FeatureDefinition.Name} Data loss?");
                            }

                            if (alignmentFeatures.Count > 1)
                            {
                                OpenRoadsUtilities.SetExternalIdSeq(alignmentFeatures);
                            }
                            dgnFeatures.AddRange(alignmentFeatures);

                            if (sourceAlignment.Stationing != null)
                            {
                                // Gather station equations for element
                                var stationEquations = _alignment.GatherStationEquations(data, sourceAlignment);
                                // The station-equation features are added after SetExternalIdSeq
                                // has run, so they are not part of that sequence.
                                dgnFeatures.AddRange(stationEquations);
                            }
                        }

                        // Only true alignments are recorded here; curves are not.
                        // ExportCorridorAlignment uses this record to skip alignments that are
                        // already converted.
                        _exportedAlignments.Add(sourceAlignment.GetExternalId());
                    }
                    else
                    {
                        // Curves, and alignments without linear geometry, are converted from their
                        // linear attributes.
                        var alignmentFeatures = _alignment.ConvertLinearEntitiesToFeatures(_settings, sourceAlignment, entityAttributes, entityInformation);
                        if (!alignmentFeatures.Any())
                        {
                            _logger.Log($"No features created for alignment (element ID: {sourceAlignment.Element.GetExternalId()}). Data loss?");
                        }

                        if (alignmentFeatures.Count > 1)
                        {
                            OpenRoadsUtilities.SetExternalIdSeq(alignmentFeatures);
                        }
                        dgnFeatures.AddRange(alignmentFeatures);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged, and the loop moves on to the next alignment instead of
                    // aborting the export.
                    entityInformation.Status = EntityProcessedStatus.Failed;
                    _logger.Log($"Could not get alignment: {ex.Message}", LogEntryType.Error, ex);
                }
                finally
                {
                    // Processed is set in finally, so a failed element is not retried later in the
                    // same export.
                    entityInformation.Processed = true;
                }
            }
        }

        /// <summary>
        /// The design stage is looked up once per corridor. The corridor is registered with
        /// _openRoadsCorridor after its surfaces, whether or not any geometry was collected.
        /// </summary>
        private void GatherCorridorData(ExportedData data, Proxies.ICorridorProxy corridor, bool collectGeometry, CancellationToken token, ISelectionHandler selectionHandler)
        {
            string corridorDesignStage = _utility.GetCorridorDesignStage(corridor);
            GatherCorridorSurfaces(data, corridor, corridorDesignStage, collectGeometry, token, selectionHandler);
            _openRoadsCorridor.AddCorridorAlignment(corridorDesignStage, corridor);
        }

        private void GatherCorridorSurfaces(ExportedData data, Proxies.ICorridorProxy corridor, string corridorDesignStage, bool collectGeometry, CancellationToken token, ISelectionHandler selectionHandler)
        {
            var corridorSurfaces = corridor.CorridorSurfaces;
            var alignment = corridor.CorridorAlignment;
            var corridorName = corridor.Name;

            // Reset debug name counter
            _surface.ResetDebugNameCounter();

            foreach (var surface in corridorSurfaces)
            {
                token.ThrowIfCancellationRequested();
                // A surface is exported as Solid when it is closed or has volume; otherwise it is
                // a TinSurface.
                var quadriType = surface.IsClosed || _surface.HasVolume(surface) ? "Solid" : "TinSurface";
                // The corridor info carries a marked name when the corridor has no alignment, for
                // example "Main (Missing ref. Alignment)". The features themselves are still
                // grouped under the plain corridor name.
                var additionalInfo = new CorridorInformation
                {
                    CorridorName = alignment == null ? $"{corridorName} (Missing ref. Alignment)" : corridorName,
                    CorridorDesignStage = corridorDesignStage,
                    CorridorType = "Corridor Components"
                };
                var entityInformation = ProcessModelEntity(data, surface, quadriType, additionalInfo);

                if (entityInformation == null || entityInformation.Processed)
                    continue;
                if (!collectGeometry || !selectionHandler.IsElementToExportSelected(surface))
                    continue;
                try
                {
                    entityInformation.Selected = true;
                    
                    // Export alignment if not yet done
                    ExportCorridorAlignment(ref data, alignment, token, selectionHandler);

                    var entityAttributes = _entityAttributesProvider.GetEntityAttributes(surface);

                    var exportFeature = _surface.ConvertCorridorSurfaceToFeature(entityAttributes, surface, corridorName, alignment, entityInformation, _settings.ECPropertySettings);
                    data.Features.GetOrCreate(corridorName).Add(exportFeature);
                }
                catch (Exception ex)
                {
                    entityInformation.Status = EntityProcessedStatus.Failed;
                    _logger.Log($"Could not get corridor surface: {ex.Message}", LogEntryType.Error, ex);
                }
                finally
                {
                    entityInformation.Processed = true;
                }
            }
        }

        /// <summary>
        /// The order of passes matters. Corridors run first, which also exports their alignments,
        /// so GatherLinearEntities3d finds them in FeaturesInfo. A surface registered with corridor
        /// info here keeps that info when the surface-template pass meets it again.
        /// </summary>
        private void GatherModelData(ExportedData data, Proxies.IGeometricModelProxy geomModel, bool collectGeometry, CancellationToken token, ISelectionHandler selectionHandler)
        {
            foreach (var corridor in geomModel.Corridors)
            {
                token.ThrowIfCancellationRequested();
                GatherCorridorData(data, corridor, collectGeometry, token, selectionHandler);
            }

            // Gather surface templates
            GatherSurfaceTemplate(data, geomModel, collectGeometry, token, selectionHandler);

            //Gather LinearEntity3d
            GatherLinearEntities3d(data, geomModel, collectGeometry, token, selectionHandler);

            // Gather terrain
            GatherTerrainData(data, geomModel, collectGeometry, token, selectionHandler);

            // Gather point entities 2d
            GatherPointEntities2d(data, geomModel.PointEntities2d, collectGeometry, token, selectionHandler);
        }

        /// <summary>
        /// Converts 3D linear entities into LineString features, handling their relation to an
        /// already-registered alignment first.
        /// </summary>
        private void GatherLinearEntities3d(ExportedData data, Proxies.IGeometricModelProxy geomModel, bool collectGeometry, CancellationToken token, ISelectionHandler selectionHandler)
        {
            foreach (var linearEntity in geomModel.LinearEntities3d)
            {
                token.ThrowIfCancellationRequested();
                // The corridor lookup is done outside the try block; its result only decides
                // whether corridor info is attached further down.
                var hasCorridorInfo = _openRoadsCorridor.GetCorridorInfo(linearEntity, out var designStage, out var corridorName);
                try
                {
                    // This handles entities whose alignment was already registered. If that
                    // alignment's definition name contains "Alignment", the linear entity is
                    // recorded as skipped and not registered. This test does not require linear
                    // geometry, unlike the one in GatherAlignments.
                    if (linearEntity.Alignment != null && data.FeaturesInfo.TryGetValue(linearEntity.Alignment.GetExternalId(), out var entityInfo))
                    {
                        if (linearEntity.Alignment.FeatureDefinition != null && linearEntity.Alignment.FeatureDefinition.Name.Contains("Alignment"))
                        {
                            data.SkippedElements.Add(linearEntity.GetExternalId());
                            continue;
                        }
                        // For a curve, a final and selected linear entity replaces it when
                        // geometry is collected. The curve's registration and its feature are
                        // removed, and the entity's own features are added later in this method.
                        if (collectGeometry && linearEntity.IsFinalElement && selectionHandler.IsElementToExportSelected(linearEntity))
                        {
                            //We need to remove the alignment from the FeaturesInfo, since we will generate a new alignment feature later
                            //And they will conflict with each other.
                            string alignmentKey = linearEntity.Alignment.GetExternalId();
                            data.FeaturesInfo.Remove(alignmentKey);
                            var dgnFileName = geomModel.DgnModel.GetDgnFile().GetFileName();
                            // Rebuilt exactly as in GetExportDataFromGeometricModel, so it
                            // addresses the group where GatherAlignments stored the curve's
                            // features.
                            var model = $"'{geomModel.DgnModel.ModelName}' ({Path.GetFileName(dgnFileName)})";
                            //Now, remove the convert alignment feature from the features. And later, a new linear attributes alignment feature will be generated
                            int removeIndex = data.Features[model].FindIndex(x => x.ExternalId == alignmentKey);
                            if (removeIndex >= 0)
                            {
                                data.Features[model].RemoveAt(removeIndex);
                            }
                        }
                    }
                    // Corridor info is attached only when the lookup succeeded; otherwise the
                    // entity is registered without it.
                    CorridorInformation corridorInformation = null;
                    if (hasCorridorInfo)
                    {
                        corridorInformation = new CorridorInformation
                        {
                            CorridorDesignStage = designStage,
                            CorridorName = corridorName,
                            CorridorType = "Linear Features"
                        };
                    }
                    var entityInformation = ProcessModelEntity(data, linearEntity, "LineString", corridorInformation);

                    if (entityInformation == null || entityInformation.Processed)
                    {
                        continue;
                    }


                    if (!collectGeometry || !selectionHandler.IsElementToExportSelected(linearEntity))
                    {
                        continue;
                    }

                    // The inner handler marks the entity Failed and rethrows. Its finally block
                    // sets Processed before the outer catch logs the error, so a failure ends
                    // handling of this entity only and the loop continues.
                    try
                    {
                        entityInformation.Selected = true;
                        _logger.Log($"Converting linear entity {entityInformation.Name}...", LogEntryType.Debug);

                        var entityAttributes = _entityAttributesProvider.GetEntityAttributes(linearEntity);
                        var linearFeatures = _alignment.ConvertLinearEntity3dToFeatures(linearEntity, entityAttributes, entityInformation, _settings.ECPropertySettings);

                        if (!linearFeatures.Any())
                        {
                            _logger.Log($"No linear 3d features converted from type {linearEntity.GetType()}");
                        }

                        if (linearFeatures.Count > 1)
                        {
                            OpenRoadsUtilities.SetExternalIdSeq(linearFeatures);
                        }

                        // All converted 3D linear features share one group regardless of their
                        // source model.
                        data.Features.GetOrCreate("LinearEntities3d").AddRange(linearFeatures);
                    }
                    catch (Exception)
                    {
                        entityInformation.Status = EntityProcessedStatus.Failed;
                        throw;
                    }
                    finally
                    {
                        entityInformation.Processed = true;
                    }
                }
                catch (Exception ex)
                {
                    // This catch also covers errors in the alignment lookup and removal above,
                    // which happen before the entity is registered.
                    _logger.Log($"Could not get corridor: {ex.Message}", LogEntryType.Error, ex);
                }
            }
        }

        /// <summary>
        /// Converts each terrain model's triangulation into a TIN surface feature under the Terrain
        /// group.
        /// </summary>
        private void GatherTerrainData(ExportedData data, Proxies.IGeometricModelProxy geomModel, bool collectGeometry, CancellationToken token, ISelectionHandler selectionHandler)
        {
            foreach (var surface in geomModel.TerrainSurfaces)
            {
                token.ThrowIfCancellationRequested();
                var entityInformation = ProcessModelEntity(data, surface, "TinSurface");

                if (entityInformation == null || entityInformation.Processed)
                    continue;
                if (!collectGeometry || !selectionHandler.IsElementToExportSelected(surface))
                    continue;
                try
                {
                    entityInformation.Selected = true;
                    // The mesh is requested with the model's full triangle count. A null mesh adds
                    // nothing and is not treated as a failure, although the entity still ends up
                    // Processed.
                    var importMesh = surface.DTM.GetMesh(true, surface.DTM.TrianglesCount);
                    if (importMesh != null)
                    {
                        var tinSurface = _surface.ConvertToTinSurface(importMesh);
                        var boundaryPoints = new List<Proxies.IDPoint3dProxy>(surface.DTM.GetBoundary());
                        // The boundary is attached only when GetTinBoundary returns one; otherwise
                        // the TIN is exported without a boundary.
                        var boundedSurface = _surface.GetTinBoundary(boundaryPoints);
                        if (boundedSurface != null)
                        {
                            tinSurface.Boundary = boundedSurface;
                        }

                        if (tinSurface != null)
                        {
                            var entityAttributes = _entityAttributesProvider.GetEntityAttributes(surface);

                            // An empty feature name falls back to the EC description. The fallback
                            // is written back into the attributes before they are copied into the
                            // feature.
                            if (entityAttributes["FEATURENAME"] == string.Empty)
                            {
                                entityAttributes["FEATURENAME"] = entityAttributes["EC_DESC"];
                            }

                            var feature = new Feature
                            {
                                Geometry = tinSurface,
                                Attributes = entityAttributes.ToList()
                            };
                            // VIPSSURFACENAME receives the feature name after that fallback, so it
                            // matches the FEATURENAME attribute.
                            feature.Attributes.Add(new KeyValuePair<string, string>("VIPSSURFACENAME", entityAttributes["FEATURENAME"]));

                            var elementECPropertyAttributes = _entityAttributesProvider.GetElementECPropertyAttributes(surface.Element, _settings.ECPropertySettings);
                            feature.Attributes.AddRange(elementECPropertyAttributes);

                            feature.Attributes.Add(new KeyValuePair<string, string>("TASKNAME", "Terrain"));
                            // The feature's external id is the registered entity id, the same key
                            // it has in FeaturesInfo.
                            data.Features.GetOrCreate("Terrain").Add(new ExportFeature { Feature = feature, ExternalId = entityInformation.Id });
                        }
                    }
                }
                catch (Exception ex)
                {
                    entityInformation.Status = EntityProcessedStatus.Failed;
                    _logger.Log($"Could not get terrain: {ex.Message}", LogEntryType.Error, ex);
                }
                finally
                {
                    entityInformation.Processed = true;
                }
            }
        }

        /// <summary>
        /// Converts final 2D point entities into point features under the Points group, with the
        /// same feature-name fallback as terrain.
        /// </summary>
        private void GatherPointEntities2d(ExportedData data, IEnumerable<Proxies.IPointEntity2dProxy> pointEntities2d, bool collectGeometry, CancellationToken token, ISelectionHandler selectionHandler)
        {
            foreach (var pointEntity2d in pointEntities2d)
            {
                token.ThrowIfCancellationRequested();
                var entityInformation = ProcessModelEntity(data, pointEntity2d, "Point");

                if (entityInformation == null || entityInformation.Processed)
                    continue;
                if (!collectGeometry || !selectionHandler.IsElementToExportSelected(pointEntity2d))
                    continue;
                try
                {
                    entityInformation.Selected = true;
                    var entityAttributes = _entityAttributesProvider.GetEntityAttributes(pointEntity2d);

                    if (entityAttributes["FEATURENAME"] == string.Empty)
                    {
                        entityAttributes["FEATURENAME"] = entityAttributes["EC_DESC"];
                    }

                    // Each coordinate, Z included, is scaled from UOR to meters; with a factor of
                    // 0.001, an X of 12500 becomes 12.5.
                    var feature = new Feature
                    {
                        Geometry = new NDAPI_Point(pointEntity2d.Coordinates.X * _conversion.UorToMeter, pointEntity2d.Coordinates.Y * _conversion.UorToMeter,
                            pointEntity2d.Coordinates.Z * _conversion.UorToMeter),
                        Attributes = entityAttributes.ToList()
                    };
                    
                    var elementECPropertyAttributes = _entityAttributesProvider.GetElementECPropertyAttributes(pointEntity2d.Element, _settings.ECPropertySettings);
                    feature.Attributes.AddRange(elementECPropertyAttributes);

                    data.Features.GetOrCreate("Points").Add(new ExportFeature { Feature = feature, ExternalId = entityInformation.Id });
                }
                catch (Exception ex)
                {
                    entityInformation.Status = EntityProcessedStatus.Failed;
                    _logger.Log($"Could not get 2d point element: {ex.Message}", LogEntryType.Error, ex);
                }
                finally
                {
                    entityInformation.Processed = true;
                }
            }
        }

        /// <summary>
        /// Exports only the corridor surfaces that appear in the template sync-id lookup, grouping
        /// them as SurfaceTemplate with no corridor alignment.
        /// </summary>
        private void GatherSurfaceTemplate(ExportedData data, Proxies.IGeometricModelProxy geomModel, bool collectGeometry, CancellationToken token, ISelectionHandler selectionHandler)
        {
            var dictSurfaceTemplate = _utility.GetSurfaceTemplatesSyncId(_exportActiveModelOnly);
            foreach (var surface in geomModel.CorridorSurfaces)
            {
                // Surfaces that are not templates are skipped before the cancellation check and
                // are never registered by this pass.
                if (!dictSurfaceTemplate.ContainsKey(surface.SyncId))
                {
                    continue;
                }
                token.ThrowIfCancellationRequested();
                var quadriType = surface.IsClosed || _surface.HasVolume(surface) ? "Solid" : "TinSurface";
                // No corridor info is passed here. A surface already registered by the corridor
                // pass keeps its first registration, and if it is Processed it is skipped.
                var entityInformation = ProcessModelEntity(data, surface, quadriType);

                if (entityInformation == null || entityInformation.Processed)
                    continue;
                if (!collectGeometry || !selectionHandler.IsElementToExportSelected(surface))
                    continue;
                try
                {
                    entityInformation.Selected = true;
                    var entityAttributes = _entityAttributesProvider.GetEntityAttributes(surface);
                    var exportFeature = _surface.ConvertCorridorSurfaceToFeature(entityAttributes, surface, "Surface Template", null, entityInformation, _settings.ECPropertySettings);
                    data.Features.GetOrCreate("SurfaceTemplate").Add(exportFeature);
                }
                catch (Exception ex)
                {
                    entityInformation.Status = EntityProcessedStatus.Failed;
                    _logger.Log($"Could not get surface template: {ex.Message}", LogEntryType.Error, ex);
                }
                finally
                {
                    entityInformation.Processed = true;
                }
            }
        }

        /// <summary>
        /// Graphic elements are registered and converted through _microStationCommunication.
        /// CaptureGeometry writes its results into data itself, so this loop only manages the
        /// Selected, Status and Processed flags.
        /// </summary>
        private void GatherMicroStationElements(ExportedData data, bool exportActiveModelOnly, bool collectGeometry, CancellationToken token, ISelectionHandler selectionHandler)
        {
            var graphicElements = GetGraphicElements(exportActiveModelOnly);

            foreach (var element in graphicElements)
            {
                token.ThrowIfCancellationRequested();
                // Whether EC expressions are evaluated during registration comes from the current
                // settings.
                var entityInformation = _microStationCommunication.ProcessMicroStationElement(data, element, _settings.ECPropertySettings.EvaluateECExpressions);

                if (entityInformation == null || entityInformation.Processed)
                    continue;
                if (!collectGeometry || !selectionHandler.IsElementToExportSelected(element))
                    continue;
                try
                {
                    entityInformation.Selected = true;
                    _microStationCommunication.CaptureGeometry(data, element, _settings.ECPropertySettings);
                }
                catch (Exception ex)
                {
                    entityInformation.Status = EntityProcessedStatus.Failed;
                    _logger.Log($"Could not process MicroStation element: {ex.Message}", LogEntryType.Error, ex);
                }
                finally
                {
                    entityInformation.Processed = true;
                }
            }
        }

        /// <summary>
        /// Forces conversion of a corridor's alignment through GatherAlignments with geometry
        /// collection on and the corridor flag set, so the alignment's own selection state is
        /// bypassed.
        /// </summary>
        private void ExportCorridorAlignment(ref ExportedData data, Proxies.IAlignmentProxy corridorAlignment, CancellationToken token, ISelectionHandler selectionHandler)
        {
            //Exit if no corridor alignment
            if (corridorAlignment == null)
                return;

            //Check if alignment has already been exported
            string externalId = corridorAlignment.GetExternalId();
            if (_exportedAlignments.Contains(externalId))
                return;

            var dgnFileName = corridorAlignment.DgnModel.GetDgnFile().GetFileName();
            // The group key comes from the alignment's own model, which may differ from the model
            // of the corridor that references it.
            var model = $"'{corridorAlignment.DgnModel.ModelName}' ({Path.GetFileName(dgnFileName)})";

            var alignments = new List<Proxies.IAlignmentProxy> { corridorAlignment };
            GatherAlignments(data, alignments, model, true, true, token, selectionHandler);

            // The id is recorded even when GatherAlignments skipped the alignment, for example a
            // non-final one, so it is not tried again for the other surfaces of the corridor.
            _exportedAlignments.Add(externalId);
        }

        /// <summary>
        /// Returns the entity's registration in data.FeaturesInfo, creating it on first sight, or
        /// null for entities that must not be exported.
        /// </summary>
        private ExportEntityInformation ProcessModelEntity(ExportedData data, Proxies.IFeaturizedModelEntityProxy entity, string quadriType, CorridorInformation corridorInfo = null)
        {
            // Only include final entities - not those used to build profiles/sections, etc.
            if (!entity.IsFinalElement)
                return null;
            
            // Skip any entity with no assigned element
            if (entity.Element == null)
                return null;

            // The information is built on every call, but when the id is already registered the
            // new object is discarded. The first registration wins, together with its Quadri type
            // and corridor info.
            var info = _entityAttributesProvider.GetEntityInformation(entity, quadriType, corridorInfo);
            if (data.FeaturesInfo.TryGetValue(info.Id, out var entityInfo))
                return entityInfo; // already added!

            data.FeaturesInfo.Add(info.Id, info);
            return info;
        }

        #endregion Public Members
    }
}
