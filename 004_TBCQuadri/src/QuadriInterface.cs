/*
 * Creates and lists general design tasks in a task connector, and turns a project's snap-in
 * entities into NDAPI geometry features inside a chosen design task. Each task method first calls
 * EnsureTemplateRegistered, which unregisters and then registers the task template through a
 * static flag shared by all instances, so this happens once per process after the first success.
 * ExportToQuadriType tests the entity against a fixed sequence of type probes and hands the first
 * match to the feature, alignment or surface provider. For pipes, utility nodes, shells and BIM
 * entities it first builds the solid itself with the private geometry helpers. Those helpers turn
 * polysegs, shell meshes and node or pipe dimensions into NDAPI line strings, bounded surfaces and
 * extrusion solids.
 */
using Autofac.Features.AttributeFilters;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Data.VCL;
using Trimble.Vce.ForeignCad;
using Trimble.Vce.Geometry;
using Trimble.Vce.Interfaces;
using Trimble.Vce.Interfaces.BIMInterfaces;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.Point;
using Trimble.Vce.Interfaces.SnapIn;
using Trimble.Vce.Triangulation;
using Trimble.Vce.Utility;
using static Cyvovo.Novapoint.NDAPI.DCM_NDAPI;
using Cyvovo.Novapoint.Service.Geometry;

namespace TBCQuadri
{
	/// <summary>
	/// Wraps Quadri SDK functionality.
	/// </summary>
	public class QuadriInterface : IQuadriInterface
	{
		#region Fields

		/// <summary>
		/// The logger.
		/// </summary>
		private readonly Microsoft.Extensions.Logging.ILogger _logger;

		/// <summary>
		/// The quadri feature provider.
		/// </summary>
		private readonly IQuadriFeatureProvider _quadriFeatureProvider;

		/// <summary>
		/// The snap-in utils.
		/// </summary>
		private readonly Proxies.ISnapInUtils _snapInUtils;

		/// <summary>
		/// The quadri alignment provider.
		/// </summary>
		private readonly IQuadriAlignmentProvider _quadriAlignmentProvider;

		/// <summary>
		/// The poly seg converter.
		/// </summary>
		private readonly IPolySegConverter _polySegConverter;

		/// <summary>
		/// The quadri surface provider.
		/// </summary>
		private readonly IQuadriSurfaceProvider _quadriSurfaceProvider;

		/// <summary>
		/// The name of the folder for task templates
		/// </summary>
		private const string TrimbleBusinessCenterTemplateFolder = "TrimbleBusinessCenter";

		/// <summary>
		/// Determines whether the task template has been registered in this session.
		/// </summary>
		private static bool s_templateRegistered;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="QuadriInterface"/> class.
		/// </summary>
		/// <param name="logger">The logger.</param>
		/// <param name="quadriFeatureProvider">The quadri feature provider.</param>
		/// <param name="snapInUtils">The snap in utils to access snapins in an abstracted way.</param>
		/// <param name="quadriAlignmentProvider">The quadri alignment provider.</param>
		/// <param name="polySegConverter">The poly seg converter.</param>
		/// <param name="quadriSurfaceProvider">The quadri surface provider.</param>
		public QuadriInterface([KeyFilter("Quadri")] Microsoft.Extensions.Logging.ILogger logger, IQuadriFeatureProvider quadriFeatureProvider, Proxies.ISnapInUtils snapInUtils, IQuadriAlignmentProvider quadriAlignmentProvider, IPolySegConverter polySegConverter, IQuadriSurfaceProvider quadriSurfaceProvider)
		{
			// Each collaborator is stored as given, with no null checks, so a missing dependency
			// only shows up when the first method that uses it runs.
			_logger = logger;
			_quadriFeatureProvider = quadriFeatureProvider;
			_snapInUtils = snapInUtils;
			_quadriAlignmentProvider = quadriAlignmentProvider;
			_polySegConverter = polySegConverter;
			_quadriSurfaceProvider = quadriSurfaceProvider;
		}
		#endregion

		#region Public Methods
		/// <inheritdoc />
		public IQuadriTask? CreateGeneralDesignTask(string taskName, string parentTaskPath, IQuadriTask taskFolders)
		{
			// Registration runs before any lookup so the template folder used below is registered.
			// After the first success this call does nothing.
			EnsureTemplateRegistered();
			// Reads the full tree of general design tasks, not only reserved ones, so the
			// duplicate check below sees every existing task.
			IQuadriTask? generalDesignTasks = GetGeneralDesignTasks(false);
			// A one-character parent path such as "/" counts as the root, so "/" with "Road" gives
			// "/Road", while "/A/B" gives "/A/B/Road". If a composite task with that path already
			// exists, null is returned and nothing is created.
			if (CheckForGeneralDesignTask(((parentTaskPath.Length == 1 ? string.Empty : parentTaskPath) + "/" + taskName), generalDesignTasks))
				return null;

			// parentFolder walks down the given folder tree. taskFolder holds the connector folder
			// resolved for the previous segment, and it becomes the parent of any folder created
			// next.
			IQuadriTask? parentFolder = taskFolders;
			Novapoint.Service.TaskConnector.TaskFolder? taskFolder = null;
			// Empty entries are dropped, so "/A//B/" yields the segments A and B. A root path
			// yields no segments, which leaves taskFolder null.
			string[] parentTaskSubPath = parentTaskPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

			foreach (var subPath in parentTaskSubPath)
			{
				// Once a segment is missing, parentFolder becomes null and the null-conditional
				// keeps it null, so every later segment is created rather than looked up.
				parentFolder = parentFolder?.ChildTasks.FirstOrDefault(x => x.Name == subPath);

				if (parentFolder == null)
				{
					// Example: for "/A/B" where A exists but B does not, A is resolved through
					// GetFolder and B is created under it.
					taskFolder = Novapoint.Service.TaskConnector.TaskConnectionManager.CreateTaskFolder(subPath, taskFolder);
				}
				else
				{
					// An existing folder is turned into a connector folder object from its ID and
					// name alone.
					taskFolder = GetFolder(parentFolder);
				}
			}

			// The task is created from the fixed template name under the last folder that was
			// resolved or created.
			var newGeneralTask = Novapoint.Service.TaskConnector.TaskConnectionManager.CreateGeneralDesignTask(taskName, "Default Trimble Business Center", taskFolder);

			// The returned wrapper carries the same path string that the duplicate check above
			// used.
			return new QuadriTask(newGeneralTask, (parentTaskPath.Length == 1 ? string.Empty : parentTaskPath) + "/" + taskName);
		}

