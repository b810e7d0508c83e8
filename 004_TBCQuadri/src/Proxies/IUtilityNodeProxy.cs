/*
 * Describes a utility node by its type, position, floor and rim elevations, and dimensions.
 * Per-kind dimension properties sit beside a general GetNodeDimensions call. Unknown is 0, so an
 * unset UtilityNodeType reads as Unknown.
 */
using System;
namespace TBCQuadri.Proxies
{
    public enum UtilityNodeType
    {
        Unknown = 0,
        Fitting = 1,
        Headwall = 2,
        JunctionBox = 3,
        Manhole = 4
    }

    public interface IUtilityNodeProxy
    {
        #region Properties
        CircularShellDimensions ManholeDimensions { get; }
        JunctionBoxDimensions JunctionBoxDimensions { get; }
        FittingDimensions FittingDimensions { get; }
        HeadwallDimensions HeadwallDimensions { get; }
        #endregion
        #region Methods
        UtilityNodeType GetNodeType();
        NodeDimensions GetNodeDimensions();
        #endregion
        ITbcPoint3dProxy Position { get; }
        Double FloorElevation { get; }
        Double RimElevation { get; }
    }
}
