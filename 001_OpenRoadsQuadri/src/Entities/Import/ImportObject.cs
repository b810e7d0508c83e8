/*
 * Shared base for import results; it has no members.
 */
namespace OpenRoadsQuadri.Entities.Import
{
    internal abstract class ImportObject
    {
        protected ImportObject()
        {
        }
    }
}
