/*
 * Creates named corridors in a project and reads a feature's alignment id. That id is a nullable
 * Guid, so null is a possible result.
 */
using System;
using TBCQuadri.Proxies;

using Novapoint.Service.TaskConnector;
using Cyvovo.Novapoint.Service.Geometry;
using Trimble.Vce.Interfaces.Client;

namespace TBCQuadri.Utilities
{
    public interface ICorridorUtilities
    {

        ITbcCorridorProxy CreateCorridor(IProject project, string name);

        Guid? GetAlignmentId(Novapoint.Service.TaskConnector.Feature feature);
    }
}
