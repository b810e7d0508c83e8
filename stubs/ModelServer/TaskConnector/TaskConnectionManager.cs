// Stand-in for the model server's client library: the entry calls of the task connector.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvovo.Novapoint.NDAPI;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using Newtonsoft.Json;
using ReservationStatus = Cyvovo.Novapoint.Service.TaskType.ReservationStatus;

namespace Novapoint.Service.TaskConnector
{
    public static class TaskConnectionManager
    {
        /// <summary>
        /// The root of the task tree, holding the tasks of the given categories and the folders and
        /// tasks above them.
        /// </summary>
        public static Task GetTasks(DCM_NDAPI.TaskCategories categories, bool reservedOnly) =>
            Server.Read(s => s.Tree(t => ServerState.InCategories(t, categories) && (!reservedOnly || t.Kind == TaskKind.Folder || t.Status == ReservationStatus.Reserved)));

        /// <summary>
        /// The root of the tree of general design tasks with the given external system tag (a
        /// template's tag, by default the folder the template was registered under).
        /// </summary>
        public static Task GetGeneralDesignTasks(string externalSystemTag, bool reservedOnly) =>
            Server.Read(s => s.Tree(t => t.Kind == TaskKind.GeneralDesign && (!reservedOnly || t.Status == ReservationStatus.Reserved)
                && t.Properties.TryGetValue(ServerState.TagProperty, out string tag) && tag == externalSystemTag));

        // Null when the server has no such task. Every call reads the server, so nothing is cached.
        public static Task GetTaskByGUID(Guid guid, bool refresh = false) => Server.Read(s =>
        {
            TaskRecord task = s.Find(guid);
            return task == null ? null : s.Build(task, _ => true);
        });

        public static TaskFolder CreateTaskFolder(string name, TaskFolder parent) =>
            Server.Write(s => new TaskFolder((int)s.Add(name, TaskKind.Folder, parent?.Id ?? 0).Id, name));

        public static Task CreateGeneralDesignTask(string name, string templateName, TaskFolder folder) => Server.Write(s =>
        {
            Template template = s.Templates.FirstOrDefault(t => t.Name == templateName)
                ?? throw new Exception(ErrorCode.NO_TEMPLATE, $"No template '{templateName}' is registered.");
            TaskRecord task = s.Add(name, TaskKind.GeneralDesign, folder?.Id ?? 0);
            task.Properties = new Dictionary<string, string>(template.Properties);
            return s.Build(task, _ => true);
        });

        /// <summary>
        /// Makes an alignment task under the parent task whose result is the alignment as a design
        /// curve feature; the task with parentGuid gets that feature in its result too.
        /// </summary>
        public static Task CreateNonReferencedAlignmentTask(Task parent, Alignment alignment, List<KeyValuePair<string, string>> attributes, Guid parentGuid) => Server.Write(s =>
        {
            TaskRecord parentTask = s.Get(parent.GUID);
            TaskRecord holder = s.Get(parentGuid);
            ServerState.CheckWritable(parentTask);
            TaskRecord task = s.Add(alignment.Name, TaskKind.AlignmentDesign, parentTask.Id);
            task.Alignment = alignment;
            var curve = new NDAPI_DesignCurve { HorizontalSegments = alignment.HorizontalAlignmentElementList, VerticalSegments = alignment.VerticalAlignmentPIElementList };
            int id = s.AddFeature(task, new Feature { Geometry = curve, Attributes = attributes ?? new List<KeyValuePair<string, string>>() });
            holder.Results.Add(id);
            return s.Build(task, _ => true);
        });

        /// <summary>
        /// Registers the templates of a directory under a folder name: each *.json file is one
        /// template, named after the file, holding the properties its tasks get. An empty name takes
        /// every template there. Returns 0, or the no-template code when none is found.
        /// </summary>
        public static int RegisterGeneralDesignTaskTemplate(string templateName, string folder, string directory) => Server.Write(s =>
        {
            List<Template> templates = (Directory.Exists(directory) ? Directory.GetFiles(directory, "*.json") : new string[0])
                .Where(f => string.IsNullOrEmpty(templateName) || Path.GetFileNameWithoutExtension(f) == templateName)
                .Select(f => new Template
                {
                    Folder = folder,
                    Name = Path.GetFileNameWithoutExtension(f),
                    Properties = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(f)) ?? new Dictionary<string, string>(),
                }).ToList();
            if (templates.Count == 0)
                return (int)ErrorCode.NO_TEMPLATE;
            foreach (Template t in templates)
            {
                if (!t.Properties.ContainsKey(ServerState.TagProperty))
                    t.Properties[ServerState.TagProperty] = folder;
                s.Templates.RemoveAll(x => x.Name == t.Name);
                s.Templates.Add(t);
            }
            return 0;
        });

        public static int UnregisterGeneralDesignTaskTemplate(string templateName, string folder) => Server.Write(s =>
            s.Templates.RemoveAll(t => t.Folder == folder && (string.IsNullOrEmpty(templateName) || t.Name == templateName)) > 0 ? 0 : (int)ErrorCode.NO_TEMPLATE);

        // Off: the calls no longer refuse a model server whose major version differs from the connector's.
        public static void VersionNumberCheckFlag(bool check) => Server.CheckVersions = check;

        public static void VersionNumber(out Version application, out Version connector)
        {
            Version[] versions = Server.Read(s => new[] { new Version(s.ApplicationVersion), new Version(s.ConnectorVersion) });
            application = versions[0];
            connector = versions[1];
        }

        public static void VersionNumberQuadriDll(out Version application, out Version connector) => VersionNumber(out application, out connector);

        public static void GetUnitSystem(out UnitSystemQuadri unitSystem) =>
            unitSystem = Server.Read(s => new UnitSystemQuadri { UnitSystem = s.UnitSystem, FootType = s.FootType });

        // The stand-in has no alignment networks: the start node is empty and the catchment flag 0.
        public static void GetAlignmentCompleteInfo(Guid taskGuid, out string name, out string startNodeUID, out int catchmentFlag,
            out List<HorizontalAlignmentElement> horizontal, out List<VerticalAlignmentElement> vertical,
            out List<VerticalAlignmentPIElement> verticalPI, out AlignmentType alignmentType)
        {
            Alignment alignment = Server.Read(s => s.Get(taskGuid).Alignment)
                ?? throw new Exception(ErrorCode.TASK_NOT_FOUND, $"Task {taskGuid} holds no alignment.");
            name = alignment.Name;
            startNodeUID = string.Empty;
            catchmentFlag = 0;
            horizontal = alignment.HorizontalAlignmentElementList;
            vertical = alignment.VerticalAlignmentElementList;
            verticalPI = alignment.VerticalAlignmentPIElementList;
            alignmentType = alignment.AlignmentType;
        }
    }
}
