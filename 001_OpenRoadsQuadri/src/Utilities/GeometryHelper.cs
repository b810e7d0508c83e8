using System;

namespace OpenRoadsQuadri.Utilities
{
    internal class GeometryHelper
    {
        /// <summary>
        /// US survey foot, equal to 1200/3937 m.
        /// </summary>
        private const double UsFtToMeter = 0.30480060960121924;

        /// <summary>
        /// The volume tolerance is the length tolerance cubed: 0.0009^3 = 7.29E-10.
        /// </summary>
        private const double LengthTolerance = 0.0009;    // 0.0009 m tolerance
        private const double VolumeTolerance = 7.29E-10;    // 7.29E-10 m3 tolerance

        /// <summary>
        /// Converts a meter to a master unit
        /// </summary>
        /// <param name="masterUnitsToMeter">units of masters to meter</param>
        /// <param name="meters">number</param>
        /// <returns>converted number</returns>
        public static double ConvertMeterToMaster(double masterUnitsToMeter, double meters)
        {
            // Divides because the factor is master units to meter; for example, with a factor of
            // 0.3048, 1 m gives 3.28.
            return meters / masterUnitsToMeter;
        }

        /// <summary>
        /// Converts a US ft to a meter
        /// </summary>
        /// <param name="usFeet">number</param>
        /// <returns>converted number</returns>
        public static double ConvertUsFtToMeter(double usFeet)
        {
            return usFeet * UsFtToMeter;
        }

        /// <summary>
        /// Are the lengths equal within tolerance
        /// </summary>
        /// <param name="length1">length1</param>
        /// <param name="length2">length2</param>
        /// <returns>true if lengths are in tolerance</returns>
        public static bool AreLengthsEqual(double length1, double length2)
        {
            // The comparison is strict, so a difference of exactly 0.0009 counts as unequal.
            return Math.Abs(length1 - length2) < LengthTolerance;
        }

        /// <summary>
        /// Are the volumes equal within tolerance
        /// </summary>
        /// <param name="volume1">volume1</param>
        /// <param name="volume2">volume2</param>
        /// <returns>true if volumes are in tolerance</returns>
        public static bool AreVolumesEqual(double volume1, double volume2)
        {
            return Math.Abs(volume1 - volume2) < VolumeTolerance;
        }
    }
}
