/*
 * Exports one TBC surface to a Quadri task as one feature per material. It first counts distinct
 * non-zero triangle material indices to decide whether feature names get a material suffix, and
 * works out a surface type label and, for corridor surfaces, a material layer name from the
 * project's levels. The material-separated converter then supplies the geometry, each piece is
 * wrapped in a feature with attributes, and all features are sent to the task found by GUID.
 * Errors are reported through the returned status and the out parameters, not by throwing.
 */
using TBCQuadri.Proxies;
using Autofac.Features.AttributeFilters;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Novapoint.Service.TaskConnector;
using System;
using System.Collections.Generic;
using System.Drawing;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Vce.Corridor;
using Trimble.Vce.Gem;
using Trimble.Vce.Geometry;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;

namespace TBCQuadri
{
    internal class QuadriSurfaceProvider : IQuadriSurfaceProvider
    {
        private readonly ILevelContainerProvider _levelContainerProvider;
        private readonly IQuadriFeatureProvider _quadriFeatureProvider;


        public QuadriSurfaceProvider(ILevelContainerProvider levelContainerProvider, IQuadriFeatureProvider quadriFeatureProvider)
        {
            _levelContainerProvider = levelContainerProvider;
            _quadriFeatureProvider = quadriFeatureProvider;
        }

        /// <summary>
        /// Returns Failed without setting error or code when conversion throws. When a task call
        /// fails, features sent before the failure are not withdrawn.
        /// </summary>
        public EntityProcessedStatus ExportToNDAPI_TinSurface(IQuadriSession session, Guid generalDesignTaskGUID, IProject project, Model3D surface, string featurename, string layername, string featurePhase, out string error, out ErrorCode code)
        {
            error = "";
            code = ErrorCode.Undefined;

            EntityProcessedStatus result;

            GetMaterialsForTIN(surface, out List<int> materialIndices);
            // Decides whether feature names get a material suffix; the material index 0 is not
            // counted.
            var multipleMaterials = (materialIndices.Count > 1);
            string surfaceTypeFullName = surface.GetType().Name;

            // The colour is stored as its signed ARGB integer in decimal text.
            int colorInt = surface.Color.ToArgb();
            string colorStr = colorInt.ToString();
            string materialLayer = string.Empty;

            CreateLevelList(Trimble.Vce.Core.Helper.GetHostProject(surface), out Dictionary<string, uint> levelList);
            string surfaceType = "Regular surface";

            if (surface is CorridorSurface)
            {
                CorridorSurface cs = surface as CorridorSurface;
                surfaceType = "Corridor surface";

                // An active level id of 0 means no level, so materialLayer stays empty and that
                // attribute is left off.
                if (cs.ActiveLevelId > 0)
                {
                    materialLayer = GetMateriaLayerByLevelID(cs.ActiveLevelId, levelList);
                }
            }
            else if (surface is SubgradeSurface)

            {
                surfaceType = "Subgrade surface";
                SubgradeSurface ts = surface as SubgradeSurface;
                var material = surface.MyConcordance.Lookup(ts.MaterialSerialNumber) as IName;
                if (material != null)
                {
                    string materialname = material.Name;
                }
            }

            MaterialSeparatedModel3DToNDAPITinSurfaceConverter.ConversionResult conversionResult = null;
            try
            {
                // The true argument asks for a boundary on each material surface.
                conversionResult = MaterialSeparatedModel3DToNDAPITinSurfaceConverter.ConvertToSeparateMaterialSurfaces(surface, true);
            }
            catch
            {
                return EntityProcessedStatus.Failed;
            }

            List<Feature> taskFeatures = new List<Feature>();
            int surfaceIndex = 1;
            // surfaceIndex starts at 1 and is read as surfaceIndex - 1, relying on Surfaces and
            // Materials having the same order and length.
            foreach (NDAPI_TinSurface ndapiModel3D in conversionResult.Surfaces)
            {
                Feature tbcTinFeature = new Feature();

                // Example: featurename "Road" with material "Asphalt" gives "Road_Asphalt" when
                // the TIN has more than one material; with one material the name stays "Road".
                string specifiedfeaturename = multipleMaterials ? featurename + "_" + conversionResult.Materials[surfaceIndex - 1] : featurename;

                tbcTinFeature = CreateTinSurfaceFeatureWithAttributes(project, surface, surfaceType, surfaceTypeFullName, specifiedfeaturename, surface.Classification.ToString(), colorStr, surface.ContourLineTolerance.ToString(),
                    layername, featurePhase, materialLayer, conversionResult.Materials[surfaceIndex - 1]);

                tbcTinFeature.Geometry = ndapiModel3D;
                surfaceIndex++;

                taskFeatures.Add(tbcTinFeature);
            }

            try
            {
                // Every feature is built before the task is looked up, so a conversion or
                // attribute failure sends nothing.
                Task taskWrapper = TaskConnectionManager.GetTaskByGUID(generalDesignTaskGUID);


                foreach (var taskFeature in taskFeatures)
                {
                    taskWrapper.CreateFeature(((QuadriSession)session).BackingSession, taskFeature);
                }

                result = EntityProcessedStatus.Processed;
            }
            catch (Novapoint.Service.TaskConnector.Exception ex)
            {
                error = ex.Message;
                code = ex.Code;
                result = EntityProcessedStatus.Failed;
            }
            catch (System.Exception ex)
            {
                error = ex.Message;
                result = EntityProcessedStatus.Failed;
            }

            return result;
        }

