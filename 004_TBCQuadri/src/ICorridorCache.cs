/*
 * Declares a cache that stores the corridor built for an alignment and later looks that corridor
 * up again by its Quadri feature.
 */
namespace TBCQuadri;

using System;
using TBCQuadri.Proxies;
using Trimble.Vce.Alignment;
using Trimble.Vce.Interfaces.Client;

public interface ICorridorCache
{
    void AddCorridor(IProject project, Guid alignmentGuid, ProfileView alignment, Novapoint.Service.TaskConnector.Feature feature);
    ITbcCorridorProxy? GetCorridor(Novapoint.Service.TaskConnector.Feature feature);
}
