// Stand-in for the model server's client library: a feature (geometry and attributes) and a set of features.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Novapoint.Service.TaskConnector
{
    public class Feature
    {
        // 0 until the server has stored the feature and given it its id.
        [JsonProperty]
        public int Id { get; internal set; }

        public Cyvovo.Novapoint.Service.Geometry.Geometry Geometry { get; set; }

        public List<KeyValuePair<string, string>> Attributes { get; set; } = new List<KeyValuePair<string, string>>();
    }

    public class FeatureSet : List<Feature>
    {
    }

    public class Attribute
    {
    }
}