        /// <summary>
        /// Maps level name to serial number. Dictionary.Add throws if two levels share a name, and
        /// a missing level container gives an empty map.
        /// </summary>
        private void CreateLevelList(IProject prj, out Dictionary<string, uint> levelList)
        {
            levelList = new Dictionary<string, uint>();
            levelList.Clear();

            var levelContainer = _levelContainerProvider.ProvideLevelContainer(prj);
            if (levelContainer == null)
            {
                return;
            }

            foreach (var level in levelContainer.Levels)
                levelList.Add(level.Name, level.SerialNumber);

        }

        /// <summary>
        /// Reverse lookup by a linear scan that returns the first name whose serial matches, or an
        /// empty string if none does.
        /// </summary>
        private static string GetMateriaLayerByLevelID(uint levelID, Dictionary<string, uint> levelList)
        {
            foreach (var level in levelList)
            {
                if (level.Value == levelID)
                    return level.Key;
            }
            return string.Empty;
        }

        /// <summary>
        /// Collects distinct non-zero material indices in the order they are first seen, over every
        /// triangle slot up to NumberOfTriangles.
        /// </summary>
        private static void GetMaterialsForTIN(Model3D surface, out List<int> materialIndices)
        {
            materialIndices = new List<int>();
            var triangleCount = surface.NumberOfTriangles;
            for (int i = 0; i < triangleCount; i++)
            {
                int materialIndex = surface.GetTriangleMaterial(i);
                if (!materialIndices.Contains(materialIndex) && materialIndex != 0)
                    materialIndices.Add(materialIndex);
            }
        }

        /// <summary>
        /// Common attributes come first, followed by the fixed surface keys; Material layer and
        /// Material are added only when non-empty.
        /// </summary>
        private Feature CreateTinSurfaceFeatureWithAttributes(IProject proj, Model3D surface, string surfacetype, string tbctype, string featurename,
            string classification, string color, string tolerance, string layername, string featurephase, string materialLayer,
            string materialName)
        {
            Feature taskFeature = new Feature();
            taskFeature.Attributes.AddRange(_quadriFeatureProvider.GetCommonAttributes(proj, surface, tbctype, featurename, layername, color, featurephase));
            taskFeature.Attributes.Add(new KeyValuePair<string, string>("Surface Type", surfacetype));
            taskFeature.Attributes.Add(new KeyValuePair<string, string>("Classification", classification));
            taskFeature.Attributes.Add(new KeyValuePair<string, string>("Tolerance", tolerance));

            if (!string.IsNullOrEmpty(materialLayer))
            {
                taskFeature.Attributes.Add(new KeyValuePair<string, string>("Material layer", materialLayer));
            }
            if (!string.IsNullOrEmpty(materialName))
            {
                taskFeature.Attributes.Add(new KeyValuePair<string, string>("Material", materialName));
            }
            return taskFeature;
        }
    }
}
