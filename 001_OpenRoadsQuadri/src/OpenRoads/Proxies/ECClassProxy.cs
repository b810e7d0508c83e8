/*
 * Wraps an EC schema class to expose its display label and its properties as property proxies.
 */
using Bentley.ECObjects.Schema;
using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Proxy component for a ECClass
    /// </summary>
    internal class ECClassProxy : IECClassProxy
    {
        /// <summary>
        /// Gets the backed class
        /// </summary>
        public IECClass BackingEcClass { get; }

        public ECClassProxy(IECClass ecClass)
        {
            BackingEcClass = ecClass;
        }

        public string DisplayLabel => BackingEcClass.DisplayLabel;

        public IEnumerable<IECPropertyProxy> Properties(bool includeBaseClassProperties)
        {
            // Copies the properties into a new list on each call, so the result is a snapshot.
            // Each property is wrapped in a new ECPropertyProxy.
            var properties = new List<IECPropertyProxy>();
            foreach (var property in BackingEcClass.Properties(includeBaseClassProperties))
            {
                properties.Add(new ECPropertyProxy(property));
            }

            return properties;
        }
    }
}
