/*
 * Reads export data from model content: entity information for a featurized entity given its
 * Quadri type and corridor context, attribute maps for entities and plain MicroStation elements,
 * EC property pairs chosen by settings, and a volume attribute using a conversion parameter.
 */
using System.Collections.Generic;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    public interface IEntityAttributesProvider
    {
        ExportEntityInformation GetEntityInformation (IFeaturizedModelEntityProxy entity, string quadriType, CorridorInformation corridorInfo);

        Dictionary<string, string> GetEntityAttributes (IFeaturizedModelEntityProxy entity);

        Dictionary<string, string> GetMicroStationElementAttributes (IElementProxy element);

        /// <summary>
        /// A list of pairs rather than a dictionary, so the same property name can appear more than
        /// once.
        /// </summary>
        List<KeyValuePair<string, string>> GetElementECPropertyAttributes (IElementProxy element, ECPropertySettings ecPropertySettings);

        Dictionary<string, string> GetVolumeAttribute (IElementProxy element, double conversionParam);

        /// <summary>
        /// Cache control: one call clears the entity cache, the other builds the corridor cache for
        /// a given geometric model.
        /// </summary>
        void ClearEntityCache ();
        void BuildCorridorCache(IGeometricModelProxy geometricModel);
    }
}
