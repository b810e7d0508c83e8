/*
 * Lets callers list a project's levels, each with its serial number and name, through a provider
 * that returns the level container.
 */
using System;
using System.Collections.Generic;

namespace TBCQuadri.Proxies
{
    public interface ILevelProxy
    {
        uint SerialNumber { get; }
        String Name { get; }
    }

    public interface ILevelContainerProxy
    {
        IEnumerable<ILevelProxy> Levels { get; }
    }

    public interface ILevelContainerProvider
    {
        ILevelContainerProxy ProvideLevelContainer(Trimble.Vce.Interfaces.Client.IProject proj);
    }
}
