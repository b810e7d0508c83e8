/*
 * Groups the state of one import: surface components keyed by surface name, feature code items
 * deduplicated through FeatureCodeCacheItem equality, and the injected corridor cache.
 */
using System.Collections.Generic;

namespace TBCQuadri
{
  internal class ImportCache
  {
    public AttributeComponentCache SurfaceComponents { get; } = new AttributeComponentCache(Constants.SurfaceNameAttribute);
    public HashSet<FeatureCodeCacheItem> FeatureCodeCache { get; } = new HashSet<FeatureCodeCacheItem>();

    public ImportCache(ICorridorCache corridors)
    {
      Corridors = corridors;
    }

    public ICorridorCache Corridors { get; }
  }
}
