/*
 * Dialog contract; UnitValidationForm returns true to proceed, false on cancel.
 */
namespace OpenRoadsQuadri
{
    internal interface IUnitValidationForm
    {
        bool? ShowDialog();
    }
}
