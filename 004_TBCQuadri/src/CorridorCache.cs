/*
 * Keeps one corridor per alignment GUID, but only for alignment features whose "Build Corridor"
 * attribute parses as true. AddCorridor builds and stores the corridor, and GetCorridor maps a
 * feature back to its alignment ID. AddCorridor must therefore run before any lookup for that
 * alignment.
 */
using System;
using System.Collections.Generic;
using Novapoint.Service.TaskConnector;
using TBCQuadri.Proxies;
using TBCQuadri.Utilities;
using Trimble.Vce.Alignment;
using Trimble.Vce.Interfaces.Client;

namespace TBCQuadri
{
  internal class CorridorCache : ICorridorCache
  {
    private readonly ICorridorUtilities _corridorUtilities;
    private readonly Dictionary<Guid, ITbcCorridorProxy> _corridorCache = new Dictionary<Guid, ITbcCorridorProxy>();

    public CorridorCache(ICorridorUtilities corridorUtilities)
    {
      _corridorUtilities = corridorUtilities;
    }

    public void AddCorridor(IProject project, Guid alignmentGuid, ProfileView alignment, Feature feature)
    {
      if (ShouldBuildCorridor(feature))
      {
        var corridorProxy = _corridorUtilities.CreateCorridor(project, alignment.Name);
        corridorProxy.AlignmentSerialNumber = alignment.SerialNumber;
        corridorProxy.AddTemplate(alignment.Name, alignment.StartStation);
        // Dictionary.Add throws if the same alignment GUID is added twice for a flagged feature.
        _corridorCache.Add(alignmentGuid, corridorProxy);
      }
    }

    public ITbcCorridorProxy GetCorridor(Feature feature)
    {
      var alignmentGuid = _corridorUtilities.GetAlignmentId(feature);
      // Returns null when the feature has no alignment ID or no corridor was cached for it.
      return alignmentGuid.HasValue && _corridorCache.TryGetValue(alignmentGuid.Value, out var corridorProxy) ? corridorProxy : null;
    }

    private static bool ShouldBuildCorridor(Feature alignment)
    {
      var kvp = alignment.Attributes.
        Find(x => x.Key == "Build Corridor");
      // The key match is exact and case-sensitive. If the attribute is missing, Find yields a
      // default pair with a null value, TryParse fails and no corridor is built. "true" and "True"
      // both pass.
      return bool.TryParse(kvp.Value, out var value) && value;
    }

  }
}
