using System.Collections.Generic;
using System.Linq;
using Bentley.CifNET.GeometryModel.SDK;
using Bentley.CifNET.SDK;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace OpenRoadsQuadri.Utilities
{
    /// <summary>
    /// Reads corridor, text and surface-template details straight from the host types; UtilityProxy
    /// wraps it.
    /// </summary>
    internal static class Utility
    {
        public static string GetCorridorDesignStage(Corridor corridor)
        {
            return corridor.DesignStage;
        }

        /// <summary>
        /// Null when the entity belongs to no corridor.
        /// </summary>
        public static string GetLinearEntity3dCorridorDesignStage(LinearEntity3d linearEntity3d)
        {
            return GetCorridor(linearEntity3d)?.DesignStage;
        }

        public static string GetLinearEntity3dCorridorName(LinearEntity3d linearEntity3d)
        {
            return GetCorridor(linearEntity3d)?.Name;
        }

        /// <summary>
        /// Text, user origin and orientation of the first text part of a text element.
        /// </summary>
        public static (string, DPoint3d, DMatrix3d) GetElementTuple(Element element)
        {
            var textElement = (TextHandlerBase)element;
            var textPart = textElement.GetTextPart(textElement.GetTextPartIds(new TextQueryOptions()).First());
            return (textPart.ToString(), textPart.GetUserOrigin(), textPart.GetOrientation());
        }

        /// <summary>
        /// Surface templates are the corridor surfaces that no corridor owns; one without a sync id
        /// can't be matched and is left out. The key is the sync id, the value the surface name.
        /// </summary>
        public static Dictionary<string, string> GetSurfaceTemplatesSyncId(bool exportActiveModelOnly)
        {
            var connection = new ConsensusConnection(Session.Instance.GetActiveDgnModelRef());
            var geometricModels = exportActiveModelOnly
                ? new[] { connection.GetActiveGeometricModel() }
                : connection.GetAllGeometricModels();

            var templates = new Dictionary<string, string>();
            foreach (var geometricModel in geometricModels.Where(model => model != null))
            {
                var corridorSurfaces = geometricModel.Corridors.SelectMany(corridor => corridor.CorridorSurfaces).ToList();
                foreach (var surface in geometricModel.CorridorSurfaces.Where(surface => !string.IsNullOrEmpty(surface.SyncId) && !corridorSurfaces.Contains(surface)))
                {
                    templates[surface.SyncId] = surface.Name;
                }
            }
            return templates;
        }

        /// <summary>
        /// The corridor whose element has the entity's element among its dependants, as corridors
        /// hold their surfaces and feature lines.
        /// </summary>
        private static Corridor GetCorridor(LinearEntity3d linearEntity3d)
        {
            var geometricModel = new ConsensusConnection(linearEntity3d.DgnModel).GetActiveGeometricModel();
            return geometricModel?.Corridors.FirstOrDefault(corridor => corridor.Element.GetDependants().Contains(linearEntity3d.Element));
        }
    }
}
