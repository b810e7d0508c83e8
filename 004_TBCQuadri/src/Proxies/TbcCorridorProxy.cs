/*
 * Wraps a host corridor and forwards its name, alignment serial number, templates and reference
 * lists to the backing corridor.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Corridor;

[ExcludeFromCodeCoverage]
internal class TbcCorridorProxy(Trimble.Vce.Corridor.Corridor backingCorridor) : ITbcCorridorProxy
{
    public string Name
    {
        get => BackingCorridor.Name;
        set => BackingCorridor.Name = value;
    }

    public uint AlignmentSerialNumber
    {
        get => BackingCorridor.AlignmentSerialNumber;
        set => BackingCorridor.AlignmentSerialNumber = value;
    }

    /// <summary>
    /// Exposes the wrapped host corridor so callers can reach members this proxy does not forward.
    /// </summary>
    public Trimble.Vce.Corridor.Corridor BackingCorridor { get; } = backingCorridor;

    public void AddTemplate(string name, double stationDistance)
    {
        BackingCorridor.AddTemplate(name, stationDistance);
    }

    /// <summary>
    /// Reference surfaces and reference lines are recorded by serial number rather than by object
    /// reference; each call appends one serial number to the matching list on the backing corridor.
    /// </summary>
    public void AddReferenceSurface(uint serialNumber)
    {
        BackingCorridor.ReferenceSurfaces.Add(serialNumber);
    }

    public void AddReferenceLine(uint serialNumber)
    {
        BackingCorridor.ReferenceLines.Add(serialNumber);
    }
}
