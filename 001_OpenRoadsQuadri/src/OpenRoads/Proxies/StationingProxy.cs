/*
 * Wraps an element's stationing and exposes its start station, distance along, and station
 * equations as proxies.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Bentley.CifNET.GeometryModel.SDK;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class StationingProxy : ModelEntityProxy, IStationingProxy
    {
        public Stationing BackingStationing { get; }

        public double DistanceAlong => BackingStationing.DistanceAlong;

        public double StartStation => BackingStationing.StartStation;

        /// <summary>
        /// Lazily projected, so each enumeration makes new StationEquationProxy objects over the
        /// current equations.
        /// </summary>
        public IEnumerable<IStationEquationProxy> StationEquations => BackingStationing.StationEquations.Select((equation) => new StationEquationProxy(equation));

        public StationingProxy(Stationing stationing) : base(stationing)
        {
            BackingStationing = stationing;
        }
    }
}
