/*
 * Wraps a line and adds only a typed backing reference to LinearElementProxy, whose ToProxy
 * factory picks this class for Line inputs.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.LinearGeometry;

    [ExcludeFromCodeCoverage]
    public class LineProxy : LinearElementProxy, ILineProxy
    {
        public Line BackingLine { get; }

        public LineProxy(Line line) : base(line)
        {
            this.BackingLine = line;
        }
    }
}
