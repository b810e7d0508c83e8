/*
 * Holds EC property export options: by default expressions stay unevaluated and every property is
 * exported.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    public class ECPropertySettings
    {
        public bool EvaluateECExpressions { get; set; }
        public bool ExportAllECProperties { get; set; } = true;
    }
}
