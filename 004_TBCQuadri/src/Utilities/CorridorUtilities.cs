using TBCQuadri.Proxies;
using Trimble.Vce.BimLib.TBC;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.RoadLib;
using Trimble.Vce.Geometry;
using Trimble.Vce.Gem;
using Trimble.Vce.RoadLib.UI;
using Trimble.Vce.Data.Construction;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;
using Trimble.Vce.BimLib.Constants;
using Trimble.Vce.RoadLib.Dynamo;
using Trimble.Vce.Data.FXL;
using Trimble.Vce.BIMLib.Type;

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
  }
}
