/*
 * States of an on-demand computed property: pending, done, failed, or not to be computed.
 */
namespace OpenRoadsQuadri
{
    internal enum CalculatedPropertyState
    {
        NotCalculatedYet,
        Calculated,
        FailedToCalculate,
        DoNotCalculate
    }
}
