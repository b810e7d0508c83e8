/*
 * Wraps a level id so proxies compare and hash by the id they hold.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET;

    [ExcludeFromCodeCoverage]
    public class LevelIdProxy : ILevelIdProxy
    {
        public LevelId BackingLevelId { get; }

        public LevelIdProxy(LevelId levelId)
        {
            BackingLevelId = levelId;
        }

        /// <summary>
        /// Only another LevelIdProxy with an equal id is equal, and null or other types are not;
        /// GetHashCode uses the same id so equal proxies hash alike.
        /// </summary>
        public bool Equals(ILevelIdProxy other) => other is LevelIdProxy proxy && this.BackingLevelId == proxy.BackingLevelId;

        public override int GetHashCode() => this.BackingLevelId.GetHashCode();

        public override string ToString() => this.BackingLevelId.ToString();
    }
}
