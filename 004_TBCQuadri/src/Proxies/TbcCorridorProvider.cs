namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Declares the corridor provider contract with no members of its own.
/// </summary>
[ExcludeFromCodeCoverage]
internal class TbcCorridorProvider : ITbcCorridorProvider
{
}
