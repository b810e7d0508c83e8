/*
 * Keeps per-task element selections in a nested map of DGN file path, then model id, then a set of
 * element ids, and persists the map as JSON. A separate field points at the set for the active
 * model. UpdateActiveModel must run after Load and before SetSelected, because until then that
 * field is null and SetSelected would throw. Load resets state and reads the file when the task
 * has a main project file. Save writes the map and redirects the task's main project file to the
 * JSON path.
 */
namespace OpenRoadsQuadri.Persistence
{
    using Elements;
    using Newtonsoft.Json;
    using OpenRoads.Proxies;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Trimble.Quadri.ConnectorCommon.Logging;
    using Trimble.Quadri.ConnectorCommon.Quadri;
    using Utilities;
    using Utilities.Proxies;

    /// <summary>
    /// Convenience methods managing for object selections stored in a .json file.
    /// Saves next to the main project file of the task and makes the saved file the task's main project file.
    /// The serialized structure is:
    /// {dgnFile1: 
    ///  {model1:[object1,object2],
    ///   model2:[object1,object2]}
    /// }
    /// </summary>
    internal class SelectionHandler : ISelectionHandler, ICloneable
    {
        private readonly IFileProxy _file;

        /// <summary>
        /// Null until the map is loaded from disk or created by the first UpdateActiveModel; Clear
        /// and Load reset it to null.
        /// </summary>
        private Dictionary<string, Dictionary<string, HashSet<string>>> _selectedObjectsByDgnFilePath { get; set; }
        /// <summary>
        /// Points at one inner set inside the map rather than a copy, so changes made through
        /// SetSelected are what Save writes.
        /// </summary>
        private HashSet<string> _currentSelectedObjects;

        private readonly ILogger _logger;

        public SelectionHandler(ILogger logger, IFileProxy file)
        {
            _logger = logger;
            _file = file;
        }

        /// <summary>
        /// True only after UpdateActiveModel; Load alone leaves it false, because Load fills only
        /// the map.
        /// </summary>
        public bool IsLoaded => _currentSelectedObjects != null;

        public void Clear()
        {
            _selectedObjectsByDgnFilePath = null;
            _currentSelectedObjects = null;
        }

        public bool HasElementsToExport()
        {
            return _currentSelectedObjects != null && _currentSelectedObjects.Any();
        }

        public bool IsElementToExportSelected(string elementId)
        {
            // Ids are reported as not selected while no active set exists.
            return _currentSelectedObjects != null && _currentSelectedObjects.Contains(elementId);
        }

        public bool IsElementToExportSelected(IElementProxy element)
        {
            // Element and entity checks reduce to the element's external id string.
            var id = OpenRoadsUtilities.GetExternalId(element);
            return IsElementToExportSelected(id);
        }

        public bool IsElementToExportSelected(IFeaturizedModelEntityProxy entity)
        {
            return IsElementToExportSelected(entity.Element);
        }

        public void Load(IQuadriTask task)
        {
            // Clearing first means a null task, a missing file or a read failure all leave the
            // handler empty rather than holding the previous task's data.
            Clear();
            if (task?.MainProjectFile != null)
            {
                var path = BuildPath(task);
                try
                {
                    // When the file is absent the map stays null, and UpdateActiveModel creates it
                    // later.
                    if (_file.Exists(path))
                    {
                        // A file holding the JSON literal null also leaves the map null.
                        _selectedObjectsByDgnFilePath =
                            JsonConvert
                                .DeserializeObject<Dictionary<string, Dictionary<string, HashSet<string>>>>(_file.ReadAllText(path));
                    }
                }
                catch (Exception e)
                {
                    // Read and parse errors are logged and swallowed, and the state stays cleared.
                    _logger.Log($"Unable to load {path}", LogEntryType.Error, e);
                }
            }
        }

        public void Save(IQuadriTask task)
        {
            // The path is built before MainProjectFile is overwritten, so the JSON lands beside
            // the previous project file; later saves resolve to the same folder.
            var path = BuildPath(task);
            // A null map is written as the JSON text null.
            _file.WriteAllText(path, JsonConvert.SerializeObject(_selectedObjectsByDgnFilePath));
            task.MainProjectFile = path;
        }

        private string BuildPath(IQuadriTask task)
        {
            // Example: for Name Road and ID 7 with a project file in folder P, the result is
            // P/Road-7-objects.json; with no project file, the temp folder is used.
            return Path.Combine(task.MainProjectFile != null ? Path.GetDirectoryName(task.MainProjectFile) : Path.GetTempPath(),
                $"{task.Name}-{task.ID}-objects.json");
        }

        public void SetSelected(string elementId, bool selected)
        {
            if (selected)
            {
                // Adding a duplicate or removing an absent id changes nothing; the set must
                // already exist.
                _currentSelectedObjects.Add(elementId);
            }
            else
            {
                _currentSelectedObjects.Remove(elementId);
            }
        }

        /// <summary>
        /// Copies the current set, the outer dictionary, the inner model dictionaries and their
        /// sets. The copied current set is the same instance stored in the copied map.
        /// </summary>
        public object Clone()
        {
            var currentCopy = _currentSelectedObjects == null ? null : new HashSet<string>(_currentSelectedObjects);
            return new SelectionHandler(_logger, _file)
            {
                _currentSelectedObjects = currentCopy,
                _selectedObjectsByDgnFilePath = _selectedObjectsByDgnFilePath == null ? null : _selectedObjectsByDgnFilePath.ToDictionary(
                    f => f.Key,
                    f => f.Value == null ? null : f.Value.ToDictionary(
                        m => m.Key,
                        m => ReferenceEquals(m.Value, _currentSelectedObjects) ? currentCopy : (m.Value == null ? null : new HashSet<string>(m.Value))))
            };
        }

        public void UpdateActiveModel(string activeDgnFilePath, string activeDgnModelId, ExportedElements exportedElements)
        {
            // Creates the map when nothing was loaded.
            if (_selectedObjectsByDgnFilePath == null)
            {
                _selectedObjectsByDgnFilePath = new Dictionary<string, Dictionary<string, HashSet<string>>>();
            }

            var dgnModelSelections = _selectedObjectsByDgnFilePath.GetOrCreate(activeDgnFilePath);
            // TryGetValue writes the found set directly into the field, so a known model keeps its
            // saved selection without a copy. On a miss the field becomes null and is replaced
            // below.
            if (!dgnModelSelections.TryGetValue(activeDgnModelId, out _currentSelectedObjects))
            {
                // Only models not yet in the map get the defaults from exportedElements, and that
                // same set is stored in the map so later edits persist.
                _currentSelectedObjects = exportedElements.GetDefaultSelectionValues();
                dgnModelSelections[activeDgnModelId] = _currentSelectedObjects;
            }
        }

        /// <summary>
        /// Discards the selections of every other file and model, keeping only the current set
        /// under the given file name and model id; that set is null if no model was made active.
        /// </summary>
        public void RevertPickObjectSelections(string activeFileName, string activeDgnModelId)
        {
            var modelSelected = new Dictionary<string, HashSet<string>>()
            {
                {activeDgnModelId, _currentSelectedObjects}
            };

            _selectedObjectsByDgnFilePath = new Dictionary<string, Dictionary<string, HashSet<string>>>()
            {
                {activeFileName, modelSelected}
            };
        }
    }
}
