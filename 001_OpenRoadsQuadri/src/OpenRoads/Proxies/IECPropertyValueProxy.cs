using System;
using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ECPropertyValue class from ECObjects.
    /// </summary>
    internal interface IECPropertyValueProxy
    {
        /// <summary>
        /// Gets a bool indicating whether this ECPropertyValue is an array or not.
        /// </summary>
        bool IsArray { get; }

        /// <summary>
        /// Gets a bool indicating whether this ECPropertyValue is a struct or not.
        /// </summary>
        bool IsStruct { get; }

        /// <summary>
        /// Gets a bool indicating whether this ECPropertyValue is primitive or not.
        /// </summary>
        bool IsPrimitive { get; }

        /// <summary>
        /// Gets a collection of the ECPropertyValues contained within this ECPropertyValue.
        /// </summary>
        IEnumerable<IECPropertyValueProxy> ContainedValues { get; }

        /// <summary>
        /// Gets the ECProperty this ECPropertyValue represents a value for.
        /// </summary>
        IECPropertyProxy Property { get; }

        /// <summary>
        /// Gets the type of this ECPropertyValue.
        /// </summary>
        IECTypeProxy Type { get; }

        /// <summary>
        /// Tries to get the value contained within this ECPropertyValue as a string.
        /// <remarks>
        /// If this returns true then it was able to retrieve the value as a string and
        /// can assign the value to the outputted propertyValueString argument.
        /// </remarks>
        /// </summary>
        /// <param name="propertyValueString">The string representation of the value within this ECPropertyValue.</param>
        /// <returns>
        /// A bool indicating whether the string represantiton of the value within this ECPropertyValue
        /// could be retrieved or not.
        /// </returns>
        /// <exception cref="InvalidECValueAccessException">Thrown if getting the string value of a container or struct ECPropertyValue.</exception>
        bool TryGetStringValue(out string propertyValueString);
    }
}
