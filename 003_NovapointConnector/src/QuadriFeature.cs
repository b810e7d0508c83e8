using System.Collections.Generic;
using Cyvovo.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;

namespace NovapointConnector
{
    /// <summary>
    /// One feature of a design task as the connector handles it: its Quadri type, the task it was
    /// read from, the server feature with one of its geometries, and the clipping it was read with.
    /// </summary>
    public class QuadriFeature
    {
        public QuadriType QuadriType { get; private set; }
        public Task ParentDesignTask { get; set; }
        public Feature NTCFeature { get; private set; }
        public Geometry Geometry { get; private set; }
        public Task.ClippingMode ClippingMode { get; private set; }
        public Alignment NTCAlignmentTask { get; private set; }

        /// <summary>
        /// Name given to the model object made from the feature; the Quadri type unless a wrapper
        /// sets another.
        /// </summary>
        public string TSName { get; set; }

        /// <summary>
        /// The feature's attributes by key; when a key repeats, the first value is kept.
        /// </summary>
        public Dictionary<string, string> AttributesAsDict { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The OBJ_NAME attribute, or the feature id when the feature has none.
        /// </summary>
        public string NTCFeatureName
        {
            get { return AttributesAsDict.TryGetValue("OBJ_NAME", out string name) ? name : NTCFeature.Id.ToString(); }
        }

        public QuadriFeature(QuadriType inputType, Task inputTask, Feature inputFeature, Geometry inputGeometry, Task.ClippingMode inputClippingMode)
        {
            QuadriType = inputType;
            ParentDesignTask = inputTask;
            NTCFeature = inputFeature;
            Geometry = inputGeometry;
            ClippingMode = inputClippingMode;
            TSName = inputType.ToString();

            foreach (KeyValuePair<string, string> attribute in inputFeature.Attributes)
            {
                if (!AttributesAsDict.ContainsKey(attribute.Key))
                {
                    AttributesAsDict.Add(attribute.Key, attribute.Value);
                }
            }
        }

        /// <summary>
        /// An alignment feature, with the alignment of the task that produced it.
        /// </summary>
        public QuadriFeature(QuadriType inputType, Task inputTask, Feature inputFeature, Task.ClippingMode inputClippingMode, Alignment inputAlignment)
            : this(inputType, inputTask, inputFeature, inputFeature.Geometry, inputClippingMode)
        {
            NTCAlignmentTask = inputAlignment;
        }
    }

    /// <summary>
    /// A task found by name in the task tree.
    /// </summary>
    public class QuadriAlignmentTask
    {
        public Task AlignTask { get; set; }
    }
}
