/*
 * Orders features for output by clipping mode and geometry type. The constructor sorts the input
 * into reference-link, polygon and no-clipping lists keyed by the underlying feature id. It then
 * builds FinalOutputFeatures in one pass: reference-link lines, then polygon regions, bounded
 * solids and extrusions, then polygon lines, then no-clipping features. A polygon line or
 * no-clipping feature is left out when a feature with its id is already in the output, and
 * features matching none of these cases are dropped.
 */
using System.Collections.Generic;

using System.Linq;

using Task =
  Novapoint.Service.TaskConnector.Task;

namespace NovapointConnector
{
  public class FeaturePrioritizer
  {
    /// <summary>
    /// Gets the final output features.
    /// </summary>
    /// <value>The final output features.</value>
    public List<QuadriFeature> FinalOutputFeatures { get; private set; }

    /// <summary>
    /// The temporary output features.
    /// </summary>
    private List<KeyValuePair<int, QuadriFeature>> TempOutputFeatures = new List<KeyValuePair<int, QuadriFeature>>();

    /// <summary>
    /// The input features.
    /// </summary>
    private List<QuadriFeature> inputFeatures = new List<QuadriFeature>();

    /// <summary>
    /// The no clipping features.
    /// </summary>
    private List<KeyValuePair<int, QuadriFeature>> NoClippingFeatures = new List<KeyValuePair<int, QuadriFeature>>();

    /// <summary>
    /// The reference link features.
    /// </summary>
    private List<KeyValuePair<int, QuadriFeature>> RefLinkFeatures = new List<KeyValuePair<int, QuadriFeature>>();

    /// <summary>
    /// The polygon features.
    /// </summary>
    private List<KeyValuePair<int, QuadriFeature>> PolygonFeatures = new List<KeyValuePair<int, QuadriFeature>>();

    /// <summary>
    /// Initializes a new instance of the <see cref="FeaturePrioritizer"/> class.
    /// </summary>
    /// <param name="inputList">The input list.</param>
    public FeaturePrioritizer(List<QuadriFeature> inputList)
    {
      foreach (QuadriFeature feature in inputList)
      {
        // Features whose clipping mode is none of these three are not kept and never reach the
        // output.
        switch (feature.ClippingMode)
        {
          // no clipping
          case Task.ClippingMode.NO_CLIPPING:
            // The id key, not the object, drives the duplicate checks in SortInput.
            this.NoClippingFeatures.Add(new KeyValuePair<int, QuadriFeature>(feature.NTCFeature.Id, feature));
            break;

          // ref lin
          case Task.ClippingMode.REF_LINK:
            this.RefLinkFeatures.Add(new KeyValuePair<int, QuadriFeature>(feature.NTCFeature.Id, feature));
            break;

          // polygon
          case Task.ClippingMode.POLYGON:
            this.PolygonFeatures.Add(new KeyValuePair<int, QuadriFeature>(feature.NTCFeature.Id, feature));
            break;
        }
      }

      this.SortInput();
    }

    /// <summary>
    /// Sorts the input.
    /// </summary>
    private void SortInput()
    {
      foreach (KeyValuePair<int, QuadriFeature> item in this.RefLinkFeatures)
      {
        // Reference-link features of any other type are dropped.
        if (item.Value.QuadriType == QuadriType.LINE)
        {
          this.TempOutputFeatures.Add(item);
        }
      }

      List<KeyValuePair<int, QuadriFeature>> polygonLines = new List<KeyValuePair<int, QuadriFeature>>();

      foreach (KeyValuePair<int, QuadriFeature> item in this.PolygonFeatures)
      {
        if (item.Value.QuadriType == QuadriType.REGION
           || item.Value.QuadriType == QuadriType.BOUNDEDSOLID
           || item.Value.QuadriType == QuadriType.EXTRUSION)
        {
          this.TempOutputFeatures.Add(item);
        }

        // A line is held back so its id can be checked against everything placed above it before
        // it is added.
        if (item.Value.QuadriType == QuadriType.LINE)
        {
          polygonLines.Add(item);
        }
      }

      List<int> listofids = new List<int>();

      foreach (KeyValuePair<int, QuadriFeature> polygonLine in polygonLines)
      {
        // TempOutputFeatures does not grow in this loop, so polygon lines are checked only against
        // reference-link lines and polygon solids. Several polygon lines sharing one id are all
        // kept.
        bool anyExists = TempOutputFeatures.Any(o => o.Key == polygonLine.Key);
        bool alreadyListed = listofids.Any(o => o == polygonLine.Key);

        if (!anyExists && !alreadyListed)
        {
          listofids.Add(polygonLine.Key);
        }
      }

      // Entries sharing an id are emitted together, in order of that id's first appearance:
      // polygon lines with ids 7, 3, 7 come out as 7, 7, 3.
      foreach (int id in listofids)
      {
        foreach (KeyValuePair<int, QuadriFeature> keyValuePair in polygonLines
          .FindAll(o => o.Key == id))
        {
          this.TempOutputFeatures.Add(keyValuePair);
        }
      }

      List<int> listofNOids = new List<int>();

      foreach (KeyValuePair<int, QuadriFeature> noClipPair in this.NoClippingFeatures)
      {
        // Here the check also sees the polygon lines just added, so a no-clipping feature with id
        // 7 is dropped if any kept feature already has id 7, whatever its type.
        bool anyExists = TempOutputFeatures.Any(o => o.Key == noClipPair.Key);
        bool alreadyListed = listofNOids.Any(o => o == noClipPair.Key);

        if (!anyExists && !alreadyListed)
        {
          listofNOids.Add(noClipPair.Key);
        }
      }

      foreach (int id in listofNOids)
      {
        foreach (KeyValuePair<int, QuadriFeature> keyValuePair in NoClippingFeatures
          .FindAll(o => o.Key == id))
        {
          this.TempOutputFeatures.Add(keyValuePair);
        }
      }

      // The output keeps the order built above, without the id keys.
      this.FinalOutputFeatures = new List<QuadriFeature>();

      foreach (KeyValuePair<int, QuadriFeature> keyValue in this.TempOutputFeatures)
      {
        this.FinalOutputFeatures.Add(keyValue.Value);
      }
    }
  }
}