		/// <summary>
		/// Checks whether a composite general design task with the given path already exists.
		/// </summary>
		/// <param name="taskNameAndPath">The task name and path.</param>
		/// <param name="tasks">The tasks to search.</param>
		/// <returns>True if the task exists.</returns>
		private bool CheckForGeneralDesignTask(string taskNameAndPath, IQuadriTask tasks)
		{
			// Depth-first search. A match needs both a composite task and an exact path. Recursion
			// only enters children whose path is a string prefix of the target, which prunes
			// branches that cannot contain it.
			foreach (var childTask in tasks.ChildTasks)
			{
				if (childTask.IsTaskTypeComposite() && childTask.Path == taskNameAndPath)
					return true;

				// The prefix test compares raw strings, so "/Ro" also passes for "/Road". Such a
				// branch is searched but yields true only if an exact composite match lies inside
				// it.
				if (taskNameAndPath.StartsWith(childTask.Path) && CheckForGeneralDesignTask(taskNameAndPath, childTask))
					return true;
			}

			return false;
		}

		/// <inheritdoc />
		public IQuadriTask GetGeneralDesignTasks(bool reservedTaskOnly)
		{
			// The tree is read from the registered template folder. reservedTaskOnly passes
			// through to the connector unchanged, and the root wrapper is given the path "/".
			EnsureTemplateRegistered();
			Novapoint.Service.TaskConnector.Task generalDesignTasks = Novapoint.Service.TaskConnector.TaskConnectionManager.GetGeneralDesignTasks(TrimbleBusinessCenterTemplateFolder, reservedTaskOnly);
			return new QuadriTask(generalDesignTasks, "/");
		}

		/// <inheritdoc />
		public List<Novapoint.Service.TaskConnector.Task> GetListOfGeneralDesignTasks()
		{
			EnsureTemplateRegistered();
			List<Novapoint.Service.TaskConnector.Task> allGeneralDesignTasks = new List<Novapoint.Service.TaskConnector.Task>();
			// Always reads the full tree, reserved or not, and flattens it into the list.
			FindAllCompositeTasks(Novapoint.Service.TaskConnector.TaskConnectionManager.GetGeneralDesignTasks(TrimbleBusinessCenterTemplateFolder, false), allGeneralDesignTasks);

			return allGeneralDesignTasks;
		}

		/// <inheritdoc />
		public IQuadriTask GetTaskFolders(bool reservedTaskOnly)
		{
			EnsureTemplateRegistered();
			// Unlike the general design lookups, this reads tasks by the planning and designing
			// category rather than by the template folder.
			Novapoint.Service.TaskConnector.Task? task = Novapoint.Service.TaskConnector.TaskConnectionManager.GetTasks(TaskCategories.PlanningAndDesigning, reservedTaskOnly);

			return new QuadriTask(task, "/");
		}

		/// <summary>
		/// Gets a <see cref="Novapoint.Service.TaskConnector.TaskFolder"/> from the given task.
		/// </summary>
		/// <param name="t">The task.</param>
		/// <returns>The task folder.</returns>
		private Novapoint.Service.TaskConnector.TaskFolder GetFolder(IQuadriTask t)
		{
			//This constructor is private so we need to invoke it
			var constructorInfo = typeof(Novapoint.Service.TaskConnector.TaskFolder).GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Single();
			// Single throws unless exactly one non-public instance constructor exists. The
			// arguments must match its parameter order: the ID cast to int, then the name.
			var taskFolder = (Novapoint.Service.TaskConnector.TaskFolder)constructorInfo.Invoke(new object[] { (int)t.ID, t.Name });

			return taskFolder;
		}

		/// <summary>
		/// Ensures the task template has been registered at least once in this session.
		/// </summary>
		private void EnsureTemplateRegistered()
		{
			// The flag is static, so every instance in the process shares it. It is set only when
			// registration succeeds, so a failed attempt is retried, unregistering included, on
			// the next task call.
			if (s_templateRegistered) return;

			UnRegisterTaskTemplate();
			s_templateRegistered = RegisterTaskTemplate();
		}

		/// <summary>
		/// Finds all composite unlocked GeneralDesign services from the parent task.
		/// </summary>
		/// <param name="task">The task.</param>
		/// <param name="singletasks">The singletasks.</param>
		private static void FindAllCompositeTasks(Novapoint.Service.TaskConnector.Task task, List<Novapoint.Service.TaskConnector.Task> singletasks)
		{
			// Pre-order walk: a composite task is added before its children are searched. Its
			// children are still searched, so composites at every depth, the root included, end up
			// in the list.
			if (task.TaskType == Novapoint.Service.TaskConnector.Task.TypeOfTask.Composite)
			{
				singletasks.Add(task);
			}

			foreach (var innertask in task.ChildTasks)
			{
				FindAllCompositeTasks(innertask, singletasks);
			}
		}

		/// <summary>
		/// Registers the task template.
		/// </summary>
		/// <returns></returns>
		private bool RegisterTaskTemplate()
		{
			try
			{
				// The path is the Template folder beside this assembly; see
				// GetTaskTemplatesFolder.
				string templateFolder = GetTaskTemplatesFolder();
				_logger.LogInformation("Calling TaskConnectionManager.RegisterGeneralDesignTaskTemplate for path: {0}", templateFolder);
				int errorCode = Novapoint.Service.TaskConnector.TaskConnectionManager.RegisterGeneralDesignTaskTemplate(string.Empty, TrimbleBusinessCenterTemplateFolder, templateFolder);
				// Only error code 0 counts as success. Any other code is logged and falls through
				// to return false.
				if (errorCode != 0)
				{
					_logger.LogError("TBC task template did not register correctly for Task Template Folder: {0} Error code: {1}", templateFolder, errorCode);
				}
				else
				{
					_logger.LogInformation("Registered general design task template.");
					return true;
				}
			}
			catch (Novapoint.Service.TaskConnector.Exception e)
			{
				// Only the connector's own exception type is caught. Any other exception
				// propagates out of EnsureTemplateRegistered to the task method that called it.
				_logger.LogError(e, e.Message);
			}

			return false;
		}

