/*
 * Connects OpenRoads Designer to Quadri: it exports alignments and features into a Quadri task,
 * imports a task's features back as surfaces and curves, and reads, finds or creates the task
 * trees and folders it works in. Export runs alignments first, then features, and each entity's
 * status is recorded in a dictionary keyed by its external ID. Import reads the clipped feature
 * set, or else the calculation basis, and routes each geometry by type to the surface and
 * alignment helpers. Task queries first ensure the OpenRoads general design template is
 * registered, tracked by one shared flag.
 */
using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using Novapoint.Service.TaskConnector;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.Entities.Import;
using OpenRoadsQuadri.OpenRoads;
using OpenRoadsQuadri.Utilities;
using Trimble.Quadri.ConnectorCommon.Logging;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI;
using Cyvovo.Novapoint.NDAPI;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using ILogger = Trimble.Quadri.ConnectorCommon.Logging.ILogger;

namespace OpenRoadsQuadri.Quadri
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses",
        Justification = "Is dynamically constructed.")]
    internal class QuadriCommunication : IQuadriCommunication
    {
        /// <summary>
        /// Template folder name, used both to register the template and to list general design
        /// tasks, and as the last part of TemplateDirPath.
        /// </summary>
        private const string OpenRoadsTemplateFolder = "OpenRoads";
        /// <summary>
        /// Template name passed to CreateGeneralDesignTask when a new general design task is built.
        /// </summary>
        private const string OpenRoadsTaskTemplate = "Default OpenRoads Designer";

        /// <summary>
        /// Set only after a registration succeeds, so a failed registration is tried again on the
        /// next call to EnsureTemplateRegistered.
        /// </summary>
        private bool _templateRegistered;
        
        private readonly QuadriAlignment _alignment;
        private readonly ILogger _logger;
        private readonly QuadriSurface _surface;
        private readonly IQuadriVersionProvider _quadriVersion;

        /// <summary>
        /// Turns off the connector's version check and registers the template as soon as the object
        /// is built, so every later call starts with both done.
        /// </summary>
        public QuadriCommunication(ILogger logger, QuadriAlignment alignment, QuadriSurface surface, IQuadriVersionProvider quadriVersion)
        {
            _logger = logger;
            _alignment = alignment;
            _surface = surface;
            _quadriVersion = quadriVersion;
            DisableVersionNumberCheck();
            EnsureTemplateRegistered();
        }


        /// <summary>
        /// Alignments are sent before features; both loops report to the same progress object but
        /// each counts its own total.
        /// </summary>
        public void DgnExport(IQuadriTask ordTask, ExportedData dgnData, bool isFeaturePhaseProposed, IProgress progress, IQuadriSession session)
        {
            _logger.Log($"Exporting to Quadri task {ordTask.Name}.", LogEntryType.Information);

            CreateAlignments(ordTask, dgnData, progress);
            CreateFeatures(session, ordTask, dgnData, isFeaturePhaseProposed, progress);
        }

        /// <summary>
        /// Sends every feature of every model, adds a FEATUREPHASE attribute of "1" for proposed or
        /// "2" otherwise, and records success or failure per external ID.
        /// </summary>
        private void CreateFeatures(IQuadriSession session, IQuadriTask ordTask, ExportedData dgnData, bool isFeaturePhaseProposed, IProgress progress)
        {
            string featurePhase = isFeaturePhaseProposed ? "1" : "2";

            // Total across all models, so the progress counter runs from 1 to the overall count
            // rather than restarting per model.
            int totalItems = dgnData.Features.Sum(x => x.Value.Count);
            int counter = 0;

            foreach (KeyValuePair<string, List<ExportFeature>> modelFeatures in dgnData.Features)
            {
                foreach (ExportFeature eFeature in modelFeatures.Value)
                {
                    // Checked before each item, so a cancel stops the export between features and
                    // leaves earlier ones already created.
                    progress.Token.ThrowIfCancellationRequested();
                    progress.Update(
                        new Trimble.Quadri.ConnectorCommon.UI.Models.ProgressStatus("Sending Features...",
                            Trimble.Quadri.ConnectorCommon.UI.Models.ProgressStep.InProgress,
                            ++counter, totalItems));

                    bool exported;
                    if (eFeature.Feature.Geometry != null)
                    {
                        // The attribute is added to the feature object itself, so the caller's
                        // data also carries it after export.
                        eFeature.Feature.Attributes.Add(new KeyValuePair<string, string>("FEATUREPHASE", featurePhase));
                        // The session and task must be the concrete QuadriSession and task types
                        // here; the cast throws otherwise.
                        ordTask.CreateFeature(((QuadriSession) session).BackingSession, eFeature.Feature);
                        exported = true;
                    }
                    else
                    {
                        _logger.Log($"Could not export {eFeature.ExternalId}", LogEntryType.Warning);
                        exported = false;
                    }
                    
                    // Features with no entry in FeaturesInfo are sent without any status being
                    // recorded.
                    if (dgnData.FeaturesInfo.ContainsKey(eFeature.ExternalId))
                    {
                        ExportEntityInformation entityInformation = dgnData.FeaturesInfo[eFeature.ExternalId];
                        // A Failed status is sticky: once set by an earlier step it is never
                        // turned into Succeeded.
                        if (entityInformation.Status !=
                            Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus.Failed)
                        {
                            entityInformation.Status = exported
                                ? Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus.Succeeded
                                : Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus.Failed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates one non-referenced alignment task per exported alignment under the task's
        /// backing task and names it after the alignment.
        /// </summary>
        private void CreateAlignments(IQuadriTask ordTask, ExportedData dgnData, IProgress progress)
        {
            _quadriVersion.QuadriMainApplicationVersion();
          
            int totalItems = dgnData.Alignments.Sum(x => x.Value.Count);
            int counter = 0;

            foreach (KeyValuePair<string, List<ExportAlignment>> modelAlignments in dgnData.Alignments)
            {
                foreach (ExportAlignment eAlignment in modelAlignments.Value)
                {
                    progress.Token.ThrowIfCancellationRequested();
                    progress.Update(
                        new Trimble.Quadri.ConnectorCommon.UI.Models.ProgressStatus("Sending Alignments...",
                            Trimble.Quadri.ConnectorCommon.UI.Models.ProgressStep.InProgress, ++counter, totalItems));

                    bool successfulExport = false;
                    _logger.Log($"Creating Alignment Task {eAlignment.Alignment.Name} for model {modelAlignments.Key}",
                        LogEntryType.Information);
                    // An alignment with no attributes is not created and its status becomes
                    // Failed, unless it was already Failed.
                    if (eAlignment.Attributes.Count > 0)
                    {
                        // The new task is linked to the parent through the task GUID and then
                        // renamed with SetProperty, since the create call itself takes no name.
                        TaskConnectionManager
                            .CreateNonReferencedAlignmentTask(((QuadriTask) ordTask).BackingTask,
                                eAlignment.Alignment, eAlignment.Attributes, ordTask.GUID)
                            .SetProperty("Name", eAlignment.Alignment.Name);
                        successfulExport = true;
                    }

                    ExportEntityInformation entityInformation = dgnData.FeaturesInfo[eAlignment.ExternalId];
                    if (entityInformation.Status !=
                        Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus.Failed)
                    {
                        entityInformation.Status = successfulExport
                            ? Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus.Succeeded
                            : Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus.Failed;
                    }
                }
            }
        }
        
        /// <summary>
        /// Walks the whole alignment task tree depth-first with a stack and, for each leaf task
        /// type, passes its result object IDs to the given task's RESULT query.
        /// </summary>
        public void RemoveAlignmentTaskResultsFromParentTaskResults(IQuadriTask ordTask)
        {
            // The GUID is Base64-encoded because the DCM_NDAPI calls below take task IDs in that
            // form.
            string taskGUID64 = DCM_NDAPI.EncodeBase64GUID(ordTask.GUID.ToString());
            TaskType taskType;
            DCM_NDAPI.Instance.GetTasks(DCM_NDAPI.TaskCategories.TC_ALIGNMENT, out taskType, false);
            Stack<TaskType> tasksToHandle = new Stack<TaskType>(taskType.ChildTaskTypes);
            while (tasksToHandle.Count > 0)
            {
                TaskType currentTaskType = tasksToHandle.Pop();
                // Only leaves are processed; a node with children just has them pushed, so folders
                // in the tree contribute no IDs of their own.
                if (currentTaskType.ChildTaskTypes.Count > 0)
                {
                    foreach (TaskType t in currentTaskType.ChildTaskTypes)
                        tasksToHandle.Push(t);
                }
                else
                {
                    List<string> alignmentTaskResultGUIDs;
                    DCM_NDAPI.Instance.GetTaskResultObjectIDs(
                        DCM_NDAPI.EncodeBase64GUID(currentTaskType.GUID.ToString()), out alignmentTaskResultGUIDs);
                    DCM_NDAPI.Instance.UpdateTaskQueryObjectIDs(taskGUID64, "RESULT", alignmentTaskResultGUIDs, true);
                }
            }
        }

        /// <summary>
        /// Returns a new general design task at parentTaskPath/taskName, creating any missing
        /// folders on the way, or null when a composite task already exists at that path.
        /// </summary>
        public IQuadriTask CreateGeneralDesignTask(string taskName, string parentTaskPath, IQuadriTask taskFolders)
        {
            EnsureTemplateRegistered();
            IQuadriTask generalDesignTasks = GetGeneralDesignTasks(false);
            // A parent path of length one, the root "/", drops the prefix, so "/" with "Road"
            // gives "/Road" while "/A/B" with "Road" gives "/A/B/Road"; an empty parent path also
            // gives "/Road".
            if (!CheckForGeneralDesignTask(taskNameAndPath: ((parentTaskPath.Length == 1) ? string.Empty : parentTaskPath) + "/" + taskName, tasks: generalDesignTasks))
            {
                IQuadriTask currentTaskFolder = taskFolders;
                TaskFolder currentFolderTask = null;
                
                // For "/A/B" the parts are "A" and "B"; empty entries from leading or doubled
                // slashes are dropped.
                string[] pathParts = parentTaskPath.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
                foreach (string subPath in pathParts)
                {
                    // Find if path part exists
                    currentTaskFolder = currentTaskFolder?.ChildTasks.FirstOrDefault(x => x.Name == subPath);
                   

                    // Create folder
                    if (currentTaskFolder == null)
                    {
                        // Once a part is missing, currentTaskFolder stays null through the
                        // null-conditional lookup, so every later part is created too, each nested
                        // under the folder made just before.
                        currentFolderTask = TaskConnectionManager.CreateTaskFolder(subPath, currentFolderTask);
                    }
                    else
                    {
                        // An existing folder is wrapped as a TaskFolder so that the next created
                        // folder, or the final task, can be placed under it.
                        currentFolderTask = GetFolder(currentTaskFolder);
                    }
                }

                 // When parentTaskPath has no parts, currentFolderTask is still null when the task
                 // is created.
                 return new QuadriTask(TaskConnectionManager.CreateGeneralDesignTask(taskName,
                        OpenRoadsTaskTemplate, currentFolderTask), ((parentTaskPath.Length == 1) ? string.Empty : parentTaskPath) + "/" + taskName);
            }

            return null;
        }

        [SuppressMessage("ReSharper", "RedundantNameQualifier")]
        public TaskFolder GetFolder(IQuadriTask t)
        {
            return (TaskFolder)typeof(TaskFolder).GetConstructors(System.Reflection.BindingFlags.NonPublic | BindingFlags.Instance).Single().Invoke(new object[] { (int)t.ID, t.Name });
        }

        /// <summary>
        /// Any exception from the version check switch is swallowed, so construction goes on even
        /// when the call is not supported.
        /// </summary>
        public void DisableVersionNumberCheck()
        {
            try
            {
                TaskConnectionManager.VersionNumberCheckFlag(false);
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
                // keep running
            }
        }

        /// <summary>
        /// Returns the general design tasks under the OpenRoads template folder, wrapped with "/"
        /// as the root path.
        /// </summary>
        public IQuadriTask GetGeneralDesignTasks(bool reservedTaskOnly)
        {
            EnsureTemplateRegistered();
            return new QuadriTask(
                TaskConnectionManager.GetGeneralDesignTasks(OpenRoadsTemplateFolder, reservedTaskOnly), "/");
       
        }

        public IQuadriTask GetAlignmentTasks(bool reservedTaskOnly)
        {
            EnsureTemplateRegistered();
            return new QuadriTask(TaskConnectionManager.GetTasks(DCM_NDAPI.TaskCategories.TC_ALIGNMENT, reservedTaskOnly), "/");
        }

        /// <summary>
        /// The category flags are combined so the tree holds folders together with alignment,
        /// feature modeling, general design and target design tasks, which is what
        /// CreateGeneralDesignTask searches for folders.
        /// </summary>
        public IQuadriTask GetTaskFolders(bool reservedTaskOnly)
        {
            EnsureTemplateRegistered();
            return new QuadriTask(
                TaskConnectionManager.GetTasks(
                    DCM_NDAPI.TaskCategories.TC_FOLDER | DCM_NDAPI.TaskCategories.TC_ALIGNMENT |
                    DCM_NDAPI.TaskCategories.TC_FEATURE_MODELING | DCM_NDAPI.TaskCategories.TC_GENERAL_DESIGN |
                    DCM_NDAPI.TaskCategories.TC_TARGET_DESIGN, reservedTaskOnly), "/");
        }

        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings")]
        public IQuadriTask FindSubTaskInTask(IQuadriTask task, IQuadriTask subtask)
        {
            if (task == null || task.ChildTasks.Count == 0)
            {
                return null;
            }

            foreach (IQuadriTask item in task.ChildTasks)
            {
                if (item.ID == subtask.ID)
                {
                    return item;
                }

                IQuadriTask result = FindSubTaskInTask(item, subtask);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the task's features and imports each one, grouping the created objects by feature
        /// name and recording a per-feature status keyed by feature ID.
        /// </summary>
        public ImportedData ImportUsingNDAPI(IQuadriTask generalDesignTask, IProgress progress, bool isActiveModel3d, ITransaction con, QuadriConnectorSettings settings)
        {
            ImportedData importedData = new ImportedData();
            
            _logger.Log($"Importing task {generalDesignTask.Name}, ID: {generalDesignTask.ID}", LogEntryType.Information);

            // Get Features
            FeatureSet features = GetFeatureSet(generalDesignTask);

            // An empty set is only warned about; the method still returns an empty ImportedData.
            if (features.Count == 0)
            {
                _logger.Log("Task '" + generalDesignTask.Name + "' did not have any features in Calculation Basis.", LogEntryType.Warning);
                _logger.Log("Please edit the task on Quadri side to choose features to receive.", LogEntryType.Warning);
            }

            _logger.Log($"Task '{generalDesignTask.Name}' - importing {features.Count} features.", LogEntryType.Debug);
           
            int totalItems = features.Count;
            int counter = 0;
            foreach (Feature feature in features)
            {
                // Cancellation is checked outside the try block below, so it ends the whole import
                // instead of being logged as a failed feature.
                progress.Token.ThrowIfCancellationRequested();
                progress.Update(
                    new Trimble.Quadri.ConnectorCommon.UI.Models.ProgressStatus("Receiving Features...",
                        Trimble.Quadri.ConnectorCommon.UI.Models.ProgressStep.InProgress,
                        ++counter, totalItems));
                
                string type = GetFeatureType(feature);
                string name = GetFeatureName(feature);

                // GetOrCreate reuses the entry when two features share an ID, so a Failed status
                // set for the first is kept for the second.
                ImportedEntityInformation entityInformation = importedData.FeaturesInfo.GetOrCreate(feature.Id, () =>
                    new ImportedEntityInformation
                    {
                        Id = feature.Id,
                        Name = name,
                        QuadriType = type
                    });

                try
                {
                    // Starts as skipped and becomes Succeeded only when a multi-geometry yields at
                    // least one object; other geometry types stay skipped.
                    Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus executionStatus =
                        Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus.Skiped;
                    if (!ImportAlignment(feature))
                    {
                        switch (feature.Geometry)
                        {
                            case NDAPI_MultiGeometry multiGeo:
                                List<ImportObject> objects = ImportFeature(multiGeo, feature, con, settings.ImportToActiveModelOnly);
                                if (objects.Any())
                                {
                                    // Objects are grouped by feature name, so features with the
                                    // same OBJ_NAME, or several unnamed ones, end up in the same
                                    // list.
                                    importedData.Objects.GetOrCreate(name).AddRange(objects);
                                    executionStatus = Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus.Succeeded;
                                }

                                break;
                            default:
                                _logger.Log($"Skipping feature: {feature.Id} due to unsupported geometry {feature.Geometry.GetType()}.", LogEntryType.Information);
                                break;
                        }
                    }

                    if (entityInformation.Status !=
                        Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus.Failed)
                    {
                        entityInformation.Status = executionStatus;
                    }
                }
                catch (Exception e)
                {
                    // Any exception marks only this feature as Failed, is logged, and the loop
                    // goes on with the next feature.
                    entityInformation.Status =
                        Trimble.Quadri.ConnectorCommon.UI.Models.EntityProcessedStatus.Failed;
                    _logger.Log(e.Message, LogEntryType.Error, e);
                }
            }
            
            return importedData;
        }

        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings")]
        public IQuadriTask UpdateTask(IQuadriTask task)
        {
            Task backingTask = TaskConnectionManager.GetTaskByGUID(task.GUID);
            if (backingTask == null)
            {
                return null;
            }

            try
            {
                // Some Quadri tasks cause backingTask.Name to throw a NullReference Exception somewhere down the line.
                // To avoid that we use this check.
                if (backingTask.Name == null)
                {
                    return null;
                }
            }
            catch (NullReferenceException)
            {
                return null;
            }

            return new QuadriTask(backingTask, task.Path);
        }

        /// <summary>
        /// Searches recursively for a composite task whose path equals taskNameAndPath, descending
        /// only into children whose path is a prefix of it, so unrelated branches are not visited.
        /// </summary>
        private bool CheckForGeneralDesignTask(string taskNameAndPath, IQuadriTask tasks)
        {
            foreach (IQuadriTask item in tasks.ChildTasks)
            {
                if (item.IsTaskTypeComposite() && item.Path == taskNameAndPath)
                {
                    return true;
                }

                if (taskNameAndPath.StartsWith(item.Path) && CheckForGeneralDesignTask(taskNameAndPath, item))
                {
                    return true;
                }
            }

            return false;
        }
        
        private bool ImportAlignment(Feature feature)
        {
            return false;
        }
        
        /// <summary>
        /// Returns null both when no clipped set exists and when reading it throws; the exception
        /// is only logged.
        /// </summary>
        private FeatureSet GetClippedFeatureSet(IQuadriTask task)
        {
            FeatureSet featureSet = null;
            try
            {
                featureSet = task.GetClippedFeaturesFromInputQuery();
                if (featureSet != null)
                {
                    _logger.Log("Retrieved clipped features.", LogEntryType.Debug);
                }
            }
            catch (Exception e)
            {
                _logger.Log(e.Message, LogEntryType.Error, e);
            }
           
            return featureSet;
        }
        
        /// <summary>
        /// Clipped features take priority; the calculation basis result is the fallback whenever
        /// the clipped set is null.
        /// </summary>
        private FeatureSet GetFeatureSet(IQuadriTask task)
        {
            return GetClippedFeatureSet(task) ?? task.CalculationBasisQuery.ConvertedResultFeatures;
        }

        /// <summary>
        /// Unregisters and re-registers the template on each call until registration succeeds; a
        /// failed unregister is logged but registration is still attempted.
        /// </summary>
        private void EnsureTemplateRegistered()
        {
            if (_templateRegistered) return;
            
            //To re-register the task template
            UnRegisterTaskTemplate();
           _templateRegistered = RegisterTaskTemplate();
        }
        
        /// <summary>
        /// Non-zero result codes are logged as errors and exceptions are caught, so this never
        /// stops the registration that follows.
        /// </summary>
        private void UnRegisterTaskTemplate()
        {
            try
            {
                int result = TaskConnectionManager.UnregisterGeneralDesignTaskTemplate(string.Empty,
                    OpenRoadsTemplateFolder);
                if (result != 0)
                {
                    _logger.Log($"Failed to un-register OpenRoads Designer task template. Error code: {result}",
                        LogEntryType.Error);
                    return;
                }

                _logger.Log("Unregistered previous design task template.", LogEntryType.Information);
            }
            catch (Exception e)
            {
                _logger.Log(e.Message, LogEntryType.Error, e);
            }
        }
        
        /// <summary>
        /// Returns true only when the register call returns 0; a non-zero code or an exception
        /// returns false, which leaves _templateRegistered false.
        /// </summary>
        private bool RegisterTaskTemplate()
        {
            try
            {
                int result = TaskConnectionManager.RegisterGeneralDesignTaskTemplate(string.Empty,
                    OpenRoadsTemplateFolder, TemplateDirPath);
                if (result != 0)
                {
                    _logger.Log($"OpenRoads Designer task template did not register correctly. Error code: {result}",
                        LogEntryType.Error);
                }
                else
                {
                    _logger.Log("Registered general design task template.", LogEntryType.Debug);
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.Log(e.Message, LogEntryType.Error, e);
            }

            return false;
        }
        
        /// <summary>
        /// The template files are read from a Template/OpenRoads folder next to the assembly that
        /// contains QuadriConnector.
        /// </summary>
        private static string TemplateDirPath => Path.Combine(
                Path.GetDirectoryName(Assembly.GetAssembly(typeof(QuadriConnector)).Location),  "Template", OpenRoadsTemplateFolder);

        /// <summary>
        /// Returns the value of the first OBJ_TYPE_NAME attribute, or an empty string when there is
        /// none.
        /// </summary>
        private string GetFeatureType(Feature feature)
        {
            string type = "";
            foreach (KeyValuePair<string, string> attribute in feature.Attributes)
            {
                if (attribute.Key == "OBJ_TYPE_NAME")
                {
                    type = attribute.Value;
                    break;
                }
            }
            return type;
        }

        /// <summary>
        /// When no OBJ_NAME attribute exists, Find returns a default pair whose value is null, so
        /// the fallback name is used, as it is for an empty value.
        /// </summary>
        private string GetFeatureName(Feature feature)
        {
            string name = "From Quadri Desktop";
            KeyValuePair<string, string> att = feature.Attributes.Find(x => x.Key == "OBJ_NAME");
            if (!string.IsNullOrEmpty(att.Value))
            {
                name = att.Value;
            }

            return name;
        }
        
        /// <summary>
        /// Flattens a multi-geometry into import objects: surfaces may yield several objects,
        /// curves and points one each, nested multi-geometries recurse, and any other geometry type
        /// is ignored.
        /// </summary>
        private List<ImportObject> ImportFeature(NDAPI_MultiGeometry multiGeo, Feature feature, ITransaction con, bool importToActiveModelOnly)
        {
            List<ImportObject> objects = new List<ImportObject>();
            
            // The top-level feature name is given to every part, including those in nested
            // multi-geometries.
            string name = GetFeatureName(feature);

            foreach (Geometry geo in multiGeo.Geometries)
            {
                switch (geo)
                {
                    case NDAPI_TinSurface tin:
                        objects.AddRange(_surface.ImportNDAPI_TinSurface(tin, name, importToActiveModelOnly));
                        break;
                    case NDAPI_BoundedSurface boundedSurface:
                        objects.AddRange(_surface.ImportNDAPI_BoundedSurface(boundedSurface, name, importToActiveModelOnly));
                        break;
                    // Recursion passes the same feature and settings down, so nested parts are
                    // named and placed the same way as top-level ones.
                    case NDAPI_MultiGeometry subGeo:
                        objects.AddRange(ImportFeature(subGeo, feature, con, importToActiveModelOnly));
                        break;
                    // Design curves, polylines, line strings and points go through the alignment
                    // helper with the transaction; surfaces do not use it.
                    case NDAPI_DesignCurve dc:
                        objects.Add(_alignment.ImportNDAPI_DesignCurve(dc, name, con));
                        break;
                    case NDAPI_Polyline pl:
                        objects.Add(_alignment.ImportNDAPI_Polyline(pl, name, con));
                        break;
                    case NDAPI_LineString ls:
                        objects.Add(_alignment.ImportNDAPI_LineString(ls, name, con));
                        break;
                    case NDAPI_Point pt:
                        objects.Add(_alignment.ImportNDAPI_Point(pt, name, con));
                        break;
                }
            }
            
            return objects;
        }
    }
}
