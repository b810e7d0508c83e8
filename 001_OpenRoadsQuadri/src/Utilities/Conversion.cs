/*
 * Holds three unit conversion factors that only SetValues can change, all at once; each reads 0
 * until SetValues is first called.
 */
namespace OpenRoadsQuadri.Utilities
{
    internal class Conversion
    {
        public void SetValues(double uorToMeter, double meterToMaster, double masterToMeter)
        {
            this.UorToMeter = uorToMeter;
            this.MeterToMaster = meterToMaster;
            this.MasterToMeter = masterToMeter;
        }

        public double UorToMeter { get; private set; }

        public double MeterToMaster { get; private set; }

        public double MasterToMeter { get; private set; }
    }
}
