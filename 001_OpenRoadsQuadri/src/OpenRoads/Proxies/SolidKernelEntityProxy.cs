/*
 * Internal wrapper that only holds a solid kernel entity for passing between interface-based code.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.DgnPlatformNET;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class SolidKernelEntityProxy : ISolidKernelEntityProxy
    {
        public SolidKernelEntity BackingEntity { get; }

        public SolidKernelEntityProxy(SolidKernelEntity backingEntity)
        {
            BackingEntity = backingEntity;
        }
    }
}
