using Bentley.ECObjects.Instance;
using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Proxy component for an <see cref="IECPropertyValue"/>
    /// </summary>
    internal class ECPropertyValueProxy : IECPropertyValueProxy 
    {
        /// <summary>
        /// Gets the backed <see cref="IECPropertyValue"/>
        /// </summary>
        public IECPropertyValue BackingECPropertyValue { get; }

        /// <summary>
        /// Gets whether this value is an array
        /// </summary>
        public bool IsArray => BackingECPropertyValue.IsArray;

        /// <summary>
        /// Gets whether this value is an struct
        /// </summary>
        public bool IsStruct => BackingECPropertyValue.IsStruct;

        /// <summary>
        /// With IsArray and IsStruct, this tells callers whether to use ContainedValues or
        /// TryGetStringValue.
        /// </summary>
        public bool IsPrimitive => BackingECPropertyValue.IsPrimitive;

        /// <summary>
        /// Builds a new list on each read, so cache the result when iterating it more than once.
        /// </summary>
        public IEnumerable<IECPropertyValueProxy> ContainedValues
        {
            get
            {
                var containedValues = new List<IECPropertyValueProxy>();
                foreach (var value in BackingECPropertyValue.ContainedValues)
                {
                    containedValues.Add(new ECPropertyValueProxy(value));
                }

                return containedValues;
            }
        }

        /// <summary>
        /// Property and Type return a new wrapper on every access.
        /// </summary>
        public IECPropertyProxy Property => new ECPropertyProxy(BackingECPropertyValue.Property);

        public IECTypeProxy Type => new ECTypeProxy(BackingECPropertyValue.Type);

        public ECPropertyValueProxy(IECPropertyValue instance)
        {
            BackingECPropertyValue = instance;
        }

        /// <summary>
        /// Returns false when the platform can't give a string; the out value should then be
        /// ignored.
        /// </summary>
        public bool TryGetStringValue(out string propertyValueString)
        {
            return BackingECPropertyValue.TryGetStringValue(out propertyValueString);
        }
    }
}
