/*
 * Turns Quadri geometry into TBC project entities. ImportNDAPI_TinSurfacesAsShell merges several
 * TINs into one vertex and face list and adds it as an IFC mesh under the BIM entity of the named
 * task. ImportNDAPI_CurveAsBoundary converts a curve to a PolySeg with the injected converter and
 * passes it to CreateBoundary. GetClassification maps a text to a SurfaceClassification.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Trimble.Vce.Data;
using Trimble.Vce.Data.Construction;
using Trimble.Vce.Data.Construction.IFC;
using Trimble.Vce.Data.Construction.IFC.DataRecords;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.ForeignCad;
using Trimble.Vce.Gem;
using Trimble.Vce.Geometry;
using Trimble.Vce.Interfaces.BIMInterfaces;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;

namespace TBCQuadri
{
  internal partial class TbcSurfaceProvider : ITbcSurfaceProvider
  {
    private readonly IPolySegConverter _polySegConverter;
    private readonly ITaskBimEntityProvider _taskBimEntityProvider;

    public TbcSurfaceProvider(IPolySegConverter polySegConverter, ITaskBimEntityProvider taskBimEntityProvider)
    {
      _polySegConverter = polySegConverter;
      _taskBimEntityProvider = taskBimEntityProvider;
    }

    public Shell3D ImportNDAPI_TinSurfacesAsShell(IProject proj, List<NDAPI_TinSurface> tins, string name, Color color, string classification, uint layerserial, string taskname)
    {
      // Face list in count-then-indices form: two triangles a,b,c and d,e,f are stored as
      // 3,a,b,c,3,d,e,f.
      var triangles = new List<int>();
      var vertexes = new List<Point3D>();
      // Offset of the current TIN's first vertex in the merged vertex list, turning each TIN's
      // local indices into global ones.
      var vIndexNr = 0;
      foreach (var tin in tins)
      {
        for (var i = 0; i < tin.Indexes.Count; i++)
        {
          // A new face starts at every third index, so Indexes is read as consecutive triples.
          if (i % 3 == 0)
          {
            triangles.Add(3);
          }

          // Example: if the first TIN has 4 vertices, index 0 of the second TIN becomes 4.
          triangles.Add(vIndexNr + (int)tin.Indexes[i]);
        }

        vertexes.AddRange(tin.Vertexes.Select(vertex => new Point3D(vertex.X, vertex.Y, vertex.Z)));
        // Set after the vertices are appended, so it equals the vertex count of all earlier TINs.
        vIndexNr = vertexes.Count;
      }

      // Zero origin with unit X and Z axes, so the vertex coordinates are placed without offset.
      var origin = new pVector3(0, 0, 0);
      var x = new pVector3(1, 0, 0);
      var z = new pVector3(0, 0, 1);

      var transf = new pAffineTransform3(origin, x, z);
      var er = new EntityRecord(0, name, string.Empty, Guid.NewGuid(), transf, BimHierarchyType.BuildingElement);
      // The mesh is added as a child of the task's BIM entity, grouping it under that task.
      var taskBimEntity = _taskBimEntityProvider.GetTaskBIMEntity(proj, taskname);
      var entity = taskBimEntity.AddEntity(er).Add<IFCMesh>();

      if (!string.IsNullOrEmpty(name))
      {
        entity.Name = name;
      }

      entity.CreateShell(0, Guid.Empty, vertexes.ToArray(), triangles.ToArray(), Array.Empty<Point3D>(), color.ToArgb());
      // A layer serial of 0 leaves the entity's layer as created.
      if (layerserial != 0)
      {
        entity.Layer = layerserial;
      }

      entity.Color = color.ToArgb();
      return entity;
    }

    private Boundary ImportNDAPI_CurveAsBoundary(IProject proj, NDAPI_Curve line, string name)
    {
      // Stays null for a circle or any other curve type, and CreateBoundary is then called with
      // null.
      PolySeg polySeg = null;
      switch (line)
      {
        case NDAPI_DesignCurve designCurve:
          _polySegConverter.NDAPI_DesignCurve2PolySeg(designCurve, out polySeg, out _);
          break;
        case NDAPI_Polyline polyline:
          _polySegConverter.NDAPI_Polyline2PolySeg(polyline, out polySeg);
          break;
        case NDAPI_LineString lineString:
          _polySegConverter.NDAPI_LineString2PolySeg(lineString, out polySeg);
          break;
        case NDAPI_Circle _:
          break;
      }

      var boundary = CreateBoundary(proj, polySeg);
      // No boundary may be created, so the name is set only when one exists.
      if (boundary != null)
      {
        boundary.Name = name;
      }

      return boundary;
    }

    private SurfaceClassification GetClassification(string classification)
    {
      switch (classification)
      {
        case "AsBuilt":
          return SurfaceClassification.AsBuilt;
        case "Depression":
          return SurfaceClassification.Depression;
        case "DesignedTerrain":
          return SurfaceClassification.DesignedTerrain;
        case "Difference":
          return SurfaceClassification.Difference;
        case "ExistingStrata":
          return SurfaceClassification.ExistingStrata;
        case "MassEarthworkFinished":
          return SurfaceClassification.MassEarthworkFinished;
        case "MassEarthworkPrepped":
          return SurfaceClassification.MassEarthworkPrepped;
        case "OriginalTerrain":
          return SurfaceClassification.OriginalTerrain;
        case "StockPile":
          return SurfaceClassification.StockPile;
        case "Unclassified":
          return SurfaceClassification.Unclassified;
        case "WorkInProgress":
          return SurfaceClassification.WorkInProgress;
        // Matching is case-sensitive; any other text, null included, falls back to Unclassified.
        default:
          return SurfaceClassification.Unclassified;
      }
    }
  }
}
