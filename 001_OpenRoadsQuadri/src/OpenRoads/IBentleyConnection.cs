/*
 * Disposable connection yielding geometric model proxies, either all of them or the active one.
 */
using System;
using System.Collections.Generic;
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    internal interface IBentleyConnection : IDisposable
    {
        IEnumerable<IGeometricModelProxy> GetAllGeometricModels();
        IGeometricModelProxy GetActiveGeometricModel();
    }
}
