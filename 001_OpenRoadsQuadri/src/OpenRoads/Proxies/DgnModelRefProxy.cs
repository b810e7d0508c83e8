/*
 * Base proxy for model references that reaches the file, model info and level cache, each null
 * when the reference returns null. ToProxy is the entry point that turns a model reference into
 * the most specific proxy defined here.
 */
using Bentley.DgnPlatformNET;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class DgnModelRefProxy : IDgnModelRefProxy
    {
        public DgnModelRef BackingDgnModelRef { get; }

        /// <summary>
        /// Protected; outside code goes through ToProxy or a subclass.
        /// </summary>
        protected DgnModelRefProxy(DgnModelRef dgnModelRef)
        {
            BackingDgnModelRef = dgnModelRef;
        }

        public IDgnFileProxy GetDgnFile()
        {
            var returnValue = BackingDgnModelRef.GetDgnFile();
            if (returnValue == null)
            {
                return null;
            }
            return new DgnFileProxy(returnValue);
        }

        public IModelInfoProxy GetModelInfo()
        {
            var returnValue = BackingDgnModelRef.GetModelInfo();
            if (returnValue == null)
            {
                return null;
            }
            return new ModelInfoProxy(returnValue);
        }

        public ILevelCacheProxy GetLevelCache()
        {
            var returnValue = BackingDgnModelRef.GetLevelCache();
            if (returnValue == null)
            {
                return null;
            }
            return new LevelCacheProxy(returnValue);
        }

        public static IDgnModelRefProxy ToProxy(DgnModelRef modelRef)
        {
            if (modelRef == null)
            {
                return null;
            }

            // This test runs before the general case, so a DgnModel gets the richer DgnModelProxy
            // with its model name, 3D flag and elements, which a plain reference proxy lacks.
            if (modelRef is DgnModel model)
            {
                return new DgnModelProxy(model);
            }

            return new DgnModelRefProxy(modelRef);
        }
    }
}
