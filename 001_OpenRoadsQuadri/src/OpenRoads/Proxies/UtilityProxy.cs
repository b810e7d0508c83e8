/*
 * Interface-based front to the static helpers in Utilities.Utility. Each method unwraps its proxy
 * argument to the backing object, calls the helper, and wraps any geometric results back into
 * proxies. This lets callers use the helpers through IUtilityProxy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.SDK;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class UtilityProxy : IUtilityProxy
    {
        /// <summary>
        /// Null input returns null without calling the helper. A non-null argument must be a
        /// CorridorProxy, or the "as" cast yields null.
        /// </summary>
        public string GetCorridorDesignStage(ICorridorProxy corridor)
        {
            if(corridor == null)
            {
                return null;
            }
            return Utilities.Utility.GetCorridorDesignStage((corridor as CorridorProxy).BackingCorridor);
        }

        /// <summary>
        /// Null input returns null. Otherwise the argument must be a LinearEntity3dProxy for the
        /// cast to yield its backing entity.
        /// </summary>
        public string GetLinearEntity3dCorridorDesignStage(ILinearEntity3dProxy linearEntity3d)
        {
            if(linearEntity3d == null)
            {
                return null;
            }
            return Utilities.Utility.GetLinearEntity3dCorridorDesignStage((linearEntity3d as LinearEntity3dProxy).BackingLinearEntity3d);
        }

        /// <summary>
        /// Same null handling and unwrapping as the design-stage lookup, but returns the corridor
        /// name.
        /// </summary>
        public string GetLinearEntity3dCorridorName(ILinearEntity3dProxy linearEntity3d)
        {
            if(linearEntity3d == null)
            {
                return null;
            }
            return Utilities.Utility.GetLinearEntity3dCorridorName((linearEntity3d as LinearEntity3dProxy).BackingLinearEntity3d);
        }

        /// <summary>
        /// No null check here. The helper's text, origin and rotation come back as a tuple, with
        /// the origin and rotation wrapped in new point and matrix proxies.
        /// </summary>
        public Tuple<string, IDPoint3dProxy, IDMatrix3dProxy> GetElementTuple(ITextElementProxy element)
        {
            var (text, textOrigin, textRotation) = Utilities.Utility.GetElementTuple((element as TextElementProxy).BackingElement);
            return new Tuple<string, IDPoint3dProxy, IDMatrix3dProxy>(text, new DPoint3dProxy(textOrigin), new DMatrix3dProxy(textRotation));
        }

        /// <summary>
        /// Passed straight through with no proxy wrapping, since the helper already returns plain
        /// strings.
        /// </summary>
        public Dictionary<string, string> GetSurfaceTemplatesSyncId(bool exportActiveModelOnly)
        {
            return Utilities.Utility.GetSurfaceTemplatesSyncId(exportActiveModelOnly);
        }
    }
}
