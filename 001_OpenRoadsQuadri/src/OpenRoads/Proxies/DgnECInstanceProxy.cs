/*
 * Wraps one EC instance, exposing its class definition and looking up property values by name as
 * proxies.
 */
using Bentley.DgnPlatformNET.DgnEC;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    internal class DgnECInstanceProxy : IDgnECInstanceProxy
    {
        public IDgnECInstance BackingDgnEcInstance { get; }

        public DgnECInstanceProxy(IDgnECInstance instance)
        {
            BackingDgnEcInstance = instance;
        }

        public IECClassProxy ClassDefinition
        {
            get
            {
                return new ECClassProxy(BackingDgnEcInstance.ClassDefinition);
            }
        }

        public IECPropertyValueProxy GetPropertyValue(string propertyName)
        {
            // A property for which the instance returns no value gives null instead of a proxy.
            if (BackingDgnEcInstance.GetPropertyValue(propertyName) == null)
            {
                return null;
            }

            var prop = BackingDgnEcInstance.GetPropertyValue(propertyName);

            // Calculated property values get their own proxy type; every other value falls back to
            // ECPropertyValueProxy.
            if (prop is Bentley.ECObjects.Instance.IECCalculatedPropertyValue ecCalc)
            {
                return new ECCalculatedPropertyValueProxy(ecCalc);
            }

            return new ECPropertyValueProxy(prop);
        }
    }
}
