/*
 * Processes the graphics of one MicroStation element proxy and returns nothing.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    internal interface IMicroStationElementGraphicsProcessor
    {
        void Process(IElementProxy element);
    }
}
