using System;
using TBCQuadri.Proxies;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Geometry;
using Trimble.Vce.Gem;
using Trimble.Vce.Data.Construction;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;
using Cyvovo.Novapoint.NDAPI;
using Cyvovo.Novapoint.Service;

namespace TBCQuadri.Utilities
{
  public class CorridorUtilities : ICorridorUtilities
  {
    private readonly ITbcCorridorProvider _corridorProvider;
    private readonly ICorridorSurfaceHelperProxy _corridorSurfaceHelper;

    public CorridorUtilities(ITbcCorridorProvider corridorProvider, ICorridorSurfaceHelperProxy corridorSurfaceHelper)
    {
      _corridorProvider = corridorProvider;
      _corridorSurfaceHelper = corridorSurfaceHelper;
    }

    /// <summary>
    /// The name is set before the corridor surface is created, so the surface helper sees the named
    /// corridor.
    /// </summary>
    public ITbcCorridorProxy CreateCorridor(Trimble.Vce.Interfaces.Client.IProject project, string name)
    {
      ITbcCorridorProxy tbcCorridorProxy = _corridorProvider.CreateCorridor(project);
      tbcCorridorProxy.Name = name;
      _corridorSurfaceHelper.CreateCorridorSurface(project, tbcCorridorProxy);
      return tbcCorridorProxy;
    }

    /// <summary>
    /// The alignment of a feature is the task that owns it, found the same way as for the
    /// alignments on receive, since corridors are cached by that task's GUID.
    /// </summary>
    public Guid? GetAlignmentId(Novapoint.Service.TaskConnector.Feature feature)
    {
      // A feature without an id belongs to no task.
      if (feature.Id == 0)
      {
        return null;
      }

      var task = new TaskType(TaskType.TaskType_Type.ED_TASK);
      DCM_NDAPI.Instance.GetTaskWithObjectIdAsResult(feature.Id, ref task);
      // An ID of 0 means that no task owns the feature.
      return task.ID != 0 ? task.GUID : null;
    }
  }
}