		/// <summary>
		/// Unregisters the task template if it exists.
		/// </summary>
		private void UnRegisterTaskTemplate()
		{
			try
			{
				// Failures here are only logged and nothing is returned, so
				// EnsureTemplateRegistered goes on to registration regardless.
				int errorCode = Novapoint.Service.TaskConnector.TaskConnectionManager.UnregisterGeneralDesignTaskTemplate(string.Empty, TrimbleBusinessCenterTemplateFolder);
				if (errorCode != 0)
				{
					_logger.LogError("Failed to un-register OpenRoads Designer task template. Error code: {0}", errorCode);
				}
				else
				{
					_logger.LogInformation("Unregistered previous design task template.");
				}
			}
			catch (Novapoint.Service.TaskConnector.Exception e)
			{
				_logger.LogError(e, e.Message);
			}
		}

		/// <summary>
		/// Gets the task templates folder.
		/// </summary>
		/// <returns>The task template folder path.</returns>
		internal static string GetTaskTemplatesFolder()
		{
			// Resolves the Template subfolder of the directory that holds the executing assembly,
			// so the templates must sit alongside that assembly.
			return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Template");
		}
		#endregion

		#region Exporting

		/// <summary>
		/// Gets a layer by serial.
		/// </summary>
		/// <param name="proj">The project.</param>
		/// <param name="serial">The serial.</param>
		/// <returns>The layer.</returns>
		private static Trimble.Vce.Core.Components.Layer GetLayerBySerial(IProject proj, uint serial)
		{
			// Linear scan of the project's layer container. It returns the first layer whose
			// serial number matches, or null when none does.
			foreach (Trimble.Vce.Core.Components.Layer layer in (Trimble.Vce.Core.Components.LayerCollection)proj.GetMemberContainer(MandatoryContainers.Layers))
			{
				if (layer.SerialNumber == serial)
					return layer;
			}

			return null;
		}

		/// <inheritdoc/>
		public EntityProcessedStatus ExportToQuadriType(IQuadriSession session, Guid generalDesignTaskGUID, IProject proj, ISnapIn snap, string featurename, bool createAlignmentsWithNetworkConnection, string featurePhase, out Novapoint.Service.TaskConnector.ErrorCode quadriErrorCode, out string error)
		{
			// Both out values are set up front so every early return leaves them defined: an empty
			// error and an Unknown code unless a provider overwrites them.
			error = "";
			quadriErrorCode = Novapoint.Service.TaskConnector.ErrorCode.Unknown;

			// The layer name and style reference stay empty unless the entity is a view member.
			string layername = string.Empty;
			string styleref = string.Empty;

			// determine the quadri feature type from vce type
			string tbctype = snap.GetType().Name;

			// ProfileView and Alignment are the same thing in VCE
			if (tbctype == "ProfileView")
				tbctype = "Alignment";

			// Rejected before any probing, with a message saying a vertical alignment cannot be
			// sent without a horizontal one.
			if (tbctype == "VerticalAlignment")
			{
				error = "Vertical alignment can not be sent without horizontal";
				return EntityProcessedStatus.NotSupported;
			}

			// snapin is viewmember
			if (_snapInUtils.TryGetViewMember(snap, out var vm))
			{
				// get layer name
				layername = GetLayerBySerial(proj, vm.Layer).Name;

				// get color
				var col = vm.Color.ToArgb();
				// The color becomes its ARGB integer written in decimal. That string is the style
				// reference passed to the provider calls below, except the surface export.
				styleref = col.ToString();
			}

			// snapin is blockreference
			if (_snapInUtils.TryGetBlockReference(snap, out var p))
			{
				// The probes form a priority chain: the first one that matches decides the export,
				// so an entity that could pass several tests is handled by the earliest. Block
				// references go out as point features.
				return _quadriFeatureProvider.CreatePointFeatureWithDefaultAttributes(p, session, generalDesignTaskGUID, proj, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap);
			}
			// snapin is polyline
			else if (_snapInUtils.TryGetPolyLine(snap, out var polyline))
			{
				var psh = polyline.ComputePolySeg();
				// The plan polyseg becomes an NDAPI line string. Polylines take no vertical
				// profile.
				_polySegConverter.PolySeg2NDAPI_LineString(psh, out var ls);
				return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, ls, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap);
			}

			// snapin is poly3d
			else if (_snapInUtils.TryGetPoly3D(snap, out var poly3d))
			{
				var psh = poly3d.ComputePolySeg();
				// 3D polylines use the same line-string conversion as plain polylines.
				_polySegConverter.PolySeg2NDAPI_LineString(psh, out var ls);
				return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, ls, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap);
			}

