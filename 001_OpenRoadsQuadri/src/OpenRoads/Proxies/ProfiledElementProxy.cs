/*
 * Base proxy for linear elements that have a plan definition.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.LinearGeometry;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ProfiledElementProxy : LinearElementProxy, IProfiledElementProxy
    {
        public ProfiledElement BackingProfiledElement { get; }

        protected ProfiledElementProxy(ProfiledElement element) : base(element)
        {
            BackingProfiledElement = element;
        }

        /// <summary>
        /// Goes through LinearElementProxy.ToProxy each time, so the plan geometry gets its
        /// specific linear proxy type.
        /// </summary>
        public ILinearElementProxy PlanDefinition => LinearElementProxy.ToProxy(BackingProfiledElement.PlanDefinition);
    }
}
