/*
 * Wraps a DgnPlatform ElementId with value equality, so two proxies for the same id compare equal
 * and share a hash code. The id's ToString is passed through unchanged.
 */
using Bentley.DgnPlatformNET;
using System;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Proxybase for an <see cref="ElementId"/> 
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ElementIdProxy : IElementIdProxy, IEquatable<IElementIdProxy>
    {
        /// <summary>
        /// Gets the backing <see cref="ElementId"/> 
        /// </summary>
        public ElementId BackingElementId { get; }

        /// <summary>
        /// ctor
        /// </summary>
        public ElementIdProxy(ElementId elementId)
        {
            BackingElementId = elementId;
        }

        public bool Equals(IElementIdProxy other)
        {
            var elementIdProxy = other as ElementIdProxy;

            // False for null and for other IElementIdProxy implementations; otherwise equality is
            // the backing id's == operator.
            return elementIdProxy != null && BackingElementId == elementIdProxy.BackingElementId;
        }

        public override int GetHashCode()
        {
            // Uses the backing id's hash so that proxies equal under Equals also hash alike.
            return BackingElementId.GetHashCode();
        }

        public override string ToString()
        {
            return BackingElementId.ToString();
        }
    }
}
