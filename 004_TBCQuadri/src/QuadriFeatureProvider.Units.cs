using System;
using System.Globalization;
using Trimble.Vce.Data.Construction.IFC.DataRecords;
using Trimble.Vce.Data.Construction.IFC;
using Trimble.Vce.Interfaces.BIMInterfaces;
using Trimble.Vce.Interfaces.Client;

namespace TBCQuadri;

internal partial class QuadriFeatureProvider
{
    /// <summary>
    /// Gives the text of a BIM property for Quadri. Measured values are held in metres, square
    /// and cubic metres, kilograms and radians, and the unit follows the number, for example
    /// "2.5 m". Numbers use the invariant culture. A property without a value gives an empty
    /// string.
    /// </summary>
    private string GetPropertyValueWithUnits(IProject proj, IPropertyRecord prop)
    {
        object value = prop?.Value;
        if (value == null)
        {
            return string.Empty;
        }

        switch (prop.Type)
        {
            case PropertyType.Real:
                return FormatNumber(value);
            case PropertyType.Length:
                return FormatNumber(value) + " m";
            case PropertyType.Area:
                return FormatNumber(value) + " m²";
            case PropertyType.Volume:
                return FormatNumber(value) + " m³";
            case PropertyType.Mass:
                return FormatNumber(value) + " kg";
            case PropertyType.Angle:
                return value is pAngle angle ? FormatNumber(angle.Radians) + " rad" : value.ToString();
            case PropertyType.Time:
                // Time values are stored as a binary DateTime.
                return DateTime.FromBinary((long)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            default:
                return value.ToString();
        }
    }

    private static string FormatNumber(object value)
    {
        return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("G", CultureInfo.InvariantCulture);
    }
}
