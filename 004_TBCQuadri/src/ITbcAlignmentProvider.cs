namespace TBCQuadri;

using System;
using System.Collections.Generic;
using TBCQuadri.Proxies;
using Trimble.Vce.Alignment;
using Trimble.Vce.Data.Construction;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Interfaces.Client;
using Cyvovo.Novapoint.Service;
using Novapoint.Service.TaskConnector;

/// <summary>
/// Creates host alignments and breaklines from converted Quadri geometry.
/// </summary>
public interface ITbcAlignmentProvider
{
    /// <summary>
    /// Create a new Breakline
    /// </summary>
    /// <param name="proj">Current project</param>
    /// <param name="hps">The horizontal position</param>
    /// <returns>A breakline with the positions</returns>
    Breakline CreateBreakline(IProject proj, PolySeg hps);

    /// <summary>
    /// Create a new ProfileView/alignment
    /// </summary>
    /// <param name="proj">Current project</param>
    /// <param name="hps">The horizontal position</param>
    /// <param name="PIlist">Location for each intersection point</param>
    /// <param name="radiuslist">The radii between the intersection points</param>
    /// <returns>A ProfileView/alignment with the positions</returns>
    ProfileView CreateAlignment(IProject proj, PolySeg? hps, List<Trimble.Vce.Geometry.Point3D> PIlist, List<double> radiuslist, bool containsParabola);

    /// <summary>
    /// Create a new ProfileView/alignment
    /// </summary>
    /// <param name="proj">Current project</param>
    /// <param name="hps">The horizontal position</param>
    /// <param name="vps">The vertical position</param>
    /// <returns>A ProfileView/alignment with the positions</returns>
    ProfileView CreateAlignment(IProject proj, PolySeg hps, PolySeg vps);

    /// <summary>
    /// Get a Quadri alignment
    /// </summary>
    /// <param name="alignmentTaskGuid">Alignment task GUID</param>
    /// <param name="al">Alignment</param>
    /// <returns>Whether the alignment geometry was retrieved</returns>
    bool GetAlignmentGeometry(Guid alignmentTaskGuid, Novapoint.Service.TaskConnector.Alignment al, out List<HorizontalAlignmentElement> hor, out List<VerticalAlignmentElement> ver, out List<VerticalAlignmentPIElement> verPI, out string name);
}
