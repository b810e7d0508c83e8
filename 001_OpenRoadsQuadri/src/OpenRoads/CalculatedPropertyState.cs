namespace OpenRoadsQuadri
{
    /// <summary>
    /// Tracks a lazily computed property; DoNotCalculate means it is never attempted.
    /// </summary>
    internal enum CalculatedPropertyState
    {
        NotCalculatedYet = 0,
        Calculated = 2,
        FailedToCalculate = 3,
        DoNotCalculate = 1
    }
}
