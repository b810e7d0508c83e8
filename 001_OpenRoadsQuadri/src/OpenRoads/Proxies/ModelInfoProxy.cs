/*
 * Thin wrapper over a DGN model's info that exposes its units-of-resolution per meter behind an
 * interface.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.DgnPlatformNET;
using OpenRoadsQuadri.Entities;
using OpenRoadsQuadri.Utilities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ModelInfoProxy : IModelInfoProxy
    {
        public ModelInfo BackingModelInfo { get; }

        /// <summary>
        /// Read from the wrapped info on every access, not cached.
        /// </summary>
        public double UorPerMeter => BackingModelInfo.UorPerMeter;

        public ModelInfoProxy(ModelInfo modelInfo)
        {
            BackingModelInfo = modelInfo;
        }
    }
}
