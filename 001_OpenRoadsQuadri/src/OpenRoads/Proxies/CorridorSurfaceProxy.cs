/*
 * Wraps a corridor surface and passes its type, top and bottom mesh flags, closed flag,
 * description, and start and end stations straight through from the backing surface on each read.
 */
using Bentley.CifNET.GeometryModel.SDK;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class CorridorSurfaceProxy : FeaturizedModelEntityProxy, ICorridorSurfaceProxy
    {
        /// <summary>
        /// A public field rather than a get-only property, so code that holds the proxy can replace
        /// the surface after construction; every getter reads whatever the field holds at that
        /// moment.
        /// </summary>
        public CorridorSurface BackingCorridorSurface;

        public CorridorSurfaceProxy(CorridorSurface surface) : base(surface)
        {
            BackingCorridorSurface = surface;
        }

        public string Type
        {
            get
            {
                return BackingCorridorSurface.Type;
            }
        }
        public bool IsTopMesh
        {
            get
            {
                return BackingCorridorSurface.IsTopMesh;
            }
        }
        public bool IsBottomMesh
        {
            get
            {
                return BackingCorridorSurface.IsBottomMesh;
            }
        }
        public bool IsClosed
        {
            get
            {
                return BackingCorridorSurface.IsClosed;
            }
        }
        public string Description
        {
            get
            {
                return BackingCorridorSurface.Description;
            }
        }
        /// <summary>
        /// Stations are returned as the strings the surface gives, with no parsing or conversion.
        /// </summary>
        public string StartStation
        {
            get
            {
                return BackingCorridorSurface.StartStation;
            }
        }
        public string EndStation
        {
            get
            {
                return BackingCorridorSurface.EndStation;
            }
        }
    }
}
