using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace NovapointConnector
{
    /// <summary>
    /// A feature on its way into the model: the feature, the faceted brep input built from its
    /// geometry and the shape item built from that input. GraphLineItem and GraphSolid put it into
    /// the model as a brep part showing the shape; the shape's vertices are model coordinates, so
    /// the part is placed at the origin along the model's X axis.
    /// </summary>
    public class QuadriImportedFeature
    {
        public QuadriFeature TS_Feature { get; set; }
        public FacetedBrepInput FBrepInput { get; set; }
        public TS_Item TeklaItem { get; set; }

        /// <summary>
        /// Graphs a line or an alignment. A brep among inputBreps (the model's breps before the
        /// import, or null) that shows this feature of this task is pointed at the new shape and
        /// leaves the list; otherwise a new brep is inserted. The brep then gets the attributes,
        /// the geometry string and the name, start and length attributes of the line.
        /// </summary>
        public bool GraphLineItem(Dictionary<string, string> inputPartAttributes, List<Brep> inputBreps, out string error)
        {
            if (!InsertShape(out error))
            {
                return false;
            }
            Brep brep = inputBreps?.Find(IsBrepOfThisFeature);
            if (brep != null)
            {
                inputBreps.Remove(brep);
                brep.Profile.ProfileString = TeklaItem.ShapeName;
            }
            else if (!InsertBrep(out brep, out error))
            {
                return false;
            }
            SetBrepAttributes(inputPartAttributes, TS_Feature.AttributesAsDict, ref brep);
            TeklaItem.InternalBrep = brep;
            BC_Interoperability.SetDynamicStringProperty(this);
            BC_Interoperability.SetUDA(this);
            brep.Modify();
            return true;
        }

        /// <summary>
        /// Graphs a surface or a solid as a new brep with the feature's attributes.
        /// </summary>
        public bool GraphSolid(Dictionary<string, string> inputPartAttributes, out string error)
        {
            if (!InsertShape(out error) || !InsertBrep(out Brep brep, out error))
            {
                return false;
            }
            SetBrepAttributes(inputPartAttributes, TS_Feature.AttributesAsDict, ref brep);
            TeklaItem.InternalBrep = brep;
            brep.Modify();
            return true;
        }

        /// <summary>
        /// Tags the brep with the feature's Quadri type and copies each feature attribute that the
        /// catalog defines as a part user property, matched by property name or else by its label.
        /// </summary>
        public void SetBrepAttributes(Dictionary<string, string> inputPartAttributes, Dictionary<string, string> inputFeatureAttributes, ref Brep inputBrep)
        {
            inputBrep.SetUserProperty(CommonStrings.QTC_TAG_NAME, TS_Feature.QuadriType.ToString());
            foreach (KeyValuePair<string, string> attribute in inputFeatureAttributes)
            {
                string propertyName = inputPartAttributes.ContainsKey(attribute.Key)
                    ? attribute.Key
                    : inputPartAttributes.FirstOrDefault(p => p.Value == attribute.Key).Key;
                if (propertyName != null)
                {
                    inputBrep.SetUserProperty(propertyName, attribute.Value);
                }
            }
        }

        /// <summary>
        /// Length of the line along its converted vertices, in model units.
        /// </summary>
        public double GenerateRoadLineLength(QuadriLine inputLine)
        {
            double length = 0;
            for (int i = 1; i < inputLine.ConvertedLineVertices.Count; i++)
            {
                length += Distance.PointToPoint(inputLine.ConvertedLineVertices[i - 1], inputLine.ConvertedLineVertices[i]);
            }
            return length;
        }

        private bool InsertShape(out string error)
        {
            error = "";
            if (TeklaItem != null && TeklaItem.InsertShapeItem())
            {
                return true;
            }
            error = TS_Feature.NTCFeatureName + " " + (TeklaItem?.internalStatus ?? "has no shape item.") + "\n";
            return false;
        }

        private bool InsertBrep(out Brep brep, out string error)
        {
            error = "";
            brep = new Brep
            {
                Name = TS_Feature.TSName,
                Profile = new Profile { ProfileString = TeklaItem.ShapeName },
                StartPoint = new Point(0, 0, 0),
                EndPoint = new Point(1000, 0, 0)
            };
            if (brep.Insert())
            {
                return true;
            }
            error = TS_Feature.NTCFeatureName + " could not be inserted into the model.\n";
            return false;
        }

        /// <summary>
        /// True for a brep whose shape name (QTC_task_feature, maybe with "(n)") names this
        /// feature's task and id.
        /// </summary>
        private bool IsBrepOfThisFeature(Brep inputBrep)
        {
            string profile = inputBrep?.Profile?.ProfileString;
            return profile != null
                && ShapeNameHandler.DeconstructShapeName(profile, out string taskId, out string featureId, out string duplicateNumber)
                && taskId == TS_Feature.ParentDesignTask.ID.ToString()
                && featureId == TS_Feature.NTCFeature.Id.ToString();
        }
    }
}
