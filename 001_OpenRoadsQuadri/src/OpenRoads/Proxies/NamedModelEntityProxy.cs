/*
 * Base wrapper for named model entities that adds the entity's name on top of the generic
 * model-entity proxy.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.GeometryModel.SDK;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class NamedModelEntityProxy : ModelEntityProxy, INamedModelEntityProxy
    {
        public NamedModelEntity BackingNamedModelEntity { get; }

        public string Name => BackingNamedModelEntity.Name;

        /// <summary>
        /// Protected, so only subclasses create it; the entity is kept both here and in the base
        /// proxy.
        /// </summary>
        protected NamedModelEntityProxy(NamedModelEntity modelEntity) : base(modelEntity)
        {
            BackingNamedModelEntity = modelEntity;
        }
    }
}
