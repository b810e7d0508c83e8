/*
 * Exposes a level handle's name, validity, level code as text, status check and colour, converting
 * SDK values to string, bool and int.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET;

    [ExcludeFromCodeCoverage]
    public class LevelHandleProxy : ILevelHandleProxy
    {
        public LevelHandle BackingLevelHandle { get; }

        public string Name => this.BackingLevelHandle.Name;
        public bool IsValid => this.BackingLevelHandle.IsValid;
        public string LevelCode => this.BackingLevelHandle.LevelCode.ToString();

        public LevelHandleProxy(LevelHandle handle)
        {
            this.BackingLevelHandle = handle;
        }

        public bool IsStatusNone() => this.BackingLevelHandle.Status == LevelCacheErrorCode.None;

        public int GetColor(IDgnFileProxy dgnFile)
        {
            // Resolves the level's by-level colour against the given file's colour map and returns
            // it as a 32-bit ARGB int; the file argument must be a DgnFileProxy or the cast
            // throws.
            return DgnColorMap.ExtractElementColorInfo(this.BackingLevelHandle.GetByLevelColor().Color, ((DgnFileProxy)dgnFile).BackingDgnFile).ColorDefinition.SystemColor.ToArgb();
        }
    }
}
