using System;
using System.Collections.Generic;
using Bentley.GeometryNET;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for utility functions on OpenRoads objects.
    /// </summary>
    public interface IUtilityProxy
    {
        /// <summary>
        /// Gets the design stage of a corridor
        /// </summary>
        /// <param name="corridor">The corridor</param>
        /// <returns>The design stage</returns>
        string GetCorridorDesignStage(ICorridorProxy corridor);
        
        /// <summary>
        /// Gets the design stage of a linear entity 3d
        /// </summary>
        /// <param name="linearEntity3d">The linear entity 3d</param>
        /// <returns>The design stage of the corridor</returns>
        string GetLinearEntity3dCorridorDesignStage(ILinearEntity3dProxy linearEntity3d);
        
        /// <summary>
        /// Gets the name of a linear entity 3d
        /// </summary>
        /// <param name="linearEntity3d">The linear entity 3d</param>
        /// <returns>The name of the corridor</returns>
        string GetLinearEntity3dCorridorName(ILinearEntity3dProxy linearEntity3d);

        // Text has two origins where one is the usual orign and another called User Origin
        // Text also has orentation, scale and flags that tells the user and us
        // how to treat the user origin. Usually -1.
        /// <summary>
        /// Gets the Element Tuple for a text element. Tuple(text, userOrigin, orientation)
        /// </summary>
        /// <param name="element">The text element</param>
        /// <returns>Tuple of text, user origin and orientation</returns>
        Tuple<string, IDPoint3dProxy, IDMatrix3dProxy> GetElementTuple(ITextElementProxy element);
        
        /// <summary>
        /// Gets a dictionary of sync id / surface template 
        /// </summary>
        /// <param name="exportActiveModelOnly">Whether only the active model is exported</param>
        /// <returns>Dictionary of sync id / surface template</returns>
        Dictionary<string, string> GetSurfaceTemplatesSyncId(bool exportActiveModelOnly);
    }
}
