// Stand-in for the structural CAD host SDK: settings, object identifiers and unit-carrying values.
using System;

namespace Tekla.Structures
{
    /// <summary>
    /// The host's advanced options. The stand-in reads each option from the environment variable
    /// of the same name; an unset option leaves the value as it was and returns false.
    /// </summary>
    public static class TeklaStructuresSettings
    {
        public static bool GetAdvancedOption(string name, ref string value)
        {
            string raw = Environment.GetEnvironmentVariable(name);
            if (raw == null) return false;
            value = raw;
            return true;
        }

        public static bool GetAdvancedOption(string name, ref bool value)
        {
            string raw = Environment.GetEnvironmentVariable(name);
            if (raw == null) return false;
            value = raw.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || raw == "1";
            return true;
        }
    }

    /// <summary>Identity of a model object; the GUID is given when the object is inserted.</summary>
    public class Identifier
    {
        public Guid GUID { get; set; }
    }
}

namespace Tekla.Structures.Datatype
{
    /// <summary>A length with its unit.</summary>
    public struct Distance
    {
        public enum UnitType
        {
            Millimeter,
            Foot
        }

        private readonly double millimeters;

        public Distance(double value, UnitType unit)
        {
            millimeters = value * MillimetersPer(unit);
        }

        public double ConvertTo(UnitType unit) => millimeters / MillimetersPer(unit);

        private static double MillimetersPer(UnitType unit) => unit == UnitType.Foot ? 304.8 : 1.0;
    }
}
