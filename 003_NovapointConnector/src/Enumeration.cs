using System;
using System.Linq;
using Cyvovo.Novapoint.Service.Geometry;
using System.Xml.Serialization;

namespace NovapointConnector
{
    /// <summary>
    /// Legacy is the word that the Quadri developers use to loosely describe
    /// an object with id>9000. The legacy source feature is where in the 
    /// code that the object was created and it has nothing to do with the
    /// actual Quadri Type. For example, legacy surface will either be a surface
    /// or a TriangularMesh (solid). Attributes will always be found on
    /// legacy source features, and the corresponding Quadri object is
    /// given a vallue of type NDAPI_Generic and a name according to the source.
    /// </summary>
    public enum QuadriSourceFeature
    {
        /// <summary>
        /// The names here follow the source a legacy object came from, not its geometry type, so a
        /// LegacySurface may carry either a surface or a triangulated solid.
        /// </summary>
        LegacyAnnotation,
        LegacyAnnotationSymbol,
        LegacyCurve,
        Legacylayer,
        LegacyMultiCurve,
        LegacyMultiPoint,
        LegacyMultiSurface,
        LegacyPoint,
        LegacySolid,
        LegacySurface
    }

    /// <summary>
    /// This enum describes the Quadri Type of an object.
    /// Attributes will not appear on types of or including
    /// Surface.
    /// </summary>
    public enum QuadriType
    {
        /// <summary>
        /// Per the summary, objects of these types that are or contain surfaces carry no
        /// attributes, so attribute lookups should not expect them there.
        /// </summary>
        SURFACE,
        ALIGNMENT,
        LINE,
        BOUNDEDSOLID,
        TASK,
        REFGEOM,
        COORDINATE,
        COORDINATEPARENT,
        MULTIPOINT,
        SOLID,
        POINT,
        EXTRUSION,
        REGION
    }

    /// <summary>
    /// Supported attributes to attach to the geometry sent from the plugin
    /// </summary>
    public enum SupportedAttributeTarget
    {
        /// <summary>
        /// Where an exported attribute was taken from; any new source needs a matching entry here.
        /// </summary>
        REBAR,
        PART,
        FROM_MODEL,
        FROM_FILE,
        BOLT
    }

    /// <summary>
    /// Separates system attributes from user defined attributes.
    /// </summary>
    public enum AttributeLegacy
    {
        SYSTEM,
        UDA
    }

    /// <summary>
    /// This enumerator contains the supported attribute data types that
    /// we can send to the Interface. This type is attached to the attribute
    /// and the data value attached can be found in the value fields
    /// </summary>
    public enum AttributeDataType
    {
        /// <summary>
        /// Selects which of the value fields of an attribute holds its data.
        /// </summary>
        FLOAT,
        INTEGER,
        CHARACTER
    }

    /// <summary>
    /// Enum for the different types of button windows to display to the plugin
    /// user
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// Chooses which set of buttons the plugin window shows.
        /// </summary>
        MODIFY,
        IMPORT
    }
}
