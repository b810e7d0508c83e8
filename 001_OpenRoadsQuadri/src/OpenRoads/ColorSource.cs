/*
 * Where an element's color comes from: the element, its level or its cell.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    public enum ColorSource
    {
        Element = 0,
        ByLevel = 1,
        ByCell = 2,
    }
}
