using System;
using TBCQuadri;
using Trimble.Sdk.UI;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.ForeignCad;

namespace TBCQuadriHost
{
    /// <summary>
    /// Does the host's part for the plug-in: opens a small project, creates the seven commands as
    /// the host creates them (with its client support), and asks each for its licence before it
    /// would run it. The stand-in host holds no licence, so every command is refused.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var project = new Project("Site.vce", "Site");
            var point = Trimble.Vce.Coordinates.Point.CreatePoint(project, "P1");
            point.AddPosition(new Point3D(10, 20, 5));
            var edge = new PolySeg();
            edge.Add(new[] { new Point3D(0, 0, 1), new Point3D(10, 0, 2) });
            var line = project.Add(new PolyLine(edge) { Name = "Edge" });
            var client = new ClientSupport { AssumedProject = project };
            client.Selection.Add(point);
            client.Selection.Add(line);

            IUiCommand[] commands =
            {
                new QuadriSendCmd(client), new QuadriReceiveCmd(client), new QuadriCreateTaskCmd(client),
                new QuadriSelectTaskCmd(client), new QuadriClearTaskCmd(client), new QuadriSettingsCmd(client),
                new QuadriAboutCmd(client),
            };

            var refused = 0;
            foreach (var command in commands)
            {
                if (command.IsLicenseValid())
                {
                    command.Execute(null);
                    continue;
                }

                refused++;
                Console.WriteLine($"{command.Key,-16} {command.Caption}: refused, no valid licence for {string.Join(", ", command.LicenseCodes)}");
            }

            Console.WriteLine($"{refused} of {commands.Length} commands refused by the licence check.");
            return 0;
        }
    }
}
