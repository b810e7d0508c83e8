using System.Reflection;

[assembly: AssemblyTitle("Quadri Connector for OpenRoads Designer")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("OpenRoadsQuadri.Tests")]
