/*
 * Writes alignment geometry and metadata from imported line and alignment features onto the brep
 * object the feature owns in the model, so it can be read back from the model as a dynamic string
 * property and as user properties. SetDynamicStringProperty formats the geometry through
 * GenerateDynamicString, and SetUDA writes the name, start and length values. Each public method
 * handles a QuadriLine first, then a QuadriAlignment, and does nothing for any other feature type.
 * For alignments, SetUDA must call SetAlignmentStartAndLength before it reads BC_AlignmentStart
 * and BC_AlignmentLength, so that the values it reads are fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tekla.Structures.Model;
using System.Globalization;
using Tekla.Structures;

namespace NovapointConnector
{
    //Tekla 2023
    public static class BC_Interoperability
    {
        public static void SetDynamicStringProperty(QuadriImportedFeature inputTS_ImportedFeature)
        {
            // The `as` cast yields null for non-line features, which sends control to the
            // alignment branch; anything else falls through with no property written.
            QuadriLine casted = inputTS_ImportedFeature as QuadriLine;

            if (casted != null)
            {
                //EXAMPLE
                //GEOM=POINT_LIST; 
                //X1,Y1,Z1, X2,Y2,Z2, X3,Y3,Z3, …Xn,Yn,Zn
                inputTS_ImportedFeature.TeklaItem.InternalBrep.SetDynamicStringProperty("BC_AlignmentGeom", GenerateDynamicString(casted));

            }
            else if (inputTS_ImportedFeature as QuadriAlignment != null)
            {
                // Both branches write the same property key, so a feature only ever carries the
                // geometry string of its own kind.
                inputTS_ImportedFeature.TeklaItem.InternalBrep.SetDynamicStringProperty("BC_AlignmentGeom", GenerateDynamicString((QuadriAlignment)inputTS_ImportedFeature));
            }
        }

        /// <summary>
        /// Picks the format by runtime type and returns an empty string for any other feature type.
        /// Every number uses the invariant culture, so the decimal separator is always '.',
        /// whatever the machine's locale.
        /// </summary>
        private static string GenerateDynamicString(QuadriImportedFeature inputfeature)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (inputfeature as QuadriLine != null)
            {
                QuadriLine line = (QuadriLine)inputfeature;

                sb.Append("GEOM=POINT_LIST;");

                foreach (Tekla.Structures.Geometry3d.Point p in line.ConvertedLineVertices)
                {
                    // Each vertex becomes "X,Y,Z," with five decimals, and the last one also keeps
                    // its trailing comma; the point (1,2,3) gives
                    // "GEOM=POINT_LIST;1.00000,2.00000,3.00000,".
                    sb.AppendFormat("{0},{1},{2},", p.X.ToString("F5", CultureInfo.InvariantCulture), p.Y.ToString("F5", CultureInfo.InvariantCulture), p.Z.ToString("F5", CultureInfo.InvariantCulture));
                }
            }
            else if (inputfeature as QuadriAlignment != null)
            {
                QuadriAlignment align = (QuadriAlignment)inputfeature;

                // ChordHeight is multiplied by 1000 and written with one decimal, so 0.05 becomes
                // "ARROW_HEIGHT=50.0".
                sb.Append("GEOM=POINTCHAINAGE_LIST, ARROW_HEIGHT=" + (align.ChordHeight * 1000.0).ToString("F1", CultureInfo.InvariantCulture) + ";");

                foreach (KeyValuePair<double, Tekla.Structures.Geometry3d.Point> item in align.ChainagePointPairList)
                {
                    // Each entry is written as X,Y,Z and then the chainage key times 1000, in the
                    // list's enumeration order; a key of 0.25 is written as 250.00000.
                    sb.AppendFormat("{0},{1},{2},{3},", item.Value.X.ToString("F5", CultureInfo.InvariantCulture), item.Value.Y.ToString("F5", CultureInfo.InvariantCulture), item.Value.Z.ToString("F5", CultureInfo.InvariantCulture), (item.Key * 1000.0).ToString("F5", CultureInfo.InvariantCulture));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes the name, length and start user properties. The alignment branch takes all three
        /// values from the alignment object, while the line branch computes its length here.
        /// </summary>
        public static void SetUDA(QuadriImportedFeature inputTS_ImportedFeature)
        {
            QuadriLine casted = inputTS_ImportedFeature as QuadriLine;

            if (casted != null)
            {
                inputTS_ImportedFeature.TeklaItem.InternalBrep.SetUserProperty("BC_AlignmentName", casted.TS_Feature.NTCFeatureName);
                double tempLength = inputTS_ImportedFeature.GenerateRoadLineLength(casted);
                // Divides the computed length by 1000 and rounds it to two decimals, so 123456
                // becomes 123.46.
                tempLength = Math.Round((tempLength / 1000.0), 2);
                inputTS_ImportedFeature.TeklaItem.InternalBrep.SetUserProperty("BC_AlignmentLength", tempLength);
                // Lines have no chainage of their own, so their start is always written as zero.
                inputTS_ImportedFeature.TeklaItem.InternalBrep.SetUserProperty("BC_AlignmentStart", 0.0);
            }
            else if (inputTS_ImportedFeature as QuadriAlignment != null)
            {
                QuadriAlignment alignmentCasted = inputTS_ImportedFeature as QuadriAlignment;

                // Must run before the two reads below, because it fills BC_AlignmentStart and
                // BC_AlignmentLength on the alignment object.
                alignmentCasted.SetAlignmentStartAndLength();

                inputTS_ImportedFeature.TeklaItem.InternalBrep.SetUserProperty("BC_AlignmentName", alignmentCasted.AlignmentName);
                inputTS_ImportedFeature.TeklaItem.InternalBrep.SetUserProperty("BC_AlignmentStart", alignmentCasted.BC_AlignmentStart);
                inputTS_ImportedFeature.TeklaItem.InternalBrep.SetUserProperty("BC_AlignmentLength", alignmentCasted.BC_AlignmentLength);
            }
        }
    }
}
