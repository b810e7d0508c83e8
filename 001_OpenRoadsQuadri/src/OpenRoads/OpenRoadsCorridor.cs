/*
 * Maps a linear entity to the alignment of the corridor it belongs to, through a cache keyed by
 * design stage and corridor name. The cache is filled only by AddCorridorAlignment and emptied by
 * ClearCorridorAlignmentCache, so a lookup returns null for any corridor not added since the last
 * clear. Both public lookups first ask the utility proxy for the entity's stage and name, and give
 * up when either one is null.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;
using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads;

internal class OpenRoadsCorridor : IOpenRoadsCorridor
{
    private readonly IUtilityProxy _utility;
    /// <summary>
    /// Keyed by the (stage, name) pair, so one corridor name in two design stages keeps two
    /// separate entries; tuple equality compares the strings case-sensitively and ordinally.
    /// </summary>
    private readonly Dictionary<(string corridorDesignStage, string corridorName), IAlignmentProxy> _corridorAlignments = new Dictionary<(string, string), IAlignmentProxy>();

    public OpenRoadsCorridor(IUtilityProxy utility)
    {
        _utility = utility;
    }

    public IAlignmentProxy GetCorridorAlignment(ILinearEntity3dProxy linearEntity3d)
    {
        bool getDesignStageAndNameResult = GetDesignStageAndName(linearEntity3d, out string corridorDesignStage, out string corridorName);

        return getDesignStageAndNameResult ? GetCorridorAlignment(corridorDesignStage, corridorName) : null;
    }

    /// <summary>
    /// Returns false when stage or name is unknown, leaving in the outputs whatever the utility
    /// returned; when both are known but nothing is cached it still returns true and only tags the
    /// name, e.g. "C1" becomes "C1 (Missing ref. Alignment)".
    /// </summary>
    public bool GetCorridorInfo(ILinearEntity3dProxy linearEntity3d, out string corridorDesignStage, out string corridorName)
    {
        bool getDesignStageAndNameResult = GetDesignStageAndName(linearEntity3d, out corridorDesignStage, out corridorName);

        if (getDesignStageAndNameResult)
        {
            var referenceAlignment = GetCorridorAlignment(corridorDesignStage, corridorName);

            if (referenceAlignment == null)
                corridorName = $"{corridorName} (Missing ref. Alignment)";
        }

        return getDesignStageAndNameResult;
    }

    public void ClearCorridorAlignmentCache()
    {
        _corridorAlignments.Clear();
    }

    public void AddCorridorAlignment(string corridorDesignStage, ICorridorProxy corridor)
    {
        // Indexer assignment replaces an earlier entry for the same stage and name instead of
        // throwing as Add would.
        _corridorAlignments[(corridorDesignStage, corridor.Name)] = corridor.CorridorAlignment;
    }

    private IAlignmentProxy GetCorridorAlignment(string corridorDesignStage, string corridorName)
    {
        return _corridorAlignments.TryGetValue((corridorDesignStage, corridorName), out IAlignmentProxy result) ? result : null;
    }

    private bool GetDesignStageAndName(ILinearEntity3dProxy linearEntity3d, out string corridorDesignStage, out string corridorName)
    {
        corridorDesignStage = _utility.GetLinearEntity3dCorridorDesignStage(linearEntity3d);
        corridorName = _utility.GetLinearEntity3dCorridorName(linearEntity3d);
        if (corridorDesignStage == null || corridorName == null)
        {
            return false;
        }

        return true;
    }
}
