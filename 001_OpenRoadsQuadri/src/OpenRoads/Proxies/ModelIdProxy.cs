/*
 * Wraps a model id so that two proxies holding the same id compare equal and hash alike.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET;

    [ExcludeFromCodeCoverage]
    public class ModelIdProxy : IModelIdProxy
    {
        public ModelId BackingModelId { get; }

        public ModelIdProxy(ModelId backingModelId)
        {
            this.BackingModelId = backingModelId;
        }

        /// <summary>
        /// Any argument that is not a ModelIdProxy, including null, compares unequal.
        /// </summary>
        public bool Equals(IModelIdProxy other) => other is ModelIdProxy proxy && this.BackingModelId == proxy.BackingModelId;

        public override int GetHashCode() => this.BackingModelId.GetHashCode();

        public override string ToString() => this.BackingModelId.ToString();
    }
}
