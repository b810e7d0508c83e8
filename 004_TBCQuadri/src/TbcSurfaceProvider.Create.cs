using System.Collections.Generic;
using System.Drawing;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Data.Construction;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Gem;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;

namespace TBCQuadri
{
  internal partial class TbcSurfaceProvider
  {
    /// <summary>
    /// Merges all TINs into one surface. Each TIN's indexes are local to its own vertex list, so
    /// they are shifted by the count of vertexes already added from earlier TINs. The outer ring
    /// of a TIN's boundary becomes a boundary of the surface, and the breaklines are kept on it.
    /// </summary>
    public Model3D ImportNDAPI_TinSurfaces(IProject proj, List<NDAPI_TinSurface> tins, string name, Color color, string classification, IList<ISnapIn> breaklines)
    {
      var model = ((Project)proj).Add(new Model3D { Name = name, Color = color, Classification = GetClassification(classification) });
      foreach (var tin in tins)
      {
        var vIndexNr = model.NumberOfVertices;
        foreach (var vertex in tin.Vertexes)
        {
          model.AddVertex(new Point3D(vertex.X, vertex.Y, vertex.Z));
        }

        // Every three indexes make one triangle; an incomplete last triple is dropped.
        for (var i = 0; i + 2 < tin.Indexes.Count; i += 3)
        {
          model.AddTriangle(vIndexNr + (int)tin.Indexes[i], vIndexNr + (int)tin.Indexes[i + 1], vIndexNr + (int)tin.Indexes[i + 2]);
        }

        if (tin.Boundary?.OuterRing != null)
        {
          var boundary = ImportNDAPI_CurveAsBoundary(proj, tin.Boundary.OuterRing, name);
          if (boundary != null)
          {
            model.Boundaries.Add(boundary.SerialNumber);
          }
        }
      }

      // Multi-geometries pass null: they have no breaklines.
      if (breaklines != null)
      {
        foreach (var breakline in breaklines)
        {
          model.Breaklines.Add(breakline.SerialNumber);
        }
      }

      return model;
    }

    /// <summary>
    /// Adds a boundary along the polyseg to the project; a null polyseg gives no boundary.
    /// </summary>
    private Boundary CreateBoundary(IProject proj, PolySeg polySeg)
    {
      if (polySeg == null)
      {
        return null;
      }

      return ((Project)proj).Add(new Boundary(polySeg));
    }
  }
}