			// snapin is circle
			else if (_snapInUtils.TryGetCircle(snap, out var circle))
			{
				NDAPI_Circle geometry;
				// A 2D centre gives a planar circle, and a 3D centre also carries the elevation. A
				// centre that is neither yields NotSupported.
				if (circle.CenterPoint.Is2D)
				{
					geometry = new NDAPI_Circle(circle.CenterPoint.X, circle.CenterPoint.Y, circle.Radius);
				}
				else if (circle.CenterPoint.Is3D)
				{
					geometry = new NDAPI_Circle(circle.CenterPoint.X, circle.CenterPoint.Y, circle.CenterPoint.Z, circle.Radius);
				}
				else
				{
					return EntityProcessedStatus.NotSupported;
				}

				return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, geometry, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap);
			}

			// snapin is arc
			else if (_snapInUtils.TryGetArc(snap, out var arc))
			{
				// arc is not svailable per se. Convert to polyseg and export that as polyline
				var psh = arc.ComputePolySeg();


				NDAPI_Polyline geometry;

				// The arc goes out through the polyline conversion of its polyseg, not the
				// line-string one.
				_polySegConverter.PolySeg2NDAPI_Polyline(psh, out geometry);

				return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, geometry, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap);
			}

			// snapin is profileview
			else if (_snapInUtils.TryGetProfileView(snap, out var alignment))
			{
				var psh = alignment.ComputePolySeg();
				var psv = alignment.ComputeVerticalPolySeg();

				// Both the horizontal and vertical polysegs go to the alignment provider, which
				// creates an alignment task instead of a plain feature.
				return _quadriAlignmentProvider.CreateAlignmentTask(proj, snap, generalDesignTaskGUID, psh, psv, tbctype, featurename, layername, styleref, featurePhase, session,
					createAlignmentsWithNetworkConnection);
			}

			// snapin is pipe
			else if (_snapInUtils.TryGetPipe(snap, out var pipe))
			{
				var psh = pipe.ComputePolySeg();
				var psv = pipe.ComputeVerticalPolySeg();
				// Failed is returned when the pipe can neither be extruded nor reduced to a
				// zero-length 3D segment. In that case the error text stays empty and the code
				// stays Unknown.
				var result = EntityProcessedStatus.Failed;

				// The extrusion is tried first. The zero-length check runs only when it fails,
				// that is for unpaired proxies or an unsupported shape.
				if (Pipe2NDAPI_ExtrusionSolid(pipe, psh, psv, out var solid))
				{
					// The attributes are read with the entity cast to UtilityLine, which is null
					// when the entity is not one.
					var attributes = _snapInUtils.GetPipeAttributes(pipe, snap as UtilityLine);
					return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, solid, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap, attributes);
				}

				// Handle zero-length pipe segments (e.g., headwalls) that can be represented as NDAPI_Point
				if (IsZeroLengthPipeSegmentWith3DPoint(psh, out var point))
				{
					// Example: nodes (10, 20, 5) and (10, 20, 7) share one plan position, so the
					// pipe is exported as the point (10, 20, 5).
					var geometry = new NDAPI_Point(point.X, point.Y, point.Z);
					var attributes = _snapInUtils.GetPipeAttributes(pipe, snap as UtilityLine);
					return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, geometry, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap, attributes);
				}

				return result;
			}

			// lineString
			// line string may have 2d or 3d data and may also have vertical data
			else if (_snapInUtils.TryGetLineString(snap, out var lineString))
			{

				var psh = lineString.ComputePolySeg();
				var psv = lineString.ComputeVerticalPolySeg();

				// A line string with no vertical elements goes out as a polyline feature. With any
				// vertical element it is sent as an alignment task instead.
				if (lineString.VerticalElementCount == 0)
				{
					_polySegConverter.PolySeg2NDAPI_Polyline(psh, out var ls);
					return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, ls, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap);
				}

				return _quadriAlignmentProvider.CreateAlignmentTask(proj, snap, generalDesignTaskGUID, psh, psv, tbctype, featurename, layername, styleref, featurePhase, session,
					createAlignmentsWithNetworkConnection);
			}

			// polyseg with or without vertical component
			else if (_snapInUtils.TryGetPolySeg(snap, out var polyseg))
			{
				var psh = polyseg.ComputePolySeg();
				var psv = polyseg.ComputeVerticalPolySeg();

				// The design-curve conversion takes both the horizontal and vertical polysegs.
				_quadriAlignmentProvider.PolySeg2NDAPI_DesignCurve(psh, psv, out var dc);
				return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, dc, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap);
			}
			else if (_snapInUtils.TryGetModel3d(snap, out var model3d))
			{
				// Surface models go to the surface provider, which sets both the error text and
				// the error code itself. No style reference is passed.
				return _quadriSurfaceProvider.ExportToNDAPI_TinSurface(session, generalDesignTaskGUID, proj, model3d, featurename, layername, featurePhase, out error, out quadriErrorCode);
			}
			else if (_snapInUtils.TryGetShell3d(snap, out var shell3d))
			{
				// A single shell mesh becomes one bounded solid; see GetShell3dSolid.
				var geometry = GetShell3dSolid(shell3d);
				return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, geometry, tbctype, featurename, layername, styleref,
					featurePhase, out quadriErrorCode, snap);
			}
			else if (_snapInUtils.TryGetBIMEntity(snap, out var bimEntity))
			{
				List<Cyvovo.Novapoint.Service.Geometry.Geometry> shells = new List<Cyvovo.Novapoint.Service.Geometry.Geometry>();
				foreach (var g in bimEntity.GetGeometry())
				{
					// Only shell geometries are kept. Other geometry kinds on the BIM entity are
					// skipped.
					var shell = g as IShell3DData;
					if (shell is not null)
					{
						var solid = GetShell3dSolid(shell);
						shells.Add(solid);
					}
				}

				List<IBIMEntity> childEntities = new List<IBIMEntity>();
				foreach (var child in bimEntity.GetChildEntities())
				{
					childEntities.Add(child);
				}

				var attributes = _snapInUtils.GetBIMEntityAttributes(bimEntity);
				// One shell is sent as a single solid and several as a multi-geometry. With no
				// shells the branch falls through to the utility-node and point checks below, and
				// failing those to NotSupported.
				if (shells.Count == 1)
				{
					return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, shells[0], tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap, attributes);
				}
				// support only shells for porting as LoD3 BIM-object
				else if (shells.Count > 1)
				{
					NDAPI_MultiGeometry multiGeometry = new NDAPI_MultiGeometry();
					foreach (Cyvovo.Novapoint.Service.Geometry.Geometry geom in shells)
					{
						multiGeometry.AddGeometry(geom);
					}
					return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, multiGeometry, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap, attributes);
				}
			}

			// This probe and the point-entity probe sit outside the else-if chain, so they are
			// also reached after a BIM entity without shells.
			if (_snapInUtils.TryGetManholeOrOtherUtilityNode(snap, out var node))
			{
				var geometry = GetUtilityNodeSolid(node);
				// When no solid is produced, the entity falls through to the point-entity probe.
				if (geometry is not null)
				{
					var attributes = _snapInUtils.GetUtilityNodeAttributes(node, snap as UtilityNode);
					return _quadriFeatureProvider.CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, geometry, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap, attributes);
				}
			}

			// snapin is pointentity
			if (_snapInUtils.TryGetPointEntity(snap, out var pointEntity))
			{
				// Point entities go out as point features, like block references.
				return _quadriFeatureProvider.CreatePointFeatureWithDefaultAttributes(pointEntity, session, generalDesignTaskGUID, proj, tbctype, featurename, layername, styleref, featurePhase, out quadriErrorCode, snap);
			}

			// Reached only when no probe matched. The runtime type name, after the ProfileView
			// mapping, is reported in the error.
			error = "The object type " + tbctype + " is not supported";
			return EntityProcessedStatus.NotSupported;
		}

		/// <summary>
		/// Gets the NDAPI solid for the Shell3d.
		/// </summary>
		/// <param name="shell3d">The shell3d.</param>
		/// <returns></returns>
		private static NDAPI_BoundedSolid GetShell3dSolid(IShell3DData shell3d)
		{
			NDAPI_BoundedSolid bs = new NDAPI_BoundedSolid();

			// The index list is read as face records: a count followed by that many vertex
			// indices.
			var indices = shell3d.GetIndices(TriangulationContext.ThreeD);
			var vertices = shell3d.GetVerticesRaw(TriangulationContext.ThreeD);
			NDAPI_TinSurface surface = new NDAPI_TinSurface();
			int counter = 0;
			int entryCounter = 0;
			// counter holds the current face's index count and entryCounter how many of its
			// indices have been read. When the two are equal, the next value starts a new face,
			// and only the first three indices of each face are added. Example: [3, 0, 1, 2, 4, 2,
			// 3, 4, 5] adds 0, 1, 2 and then 2, 3, 4, dropping 5.
			foreach (var vertex in indices)
			{
				if (counter == entryCounter)
				{
					counter = vertex;
					entryCounter = 0;
				}
				else
				{
					if (entryCounter < 3) surface.AddIndex((uint)vertex);
					entryCounter += 1;
				}
			}
			// Vertices arrive flat as x, y, z triples. The loop reads i + 2, so the count must be
			// a multiple of three.
			for (int i = 0; i < vertices.Count; i += 3)
			{
				var x = vertices[i];
				var y = vertices[i + 1];
				var z = vertices[i + 2];
				surface.AddVertex(x, y, z);
			}

			List<NDAPI_Point> ps = new List<NDAPI_Point>();
			// The boundary ring runs through all vertices in their storage order.
			for (int i = 0; i < vertices.Count; i += 3)
			{
				var x = vertices[i];
				var y = vertices[i + 1];
				var z = vertices[i + 2];

				ps.Add(new NDAPI_Point(x, y, z));
			}
			// Add close triangle
			if (vertices.Count >= 3)
			{
				// Repeating the first vertex closes the ring. With no vertices the ring stays
				// empty.
				ps.Add(new NDAPI_Point(vertices[0], vertices[1], vertices[2]));
			}
			NDAPI_LineString ls = new NDAPI_LineString() { Points = ps };

			NDAPI_BoundedSurface bounded = new NDAPI_BoundedSurface() { OuterRing = ls };
			surface.Boundary = bounded;
			// The solid gets one boundary: the TIN surface carrying both the triangle indices and
			// the ring.
			bs.AddBoundary(surface);
			return bs;
		}

		/// <summary>
		/// Gets the NDAPI solid for the UtilityNodeProxy.
		/// </summary>
		/// <param name="utilityNode">The utilityNode.</param>
		/// <returns></returns>
		private static NDAPI_ExtrusionSolid? GetUtilityNodeSolid(Proxies.IUtilityNodeProxy utilityNode)
		{
			// geometry becomes the vertical extrusion path through the node position. The
			// cross-section in solidSurface is drawn in local coordinates centred on 0, 0.
			NDAPI_LineString geometry = new NDAPI_LineString();
			var p = utilityNode.Position;

			NDAPI_ExtrusionSolid solid = new NDAPI_ExtrusionSolid();
			// The reference point places the local cross-section at the node position.
			solid.ReferencePoint = new NDAPI_Point(p.X, p.Y, p.Z);

			// 10cm high default solid for cases not supported
			NDAPI_BoundedSurface solidSurface = new NDAPI_BoundedSurface();

			switch(utilityNode.GetNodeType())
			{
				case Proxies.UtilityNodeType.Fitting:
					var fittingDim = utilityNode.FittingDimensions;
					// Only the first diameter is used. Example: diameter 0.3 gives a circle of
					// radius 0.15, extruded from Z - 0.15 to Z + 0.15 around the node.
					var  diameter = fittingDim.Diameters[0];
					solidSurface.OuterRing = new NDAPI_Circle(0, 0, diameter / 2);
					geometry.Points.Add(new NDAPI_Point(p.X, p.Y, utilityNode.Position.Z - diameter / 2));
					geometry.Points.Add(new NDAPI_Point(p.X, p.Y, utilityNode.Position.Z + diameter / 2));
					break;
				case Proxies.UtilityNodeType.Headwall:
					var headwallDim = utilityNode.HeadwallDimensions;
					// A headwall becomes a square of side Width, extruded upward by the same Width
					// from the node elevation.
					solidSurface = GetDefaultHeadWallShell(headwallDim.Width);
					geometry.Points.Add(new NDAPI_Point(p.X, p.Y, utilityNode.Position.Z));
					geometry.Points.Add(new NDAPI_Point(p.X, p.Y, utilityNode.Position.Z + headwallDim.Width));
					break;
				case Proxies.UtilityNodeType.JunctionBox:
					// Junction boxes, like manholes below, are extruded from the node elevation up
					// to the rim elevation.
					geometry.Points.Add(new NDAPI_Point(p.X, p.Y, utilityNode.Position.Z));
					geometry.Points.Add(new NDAPI_Point(p.X, p.Y, utilityNode.RimElevation));
					var jDim = utilityNode.JunctionBoxDimensions;
					var outerJShell = new NDAPI_LineString();
					// The outer rectangle adds the wall thickness on each side. Example: Width
					// 1.0, Length 2.0 and Thickness 0.1 give an outer 1.2 by 2.2 ring with corners
					// at ±0.6, ±1.1, and an inner 1.0 by 2.0 opening.
					var jWidth = jDim.Width + 2.0 * jDim.Thickness;
					var jLength = jDim.Length + 2.0 * jDim.Thickness;
					// The fifth point repeats the first, so the ring is closed.
					foreach ((var x, var y) in new (double, double)[] { (-jWidth / 2, -jLength / 2), (jWidth / 2, -jLength / 2), (jWidth / 2, jLength / 2), (-jWidth / 2, jLength / 2), (-jWidth / 2, -jLength / 2) })
						outerJShell.Points.Add(new NDAPI_Point(x, y, 0));
					solidSurface.OuterRing = outerJShell;

					var innerJShell = new NDAPI_LineString();
					foreach ((var x, var y) in new (double, double)[] { (-jDim.Width / 2, -jDim.Length / 2), (jDim.Width / 2, -jDim.Length / 2), (jDim.Width / 2, jDim.Length / 2), (-jDim.Width / 2, jDim.Length / 2), (-jDim.Width / 2, -jDim.Length / 2) })
						innerJShell.Points.Add(new NDAPI_Point(x, y, 0));
					solidSurface.AddInnerRing(innerJShell);

					// The rectangle is rotated by π/2 minus Orientation: local x is (cos, sin, 0),
					// y is (-sin, cos, 0), and z stays up. Example: Orientation 0 gives x along
					// (0, 1, 0) and y along (-1, 0, 0).
					var cosineO = Math.Cos(Math.PI / 2.0 - jDim.Orientation);
					var sineO = Math.Sin(Math.PI / 2.0 - jDim.Orientation);
					var shellSection = new NDAPI_ExtrusionSolid.ShellSection();
					shellSection.PlacementInDimension = 3;
					shellSection.PlacementOutDimension = 3;
					shellSection.LengthOffset = 0;
					shellSection.RefLocation = new NDAPI_Point(0, 0, 0);
					shellSection.RefDirections = new List<NDAPI_Point>() { new NDAPI_Point(cosineO, sineO, 0), new NDAPI_Point(-sineO, cosineO, 0), new NDAPI_Point(0, 0, 1) };

					// Two shell sections with the same placement are added, one at the bottom
					// (offset 0) and one higher up.
					solid.AddShellSection(shellSection);
					shellSection = new NDAPI_ExtrusionSolid.ShellSection();
					shellSection.PlacementInDimension = 3;
					shellSection.PlacementOutDimension = 3;
					// The second section's offset is the rim height above the node, which is the
					// extrusion length.
					shellSection.LengthOffset = utilityNode.RimElevation - utilityNode.Position.Z;
					shellSection.RefLocation = new NDAPI_Point(0, 0, 0);
					shellSection.RefDirections = new List<NDAPI_Point>() { new NDAPI_Point(cosineO, sineO, 0), new NDAPI_Point(-sineO, cosineO, 0), new NDAPI_Point(0, 0, 1) };
					solid.AddShellSection(shellSection);
					break;
				case Proxies.UtilityNodeType.Manhole:
					// Vertical
					geometry.Points.Add(new NDAPI_Point(p.X, p.Y, utilityNode.Position.Z));
					geometry.Points.Add(new NDAPI_Point(p.X, p.Y, utilityNode.RimElevation));
					// Horizontal
					var manholeDim = utilityNode.ManholeDimensions;
					// Example: Diameter 1.2 and Thickness 0.1 give an outer ring of radius 0.7 and
					// an inner ring of radius 0.6.
					solidSurface.OuterRing = new NDAPI_Circle(0, 0, manholeDim.Diameter / 2.0 + manholeDim.Thickness);
					solidSurface.AddInnerRing(new NDAPI_Circle(0, 0, manholeDim.Diameter / 2.0));
					break;
				default:
					// Any other node type gets a 0.1 square extruded 0.1 upward.
					solidSurface = GetDefaultHeadWallShell(0.1);
					// Vertical
					geometry.Points.Add(new NDAPI_Point(p.X, p.Y, utilityNode.Position.Z));
					geometry.Points.Add(new NDAPI_Point(p.X, p.Y, utilityNode.Position.Z + 0.1));
					break;
			}

			// Every branch sets a path and one shell, so as written the method returns a solid for
			// every node type and never null.
			solid.ExtrusionCurve = geometry;
			solid.AddShell(solidSurface);
			return solid;
		}

		/// <summary>
		/// Builds the headwall shell from the block view of the headwall dimensions and adds shell sections for its circles to the solid.
		/// </summary>
		/// <param name="headwallDim">The headwall dim.</param>
		/// <param name="solid">The solid.</param>
		/// <returns>The headwall shell.</returns>
		private static NDAPI_BoundedSurface GetHeadWallMeshHandle(Proxies.HeadwallDimensions headwallDim, NDAPI_ExtrusionSolid solid)
		{
			NDAPI_BoundedSurface headwallShell = new NDAPI_BoundedSurface();
			// Block entries are scaled by Scale. The scaled block origin is subtracted from the
			// polyline points below.
			double scale = headwallDim.Scale;
			var blockView = headwallDim.BlockView;
			if (blockView != null)
			{
				var bv = blockView as Trimble.Vce.Core.Components.BlockView;
				Point3D origin = scale * bv.Origin;
				// Each circle in the block becomes an inner ring plus a shell section placed at
				// its centre. Each polyseg entry becomes a linearized inner ring, and any other
				// entry is ignored.
				foreach (var trans in bv)
				{
					var circle = trans as Circle;
					if (circle != null)
					{
						// The plane transform of the circle normal supplies the two in-plane axes.
						// Together with the normal they form the section's reference directions.
						var transfMatrix = Plane3D.GetTransformMatrix(circle.Normal);
						var vx = transfMatrix.Row(0);
						var vy = transfMatrix.Row(1);
						var n = new UnitVector3D(circle.Normal.X, circle.Normal.Y, circle.Normal.Z);
						var x = new UnitVector3D(vx.X, vx.Y, vx.Z);
						var y = new UnitVector3D(vy.X, vy.Y, vy.Z);
						// A NaN centre elevation is treated as 0.
						var cc = new NDAPI_Point(circle.CenterPoint.X, circle.CenterPoint.Y, double.IsNaN(circle.CenterPoint.Z) ? 0 : circle.CenterPoint.Z);
						// The ring radius is scaled by the block scale.
						headwallShell.AddInnerRing(new NDAPI_Circle(0, 0, circle.Radius * scale));
						var shellSection = new NDAPI_ExtrusionSolid.ShellSection();
						shellSection.PlacementInDimension = 3;
						shellSection.PlacementOutDimension = 3;
						shellSection.LengthOffset = 0;
						shellSection.RefLocation = cc;
						shellSection.RefDirections = new List<NDAPI_Point>() { new NDAPI_Point(x.X, x.Y, x.Z), new NDAPI_Point(y.X, y.Y, y.Z), new NDAPI_Point(n.X, n.Y, n.Z) };
						solid.AddShellSection(shellSection);
					}
					else
					{
						// Check if it's a poly line
						var p = trans as IPolyseg;
						if (p != null)
						{
							var polyseg = p.ComputePolySeg();

							Hashtable chordTolerance = new Hashtable();
							// Chord tolerances are set per polyseg node type and passed to
							// Linearize.
							chordTolerance[Trimble.Vce.Geometry.PolySeg.Node.Type.Arc] = 40;
							chordTolerance[Trimble.Vce.Geometry.PolySeg.Node.Type.Parabola] = 20;
							chordTolerance[Trimble.Vce.Geometry.PolySeg.Node.Type.Spiral] = 10;
							chordTolerance[Trimble.Vce.Geometry.PolySeg.Node.Type.CubicParabola] = 40;
							chordTolerance[Trimble.Vce.Geometry.PolySeg.Node.Type.Bloss] = 40;

							// The linearized points are taken to world coordinates, scaled, and
							// shifted by the scaled block origin; see GetNDAPI_LineString.
							var lineString = GetNDAPI_LineString(polyseg.Linearize(chordTolerance), origin, scale);
							headwallShell.AddInnerRing(lineString);
						}
					}
				}

			}
			else
			{
				// Without a block view the shell falls back to a square of side Scale.
				headwallShell = GetDefaultHeadWallShell(headwallDim.Scale);
			}
			return headwallShell;
		}

		/// <summary>
		/// Gets default shell for the HeadWall
		/// </summary>
		/// <param name="scale">The scale.</param>
		/// <returns></returns>
		private static NDAPI_BoundedSurface GetDefaultHeadWallShell(double scale)
		{
			NDAPI_BoundedSurface headwallShell = new NDAPI_BoundedSurface();
			// Five corner points, the last repeating the first, give a closed square of side scale
			// centred on 0, 0. Example: scale 0.1 puts the corners at ±0.05.
			var square = new (double X, double Y)[] { (-0.5 * scale, -0.5 * scale), (0.5 * scale, -0.5 * scale), (0.5 * scale, 0.5 * scale), (-0.5 * scale, 0.5 * scale), (-0.5 * scale, -0.5 * scale) };
			var lineString = new NDAPI_LineString();

			foreach ((var x, var y) in square)
			{
				lineString.Points.Add(new NDAPI_Point(x, y, 0));
			}

			headwallShell.OuterRing = lineString;

			return headwallShell;
		}


		/// <summary>
		/// Creates an NDAPI_LineString from a polyseg
		/// </summary>
		/// <param name="polySeg">The poly seg.</param>
		/// <param name="offsetPoint">The offset point.</param>
		/// <param name="scale">The scale.</param>
		/// <returns>NDAPI_LineString</returns>
		private static NDAPI_LineString GetNDAPI_LineString(Trimble.Vce.Geometry.PolySeg.PolySeg polySeg, Point3D offsetPoint, double scale = 1.0)
		{
			NDAPI_LineString geometry = new NDAPI_LineString();


			// The loop bound is the node count, and each step reads the matching entry of the
			// point array.
			int nodes = polySeg.NumberOfNodes;
			Point3D[] nodeArray = polySeg.ToPoint3DArray();

			for (int i = 0; i < nodes; i++)
			{
				Point3D currentPoint = nodeArray[i];
				Point3D worldPoint;
				Vector3D v;

				// Each node is taken to world coordinates before scaling.
				polySeg.ConvertToWCS(ref currentPoint);


				// A NaN elevation becomes 0 so the scaled point stays finite.
				currentPoint.Z = double.IsNaN(currentPoint.Z) ? 0.0 : currentPoint.Z;
				worldPoint = scale * currentPoint;

				// Example: node (2, 4, NaN) with scale 0.5 and offset (1, 1, 0) gives (1, 2, 0)
				// after scaling and (0, 1, 0) after the shift.
				v = worldPoint - offsetPoint;

				NDAPI_Point ndapiPoint = new NDAPI_Point(v.X, v.Y, v.Z);
				geometry.Points.Add(ndapiPoint);
			}

			return geometry;
		}

		/// <summary>
		/// Pipes the NDAPI_ExtrusionSolid.
		/// </summary>
		/// <param name="pipe">The pipe.</param>
		/// <param name="psh">The horizontal polyseg.</param>
		/// <param name="psv">The vertical polyseg.</param>
		/// <param name="solid">The resulting solid.</param>
		/// <returns></returns>
		private bool Pipe2NDAPI_ExtrusionSolid(Proxies.IUtilityLineProxy pipe, Proxies.IPolySegProxy psh, Proxies.IPolySegProxy psv, out NDAPI_ExtrusionSolid? solid)
		{
			// solid starts as a new empty solid, and the unsupported-shape paths return false
			// without clearing it. Callers must therefore go by the return value, as
			// ExportToQuadriType does.
			solid = new NDAPI_ExtrusionSolid();
			// Initialize a bounded solid for adding the cross section
			NDAPI_BoundedSurface solidSurface = new NDAPI_BoundedSurface();
			// join horizontal and vertical polysegs into one 3d line string

			var polyline = PolySegPairToLineString(psh, psv);
			// Null means one of the polysegs is not a concrete PolySegProxy.
			if (polyline == null)
			{
				solid = null;
				return false;
			}

			switch (pipe.GetPipeShapeType())
			{
				case Proxies.PipeShapeType.Circular:
					var circulardim = pipe.PipeDimensions;
					// Example: Diameter 0.3 and Thickness 0.02 give an outer ring of radius 0.17
					// and an inner ring of radius 0.15.
					solidSurface.OuterRing = new NDAPI_Circle(0, 0, circulardim.Diameter / 2 + circulardim.Thickness);
					solidSurface.AddInnerRing(new NDAPI_Circle(0, 0, circulardim.Diameter / 2));
					solid.ExtrusionCurve = polyline;
					// The cross-section sits on a 2D origin, while the extrusion curve carries the
					// pipe's real position.
					solid.ReferencePoint = new NDAPI_Point(0, 0);
					solid.AddShell(solidSurface);
					// Return after we have found the first shape with dimension
					return true;

				case Proxies.PipeShapeType.Rectangular:
					var rectangulardim = pipe.RectangularPipeDimensions;
					var outerRSh = new NDAPI_LineString();
					// Example: Width 0.6, Height 0.4 and Thickness 0.05 give an outer 0.7 by 0.5
					// rectangle with corners at ±0.35, ±0.25, and an inner 0.6 by 0.4 opening.
					var width = rectangulardim.Width + 2.0 * rectangulardim.Thickness;
					var height = rectangulardim.Height + 2.0 * rectangulardim.Thickness;
					outerRSh.Points.Add(new NDAPI_Point(-width / 2, -height / 2));
					outerRSh.Points.Add(new NDAPI_Point(width / 2, -height / 2));
					outerRSh.Points.Add(new NDAPI_Point(width / 2, height / 2));
					outerRSh.Points.Add(new NDAPI_Point(-width / 2, height / 2));
					outerRSh.Points.Add(new NDAPI_Point(-width / 2, -height / 2));
					solidSurface.OuterRing = outerRSh;

					var innerRSh = new NDAPI_LineString();
					innerRSh.Points.Add(new NDAPI_Point(-rectangulardim.Width / 2, -rectangulardim.Height / 2));
					innerRSh.Points.Add(new NDAPI_Point(rectangulardim.Width / 2, -rectangulardim.Height / 2));
					innerRSh.Points.Add(new NDAPI_Point(rectangulardim.Width / 2, rectangulardim.Height / 2));
					innerRSh.Points.Add(new NDAPI_Point(-rectangulardim.Width / 2, rectangulardim.Height / 2));
					innerRSh.Points.Add(new NDAPI_Point(-rectangulardim.Width / 2, -rectangulardim.Height / 2));
					solidSurface.AddInnerRing(innerRSh);

					solid.ExtrusionCurve = polyline;
					solid.ReferencePoint = new NDAPI_Point(0, 0);
					solid.AddShell(solidSurface);
					// Return after we have found the first shape with dimension
					return true;

				case Proxies.PipeShapeType.UserDefined:
					var udft = pipe.UserDefinedPipeDimensions;
					// The first shape is the outer ring and needs at least three points. With no
					// shape or fewer points the pipe is not extruded.
					if (udft.ShapeDefinition.Count == 0 || udft.ShapeDefinition[0].Count < 3)
					{
						return false;
					}

					var udfLs = new NDAPI_LineString();
					// outer shape;
					foreach (var p in udft.ShapeDefinition[0])
					{
						// Only X and Y of the shape points are used, so the profile is planar.
						udfLs.Points.Add(new NDAPI_Point(p.X, p.Y));
					}
					// close the ring if it is open
					if (udft.ShapeDefinition[0].Count > 0 && !Point3D.Equals(udft.ShapeDefinition[0].First(), udft.ShapeDefinition[0].Last()))
					{
						// Appending the first point again makes the ring end where it starts, so a
						// three-point triangle becomes a four-point ring.
						var p = udft.ShapeDefinition[0].First();
						udfLs.Points.Add(new NDAPI_Point(p.X, p.Y));
					}
					solidSurface.OuterRing = udfLs;
					// Inner shape is optional
					if (udft.ShapeDefinition.Count > 1)
					{
						// A second shape, when present, becomes the inner ring and is closed the
						// same way. Any further shapes are ignored.
						var udfils = new NDAPI_LineString();
						foreach (var p in udft.ShapeDefinition[1])
						{
							udfils.Points.Add(new NDAPI_Point(p.X, p.Y));
						}
						// close the ring if it is open
						if (udft.ShapeDefinition[1].Count > 0 && !Point3D.Equals(udft.ShapeDefinition[1].First(), udft.ShapeDefinition[1].Last()))
						{
							var p = udft.ShapeDefinition[1].First();
							udfils.Points.Add(new NDAPI_Point(p.X, p.Y));
						}
						solidSurface.AddInnerRing(udfils);
					}

					solid.ExtrusionCurve = polyline;
					solid.ReferencePoint = new NDAPI_Point(0, 0);
					solid.AddShell(solidSurface);
					// return after we have found the first shape with dimension
					return true;


				case Proxies.PipeShapeType.Unknown:
				default:
					// Unknown shapes can not be exported to Quadri
					return false;

			}
		}

		/// <summary>
		/// Polyseg pair to lines the string.
		/// </summary>
		/// <param name="psh">The horizontal polyseg.</param>
		/// <param name="psv">The vertical polyseg.</param>
		/// <returns></returns>
		private static NDAPI_LineString? PolySegPairToLineString(Proxies.IPolySegProxy psh, Proxies.IPolySegProxy psv)
		{
			// Both proxies must be the concrete PolySegProxy type to reach their polysegs.
			// Otherwise null is returned and the pipe is not extruded.
			if (psh is not Proxies.PolySegProxy hProxy) return null;
			if (psv is not Proxies.PolySegProxy vProxy) return null;
			// default values
			double chordTolerance = 0.01;
			double normalEpsilon = 0.01;
			int chordToleranceFactor = 5;
			int greatestNumberOfPoints = 30;

			// The horizontal polyseg is linearized together with the vertical one, yielding a
			// point list along the pipe that carries elevations.
			var combinedPolyseg3d = hProxy.PolySeg.Linearize(chordTolerance, normalEpsilon, chordToleranceFactor, greatestNumberOfPoints, vProxy.PolySeg, false , 0);
			var polyline = new NDAPI_LineString();
			var linePoints = combinedPolyseg3d.ToPoint3DArray();

			for (var i = 0; i < combinedPolyseg3d.NumberOfNodes; i++)
			{
				var currentPoint = linePoints[i];

				// Nodes with a known elevation become 3D points, and the rest are written as 2D
				// points.
				if (currentPoint.Is3D)
				{
					polyline.Points.Add(new NDAPI_Point(currentPoint.X, currentPoint.Y, currentPoint.Z));
				}
				else
				{
					// there shouldn't be no z value
					polyline.Points.Add(new NDAPI_Point(currentPoint.X, currentPoint.Y));
				}
			}
			return polyline;
		}

		/// <summary>
		/// Determines if this polysegproxy is a zero length segment with a 3d point.
		/// This is used to identify headwalls.
		/// </summary>
		/// <param name="psh">The PolySegProxy.</param>
		/// <param name="pt">The 3d point.</param>
		/// <returns></returns>
		private bool IsZeroLengthPipeSegmentWith3DPoint(Proxies.IPolySegProxy psh, out Point3D pt)
		{
			// pt gets a default point so every false return leaves it defined.
			pt = new Point3D();
			if (psh == null)
			{
				_logger.LogWarning("PolySeg proxy is null");
				return false;
			}

			if (psh is not Proxies.PolySegProxy phs)
			{
				_logger.LogDebug("PolySeg is not of type PolySegProxy");
				return false;
			}

			// The pipe is treated as a point only when all its nodes share one plan position and
			// its first node is 3D.
			if (phs.PolySeg?.FirstNode?.Point is null)
			{
				_logger.LogDebug("PolySeg, FirstNode, or Point is null");
				return false;
			}

			// X and Y are compared exactly against the first node, so any difference, however
			// small, means the pipe has length. Elevation is not compared, so a purely vertical
			// pipe also counts as zero length.
			var nodePoints = phs.PolySeg.ToPoint3DArray();
			for (var i = 1; i < nodePoints.Length; i++)
			{
				if (nodePoints[i].X != nodePoints[0].X || nodePoints[i].Y != nodePoints[0].Y)
				{
					_logger.LogDebug("Pipe segment is not zero length");
					return false;
				}
			}

			var is3d = phs.PolySeg.FirstNode.Point.Is3D;
			_logger.LogDebug("Zero length pipe segment has 3D point: {IsValid}", is3d);

			// pt is the first node even when that node is 2D. In that case false is returned and
			// the caller does not use pt.
			pt = phs.PolySeg.FirstNode.Point;

			return is3d;
		}
		#endregion
	}
}
