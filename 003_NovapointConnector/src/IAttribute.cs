using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using System.Xml.Serialization;

using Cyvovo.Novapoint.Service.Geometry;



namespace NovapointConnector
{
    /// <summary>
    /// Used for xml serialization
    /// </summary>
    public interface IAttribute
    {
        /// <summary>
        /// Text form of whichever value the data type selects.
        /// </summary>
        string GetMyValueAsString();

        /// <summary>
        /// Optional attributes
        /// </summary>
        [XmlElement]
        string Name { get; set; }

        [XmlElement]
        string VariableType { get; set; }

        [XmlElement]
        string DataType { get; set; }

        [XmlElement]
        string TargetType { get; set; }

        //wanted for debugging
        [XmlIgnore]
        string StringValue { get; set; }
        /// <summary>
        /// Typed values are left out of the XML; only the string fields are serialized.
        /// </summary>
        [XmlIgnore]
        double DoubleValue { get; set; }
        [XmlIgnore]
        int IntValue { get; set; }

        //needed to send attribute values to become serialized
        void SetDoubleValue(double input);
        /// <summary>
        /// Setters used to fill the value that gets serialized, so the matching typed field and its
        /// text stay in step.
        /// </summary>
        void SetStringValue(string input);
        void SetIntegerValue(int input);

        //Create a copy of the attribute.
        IAttribute DeepCopy();
        
    }
}
