using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac.Features.AttributeFilters;
using log4net;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Data.Construction.IFC;
using Trimble.Vce.Data.VCL;
using Trimble.Vce.Features.Attributes;
using Trimble.Vce.Features.FeatureCoding;
using Trimble.Vce.Interfaces;
using Trimble.Vce.Interfaces.BIMInterfaces;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.Core;
using Trimble.Vce.Interfaces.FeatureCoding;
using Trimble.Vce.Interfaces.FeatureDefinitions;
using Trimble.Vce.Interfaces.Point;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.Logging;
using TBCQuadri.Proxies;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace TBCQuadri;

    /// <summary>
    /// Class to handle all features that are to be exported from TBC for processing by quadri.
    /// Also provides methods common to all features.
    /// </summary>
    internal partial class QuadriFeatureProvider : IQuadriFeatureProvider
    {
        private readonly ILogger _logger;
        private readonly IProjectUtils _projectUtils;
        private readonly ISnapInUtils _snapInUtils;

        public QuadriFeatureProvider([KeyFilter("Quadri")] ILogger logger, IProjectUtils projectUtils,
            ISnapInUtils snapInUtils)
        {
            _logger = logger;
            _projectUtils = projectUtils;
            _snapInUtils = snapInUtils;
        }
        
        
        /// <summary>
        /// returns a list of attributes that are to be sent to Quadri to support the features.
        ///
        /// </summary>
        /// <param name="project">The project containing the features</param>
        /// <param name="snapIn">The actual snapIn</param>
        /// <param name="tbctype">The type of feature OB,MK,PP,BB etc </param>
        /// <param name="featurename">The Name of the feature</param>
        /// <param name="layer">The Layer of the feature</param>
        /// <param name="color">The Color of the feature</param>
        /// <param name="featurePhase">The Featurephase of the feature</param>
        /// <returns>List of attributes as key/value pairs</returns>
        public List<KeyValuePair<string, string>> GetCommonAttributes(IProject project, ISnapIn snapIn, string tbctype, string featurename, string layer, string color, string featurePhase)
        {
            // Order is fixed: authoring note, type and name always; layer, colour and phase only
            // when non-empty; ExternalID always last.
            var featAttr = new List<KeyValuePair<string, string>>();
            featAttr.Add(new KeyValuePair<string, string>("Authoring Application",
                "Produced by Trimble Business Center"));
            featAttr.Add(new KeyValuePair<string, string>("TBC Type", tbctype));
            featAttr.Add(new KeyValuePair<string, string>("Name", featurename));
            
            if (!string.IsNullOrEmpty(layer))
                featAttr.Add(new KeyValuePair<string, string>("Layer", layer));
            if (!string.IsNullOrEmpty(color))
                featAttr.Add(new KeyValuePair<string, string>("Color", color));
            if (!string.IsNullOrEmpty(featurePhase))
                featAttr.Add(new KeyValuePair<string, string>("FEATUREPHASE", featurePhase));
            // GetExternalID reads snapIn.SerialNumber, so a null snapIn fails here.
            featAttr.Add(new KeyValuePair<string, string>("ExternalID", GetExternalID(project, snapIn)));
            return featAttr;
        }

        /// <summary>
        /// Create a feature from a point entity.
        /// </summary>
        /// <param name="pointentity">The point to be converted to a feature</param>
        /// <param name="session">Quadri session</param>
        /// <param name="generalDesignTaskGUID">The Quadri task to create the point on</param>
        /// <param name="proj">The TBC project</param>
        /// <param name="tbctype">The type of feature OB,MK,PP,BB etc</param>
        /// <param name="featurename">The Name of the feature</param>
        /// <param name="layer">The layer of the feature</param>
        /// <param name="color">The Color of the feature</param>
        /// <param name="featurePhase">The Feature Phase of the feature</param>
        /// <param name="quadriErrorCode">An out variable that contains a Quadri error code</param>
        /// <param name="snapIn">An optional snapin used to store the featurecode</param>
        /// <returns></returns>
        public EntityProcessedStatus CreatePointFeatureWithDefaultAttributes(IPointLocation pointentity, IQuadriSession session, System.Guid generalDesignTaskGUID, IProject proj, string tbctype, string featurename, string layer, string color, string featurePhase, out ErrorCode quadriErrorCode, ISnapIn snapIn = null)
        {
            // Defaults to a generic error so callers get a code even when no service exception is
            // raised.
            quadriErrorCode = ErrorCode.QUADRI_ERROR;
            NDAPI_Point geomPoint;
            // 3D is tested first so a point with Z keeps its height; a 2D point is sent without Z.
            if (pointentity.Position.Is3D)
                geomPoint = new NDAPI_Point(pointentity.Position.X, pointentity.Position.Y, pointentity.Position.Z);
            else if (pointentity.Position.Is2D)
                geomPoint = new NDAPI_Point(pointentity.Position.X, pointentity.Position.Y);
            else
                // Should never be reached because when TBC creates points they are always atleast 2D points - this will prevent a compiler warning that the variable can be null
                return EntityProcessedStatus.NotProcessed;
            
            return CreateFeatureWithDefaultAttributes(session, generalDesignTaskGUID, proj, geomPoint, tbctype, featurename, layer, color, featurePhase,
                out quadriErrorCode, snapIn);
        }
        
        /// <summary>
        /// return a list of attributes associated with the snapins feature definition
        /// </summary>
        /// <param name="snap">the snapin feature containing the definition</param>
        /// <returns>a list of attributes</returns>
        private List<KeyValuePair<string, string>> GetFeatureDefinitionAttributes(ISnapIn snap)
        { 
            var fdAttr = new List<KeyValuePair<string, string>>();
            // Attributes are added only when the snap-in hosts a feature; otherwise the list is
            // empty.
            if (snap is IFeatureHost { IsHosting: true } ifh)
            {
                var feature = ifh.Provide();

                var definition = feature.Definition;

                if (definition != null)
                {
                    var fdCode = definition.Code;
                    if (!string.IsNullOrEmpty(fdCode))
                        fdAttr.Add(new KeyValuePair<string, string>("Feature Definition Code", fdCode));
                
                    if (!string.IsNullOrEmpty(definition.Name))
                        fdAttr.Add(new KeyValuePair<string, string>("Feature Definition Name", definition.Name));
                }
            }

            return fdAttr;
        }
        
        
        /// <summary>
        /// Create a feature from any SnapIn feature
        /// </summary>
        /// <param name="session">Quadri session</param>
        /// <param name="generalDesignTaskGUID">The Quadri task to create the point on</param>
        /// <param name="proj">The TBC project</param>
        /// <param name="geom">The extended data node to be converted to a feature</param>
        /// <param name="tbctype">The type of feature OB,MK,PP,BB etc</param>
        /// <param name="featurename">The Name of the feature</param>
        /// <param name="layer">The layer of the feature</param>
        /// <param name="color">The Color of the feature</param>
        /// <param name="featurePhase">The Feature Phase of the feature</param>
        /// <param name="quadriErrorCode">An out variable that contains a Quadri error code</param>
        /// <param name="snapIn">An optional snapin used to store the featurecode</param>
        /// <param name="geometryAttributes"></param>
        /// <returns></returns>
        // 696 : We intentionally ignore the task's return type
        public EntityProcessedStatus CreateFeatureWithDefaultAttributes(IQuadriSession session,
            System.Guid generalDesignTaskGUID,
            IProject proj,
            Cyvovo.Novapoint.Service.Geometry.Geometry geom, string tbctype, string featurename, string layer, string color, string featurePhase, out ErrorCode quadriErrorCode,
            ISnapIn snapIn = null,
            List<KeyValuePair<string, string>> geometryAttributes = null) 
        {
            // Stays QUADRI_ERROR on success too; callers should read the returned status, not this
            // code.
            quadriErrorCode = ErrorCode.QUADRI_ERROR;
            Feature fc = new Feature();

            // Attribute order sets the order in the sent feature: common, geometry, feature
            // definition, feature code and its attributes, user-defined, then IFC properties.
            fc.Attributes.AddRange(GetCommonAttributes(proj, snapIn, tbctype, featurename, layer, color, featurePhase));
            if (geometryAttributes != null)
                fc.Attributes.AddRange(geometryAttributes);
            fc.Attributes.AddRange(GetFeatureDefinitionAttributes(snapIn));
        
            // Add feature code to attributes
            if (snapIn is IFeatureHost && !(snapIn is IFeatureCodeHost))
            {
                IFeatureHost ifh = (IFeatureHost)snapIn;
                if (ifh.IsHosting)
                {
                    IFeature bk = ifh.Provide();
                    // Adds "Feature Definition Name" again after GetFeatureDefinitionAttributes,
                    // so a hosted feature with a definition name carries that key twice.
                    if(!string.IsNullOrEmpty(bk.Definition?.Name))
                        fc.Attributes.Add(new KeyValuePair<string, string>("Feature Definition Name", bk.Definition.Name));

                    // Only the first code of the first host is sent; any further codes are
                    // dropped.
                    var fc_code = bk.FeatureCodeHosts.FirstOrDefault()?.FeatureCodes?.FirstOrDefault()?.Code;
                    if (!string.IsNullOrEmpty(fc_code))
                        fc.Attributes.Add(new KeyValuePair<string, string>("Feature Code",
                            fc_code));
                    else
                        _logger.LogError($"Unable to get a Feature Code for Object {bk.SerialNumber}");
                    
                    AddAttributesToFeature(bk.Attributes, fc);
                
                }
                else
                {
                    // We are not hosting anything so at least grab the feature code and cell header attributes.
                    foreach (var observedObject in proj.Concordance.GetIsObservedBy(snapIn.SerialNumber))
                    {
                        if (observedObject is Trimble.Vce.Features.FeatureCoding.FeatureCode fcode)
                        {
                            var code = fcode.Code;
                            if (!string.IsNullOrEmpty(code))
                                fc.Attributes.Add(new KeyValuePair<string, string>("Feature Code",
                                    code));
                            AddAttributesToFeature(fcode.Attributes, fc);
                        }
                    }

                }

            }
            else if (snapIn is IFeatureCodeHost ifhost && ifhost.IsHosting)
            {
                var fcode = ifhost.FeatureCodes.FirstOrDefault();
                if (fcode != null)
                {
                    if (!string.IsNullOrEmpty(fcode?.Code))
                        fc.Attributes.Add(new KeyValuePair<string, string>("Feature Code", fcode?.Code));
                
                    AddAttributesToFeature(fcode.Attributes, fc);
                }   
                
            }
            
            // User-defined attribute errors are logged and skipped, so one unreadable bag does not
            // fail the whole feature.
            if (snapIn != null)
            {
                // Add in the 12D attributes
                var attrBag = proj.Concordance.GetObserversOf(snapIn.SerialNumber).OfType<UserDefinedAttributes>().ToList();
                try
                {
                    foreach (var ud in attrBag)
                    {
                        var dictionary = ud.GetAssociatedAttributes(snapIn.SerialNumber);
                        AddDictionaryToFeature(dictionary, fc);
                    }
                }
                catch (System.Exception e)
                {
                    _logger.LogWarning("UserDefinedAttributes (i.e. 12d Attributes) could not be read");
                    _logger.LogDebug(e, e.Message);

                }
            }

            // Each IFC property is named as category\name, e.g. category "Pset" and name "Width"
            // give "Pset\Width".
            if (_snapInUtils.TryGetIfcMesh(snapIn, out IFCMesh? mesh))
            {
                var ifcProperties = mesh!.BIMEntity;
                if (ifcProperties is not null)
                    for (int i = 0; i < ifcProperties.PropertiesCount; i++)
                    {
                        var prop = ifcProperties.GetProperty(i);
                        var name = prop.Category + "\\" + prop.Name;
                        var value = GetPropertyValueWithUnits(proj,prop);
                        fc.Attributes.Add(new KeyValuePair<string, string>(name, value));
                    }
            }
            // Add in the geometry.
            fc.Geometry = geom;
            
            EntityProcessedStatus status;

            try
            {
                // Any failure, including an unknown task Guid, is turned into Fail; the error code
                // is taken only from task service exceptions.
                var task = TaskConnectionManager.GetTaskByGUID(generalDesignTaskGUID);
                // Needs the concrete QuadriSession to reach its backing session; another
                // IQuadriSession type throws here and is reported as Fail.
                task.CreateFeature(((QuadriSession)session).BackingSession, fc);
                status = EntityProcessedStatus.Success;
            }
            catch (System.Exception e)
            {
                
                if (e is Novapoint.Service.TaskConnector.Exception ne)
                {
                    quadriErrorCode = ne.Code;
                }

                status = EntityProcessedStatus.Fail;
            }
            return status;
        }

        /// <summary>
        /// Null values are logged and skipped; date, time and double values are rewritten into a
        /// form the task service can read.
        /// </summary>
        private void AddAttributesToFeature(IAttributeBase[] attr, Feature featureToCreate)
        {
            foreach (var attribute in attr)
            {
                if (attribute.GetValue() is null)
                {
                    _logger.LogWarning("Value null for " + attribute.Name + ".");
                    continue;
                }
                var valueAsString = attribute.GetValue()!.ToString();
                
                if (attribute is DateAttribute && valueAsString != null)
                {
                    // Quadri cannot read the concatenated string of the date & time
                    valueAsString = valueAsString.Substring(0, valueAsString.IndexOf(' '));
                }
                else if (attribute is TimeAttribute && valueAsString != null)
                {
                    // Quadri cannot read the concatenated string of the date & time
                    valueAsString = valueAsString.Substring(valueAsString.IndexOf(' ') + 1);
                }
                else if (attribute is DoubleAttribute && valueAsString != null)
                {
                    // Quadri can not read doubles without "." in the string to Convert String -> Real64. So we add one at the end.
                    if (!valueAsString.Contains('.'))
                    {
                        valueAsString += ".0";
                    }
                }

                featureToCreate.Attributes.Add(new KeyValuePair<string, string>(attribute.Name, valueAsString));
            }
        }

        /// <summary>
        /// Each value must be a JSON array of objects with Name and Value; anything else is
        /// skipped, and an entry is added only when both fields are non-empty.
        /// </summary>
        private void AddDictionaryToFeature(IDictionary<string, object> dictionary, Feature featureToCreate)
        {
            foreach (var cell in dictionary.Keys)
            {
                JContainer values;
                // A value that is not a JSON array yields null through the cast and is skipped;
                // text that is not JSON at all throws, and the caller catches it.
                values = JsonConvert.DeserializeObject(dictionary[cell].ToString()) as JArray;
                if (values is null)
                    continue;

                foreach (JToken job in values)
                {
                    string name = "";
                    string value = "";

                    if (job is JObject jobj)
                    {
                        if (jobj.ContainsKey("Name"))
                        {
                            name = jobj["Name"].ToString();
                        }

                        if (jobj.ContainsKey("Value"))
                        {
                            value = jobj["Value"].ToString();
                        }

                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                        {
                            featureToCreate.Attributes.Add(new KeyValuePair<string, string>(name, value));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Project file name and serial number, e.g. "Road.vce:1234", identify the source object in
        /// the task.
        /// </summary>
        public string GetExternalID(IProject project, ISnapIn snapIn)
        {
            return $"{_projectUtils.GetFileName(project)}:{snapIn.SerialNumber}";
        }
    }
