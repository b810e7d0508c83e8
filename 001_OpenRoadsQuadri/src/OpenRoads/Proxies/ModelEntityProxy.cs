/*
 * Middle proxy layer for model entities that adds the sync id and the graphical element on top of
 * ConsensusItemProxy.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.GeometryModel.SDK;

    [ExcludeFromCodeCoverage]
    public class ModelEntityProxy : ConsensusItemProxy, IModelEntityProxy
    {
        public ModelEntity BackingModelEntity { get; }

        public string SyncId => this.BackingModelEntity.SyncId;
        /// <summary>
        /// Runs ElementProxy.ToProxy on each read, so the proxy type returned depends on the
        /// element's runtime type.
        /// </summary>
        public IElementProxy Element => ElementProxy.ToProxy(this.BackingModelEntity.Element);

        protected ModelEntityProxy(ModelEntity modelEntity) : base(modelEntity)
        {
            this.BackingModelEntity = modelEntity;
        }
    }
}
