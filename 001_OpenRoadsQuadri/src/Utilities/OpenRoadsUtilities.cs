/*
 * Extensions tied to the MicroStation object model: a text identifier for a design element,
 * fitting the active model into the active view, and numbering the ExternalID attribute across a
 * batch of export items.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Entities.Export;

namespace OpenRoadsQuadri.Utilities
{
    internal static class OpenRoadsUtilities
    {
        public static string GetExternalId(this IFeaturizedModelEntityProxy entity)
        {
            return GetExternalId(entity.Element);
        }

        /// <summary>
        /// Joins the file name without its folder, the model id and the element id with colons,
        /// e.g. road.dgn:0:1234.
        /// </summary>
        public static string GetExternalId(this IElementProxy element)
        {
            return Path.GetFileName(element.DgnModel.GetDgnFile().GetFileName()) + ":" + element.DgnModel.GetModelId().ToString() + ":" + element.ElementId.ToString();
        }

        public static void ZoomExtent()
        {
            DRange3d range;
            DgnModel dgnModel = Session.Instance.GetActiveDgnModel();
            dgnModel.GetRange(out range);
            Viewport viewport = Session.GetActiveViewport();
            var info = viewport.GetViewInformation();

            var origin = new DPoint3d(range.High.X - (range.XSize / 2), range.High.Y - (range.YSize / 2), range.High.Z - (range.ZSize / 2));
            double ratioX = range.XSize / info.Delta.X;
            double ratioY = range.YSize / info.Delta.Y;
            // The larger ratio wins, so the axis that overflows the view most sets the zoom: a 200
            // by 50 range in a 100 by 100 view gives ratios 2 and 0.5, so 2.
            double maxRatio = ratioX > ratioY ? ratioX : ratioY;
            viewport.Zoom(origin, maxRatio, true);
        }

        /// <summary>
        /// The first item picks the branch and supplies the ExternalID value; an empty list makes
        /// ElementAt(0) throw, and a first item of neither type changes nothing.
        /// </summary>
        public static void SetExternalIdSeq<T>(this List<T> exportItems)
        {
            int addSeq = 1;
            if (exportItems.ElementAt(0) as ExportFeature != null)
            {
                var item = (exportItems.ElementAt(0) as ExportFeature).Feature.Attributes.Find(x => x.Key == "ExternalID");
                string externalID = item.Value;
                
                // Each item drops the pair holding that exact value and gains a numbered one, so
                // a:0:7 becomes a:0:7:1, a:0:7:2 and so on in list order.
                foreach (T feature in exportItems)
                {
                   (feature as ExportFeature).Feature.Attributes.Remove(new KeyValuePair<string, string>("ExternalID", externalID));
                   (feature as ExportFeature).Feature.Attributes.Add(new KeyValuePair<string, string>("ExternalID", externalID + ":" + addSeq.ToString()));
                    addSeq++;
                }
            }
            else if (exportItems.ElementAt(0) as ExportAlignment != null)
            {
                var item = (exportItems.ElementAt(0) as ExportAlignment).Attributes.Find(x => x.Key == "ExternalID");
                string externalID =item.Value;
                
                foreach (T alignment in exportItems)
                {
                    (alignment as ExportAlignment).Attributes.Remove(new KeyValuePair<string, string>("ExternalID", externalID));
                    (alignment as ExportAlignment).Attributes.Add(new KeyValuePair<string, string>("ExternalID", externalID + ":" + addSeq.ToString()));
                    addSeq++;
                }
            }
        }
    }
}
