/*
 * Returns the text of a DescriptionAttribute on an enum member. The result is null when the value
 * matches no named member, such as a combined flag or an out-of-range cast, or when the member
 * lacks the attribute.
 */
using System;
using System.ComponentModel;

namespace OpenRoadsQuadri.Utilities
{
    internal static class EnumUtilities
    {
        public static string GetDescription(this Enum value)
        {
            var enumType = value.GetType();
            var name = Enum.GetName(enumType, value);
            if (name != null)
            {
                var field = enumType.GetField(name);
                if (field != null)
                {
                    if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attr)
                    {
                        return attr.Description;
                    }
                }
            }

            return null;
        }
    }
}
