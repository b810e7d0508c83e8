/*
 * Carries one imported feature with its geometry and display settings: name, layer serial,
 * classification, feature code and color. Only Feature, LayerSerial and Status can change after
 * construction.
 */
using System.Drawing;
using Novapoint.Service.TaskConnector;
using Cyvovo.Novapoint.Service.Geometry;

namespace TBCQuadri
{
  public class GeometryItem
  {
    public Feature Feature { get; set; }
    public GeometryItem(Feature feature, Geometry geometry, string name, uint layerSerial, string classification, string featureCode, Color color)
    {
      Feature = feature;
      Name = name;
      LayerSerial = layerSerial;
      Classification = classification;
      Color = color;
      FeatureCode = featureCode;
      Geometry = geometry;
      Status = false;
    }

    /// <summary>
    /// Starts false in the constructor and is left for callers to set.
    /// </summary>
    public bool Status { get; set; }

    public uint LayerSerial { get; set; }

    public string Name { get; }

    public string Classification { get; }

    public string FeatureCode { get; }

    public Color Color { get; }

    public Geometry Geometry { get; }
  }
}
