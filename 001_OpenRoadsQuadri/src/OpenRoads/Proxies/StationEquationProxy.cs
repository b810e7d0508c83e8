/*
 * Wraps a station equation and exposes its name, distance along, and the station that distance is
 * equated to.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.GeometryModel.SDK;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class StationEquationProxy : ModelEntityProxy, IStationEquationProxy
    {
        public StationEquation BackingStationEquation { get; }

        public string Name => BackingStationEquation.Name;

        /// <summary>
        /// Read live from the wrapped equation, like the other two values.
        /// </summary>
        public double DistanceAlong => BackingStationEquation.DistanceAlong;

        public double EquivalentStation => BackingStationEquation.EquivalentStation;

        public StationEquationProxy(StationEquation equation) : base(equation)
        {
            BackingStationEquation = equation;
        }
    }
}
