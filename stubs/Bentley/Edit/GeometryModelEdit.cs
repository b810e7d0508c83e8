// Stands in for the CAD host SDK (part 001): the civil edit assembly that creates alignments, profiles and points.
using System.Collections.Generic;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.SDK.Edit;
using Bentley.GeometryNET;

namespace Bentley.CifNET.GeometryModel.SDK.Edit
{
    public static class ConsensusConnectionExtensions
    {
        /// <summary>The geometric model of the connection's model, created when it has none.</summary>
        public static GeometricModel GetOrCreateGeometricModel(this ConsensusConnectionEdit connection) =>
            connection.Model.CivilModel as GeometricModel ?? new GeometricModel(connection.Model);
    }

    public static class AlignmentEdit
    {
        /// <summary>An alignment along the elements, joined in order.</summary>
        public static Alignment CreateByLinearElements(ConsensusConnectionEdit connection, List<LinearElement> linearElements) =>
            CreateByLinearElement(connection, linearElements.Count == 1 ? linearElements[0] : LinearComplex.Create1(linearElements.ToArray(), false, false, 0), false);

        public static Alignment CreateByLinearElement(ConsensusConnectionEdit connection, LinearElement linearElement, bool createRuleAlignment)
        {
            var model = connection.GetOrCreateGeometricModel();
            return new Alignment(model, "Alignment " + (model.AlignmentList.Count + 1), null, linearElement);
        }
    }

    public static class ProfileEdit
    {
        public static Profile CreateByProfileElement(ConsensusConnectionEdit connection, Alignment alignment, ProfileElement profileElement, bool isActive, bool createRuleProfile) =>
            alignment.CreateProfileByProfileElement(profileElement, isActive, createRuleProfile);
    }

    public static class PointEntity2dEdit
    {
        public static PointEntity2d CreateByDPoint3d(ConsensusConnectionEdit connection, DPoint3d point)
        {
            var model = connection.GetOrCreateGeometricModel();
            return new PointEntity2d(model, "Point " + (model.PointList.Count + 1), null, point);
        }
    }

    /// <summary>Creates plan points, as PointEntity2dEdit does.</summary>
    public static class PointEntity2dInPlanEdit
    {
        public static PointEntity2d CreateByDPoint3d(ConsensusConnectionEdit connection, DPoint3d point) => PointEntity2dEdit.CreateByDPoint3d(connection, point);
    }
}
