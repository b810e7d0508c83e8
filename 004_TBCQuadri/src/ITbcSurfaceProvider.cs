using System.Collections.Generic;

using System.Xml.Serialization;

using Trimble.Vce.Gem;

using Trimble.Vce.Interfaces;
using Trimble.Vce.Interfaces.SnapIn;

using Trimble.Vce.Data;
using Cyvovo.Novapoint.Service.Geometry;
using Trimble.Vce.Interfaces.Client;
using System.Drawing;
using Trimble.Vce.Coordinates;
using log4net.Filter;

namespace TBCQuadri
{
    /// <summary>
    /// Turns design terrain triangles into a surface in the project, either as a model or as a
    /// shell.
    /// </summary>
    public interface ITbcSurfaceProvider
    {
        /// <summary>
        /// Breaklines are handed in as already-imported snap-ins so the surface can be built to
        /// follow them.
        /// </summary>
        Model3D ImportNDAPI_TinSurfaces(IProject proj, List<NDAPI_TinSurface> tins, string name, Color color, string classification, IList<ISnapIn> breaklines);

        /// <summary>
        /// Creates aSurface object and adds a Shell3D to it based on NDAPI_TinSurface data
        /// The object is added to the project
        /// </summary>
        Trimble.Vce.Data.Shell3D ImportNDAPI_TinSurfacesAsShell(IProject proj, List<NDAPI_TinSurface> tins, string name, Color color, string classification, uint layerserial, string taskname);
    }
}
