using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the Element class.
    /// </summary>
    public interface IElementProxy
    {
        /// <summary>
        /// Gets the description.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the type name.
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// Gets the model of the element.
        /// </summary>
        IDgnModelProxy DgnModel { get; }

        /// <summary>
        /// Gets the model reference of the element.
        /// </summary>
        IDgnModelRefProxy DgnModelRef { get; }

        /// <summary>
        /// Gets the element type.
        /// </summary>
        IMicroStationElementTypeProxy ElementType { get; }

        /// <summary>
        /// Gets the element id.
        /// </summary>
        IElementIdProxy ElementId { get; }

        /// <summary>
        /// Gets the level id.
        /// </summary>
        ILevelIdProxy LevelId { get; }

        /// <summary>
        /// Gets a value indicating whether the element is invisible.
        /// </summary>
        bool IsInvisible { get; }

        /// <summary>
        /// Gets the dependent elements.
        /// </summary>
        List<IElementProxy> GetDependents();

        /// <summary>
        /// Gets the name of the featurized entity.
        /// </summary>
        string GetFeaturizedEntityName();

        /// <summary>
        /// Gets the child elements.
        /// </summary>
        IEnumerable<IElementProxy> GetChildren();

        /// <summary>
        /// Gets the element color.
        /// </summary>
        IElementColorProxy ElementColor { get; }
    }
}
