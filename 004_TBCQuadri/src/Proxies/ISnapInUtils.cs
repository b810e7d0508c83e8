/*
 * Turns a generic ISnapIn into a specific entity type using the Try pattern. Each TryGet method
 * returns whether snap is of that kind and hands the typed form back through its out parameter. A
 * separate set of methods then flattens pipes, utility nodes and BIM entities into name/value
 * string pairs.
 */
using System.Collections.Generic;
using Trimble.Vce.Interfaces.SnapIn;
using Trimble.Vce.Interfaces.Point;
using Trimble.Vce.Gem;
using Trimble.Vce.Coordinates;
using Trimble.Vce;
using Trimble.Vce.Utility;
using Trimble.Vce.Data;
using Trimble.Vce.Data.Construction.IFC;
using Trimble.Vce.Interfaces.BIMInterfaces;

namespace TBCQuadri.Proxies
{
    public interface ISnapInUtils
    {
        bool TryGetViewMember(ISnapIn snap, out IViewMember viewMember);
        bool TryGetBlockReference(ISnapIn snap, out IPointLocation blockReference);
        bool TryGetPolyLine(ISnapIn snap, out ITbcPolyline polyLine);
        bool TryGetPoly3D(ISnapIn snap, out ITbcPoly3dProxy poly3D);
        bool TryGetCircle(ISnapIn snap, out ITbcCircleProxy circle);
        bool TryGetArc(ISnapIn snap, out ITbcArcProxy arc);
        bool TryGetProfileView(ISnapIn snap, out IProfileViewProxy profileView);
        bool TryGetPipe(ISnapIn snap, out IUtilityLineProxy pipe);
        /// <summary>
        /// Takes both the proxy from TryGetPipe and the UtilityLine data. The result is a List, not
        /// a dictionary, so a name may appear more than once.
        /// </summary>
        List<KeyValuePair<string, string>> GetPipeAttributes(IUtilityLineProxy pipe, UtilityLine utilityLine);
        bool TryGetLineString(ISnapIn snap, out ITbcLineStringProxy lineString);
        bool TryGetPolySeg(ISnapIn snap, out ITbcIPolySegProxy polySeg);
        bool TryGetModel3d(ISnapIn snap, out Model3D model3d);
        bool TryGetShell3d(ISnapIn snap, out Trimble.Vce.Data.Shell3D shell3d);
        bool TryGetPointEntity(ISnapIn snap, out IPointLocation point);
        bool TryGetIfcMesh(ISnapIn snap, out IFCMesh mesh);
        bool TryGetManholeOrOtherUtilityNode(ISnapIn snap, out IUtilityNodeProxy node);
        /// <summary>
        /// Pairs the proxy from TryGetManholeOrOtherUtilityNode with the UtilityNode data,
        /// returning the same kind of name/value list as the pipe variant.
        /// </summary>
        List<KeyValuePair<string, string>> GetUtilityNodeAttributes(IUtilityNodeProxy node, UtilityNode utilityNode);
        bool TryGetBIMEntity(ISnapIn snap, out IBIMEntity bimEntity);
        List<KeyValuePair<string, string>> GetBIMEntityAttributes(IBIMEntity bimEntity);
    }
}
