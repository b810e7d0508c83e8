/*
 * Looks up levels in an SDK level cache and returns them as level-handle proxies.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET;

    [ExcludeFromCodeCoverage]
    public class LevelCacheProxy : ILevelCacheProxy
    {
        public LevelCache BackingLevelCache { get; }

        public LevelCacheProxy(LevelCache cache)
        {
            this.BackingLevelCache = cache;
        }

        public ILevelHandleProxy GetLevel(ILevelIdProxy levelId)
        {
            // The argument must be a LevelIdProxy, or the cast throws InvalidCastException; a null
            // argument passes the cast and then fails on the next line.
            var levelIdValue = (LevelIdProxy)levelId;

            var level = this.BackingLevelCache.GetLevel(levelIdValue.BackingLevelId);

            // A missing level comes back as null rather than as a wrapped handle.
            if (level == null)
            {
                return null;
            }
            
            return new LevelHandleProxy(level);
        }
    }
}
