using System;
using System.IO;
using Bentley.CifNET.GeometryModel.SDK;
using Bentley.CifNET.LinearGeometry;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using Bentley.TerrainModelNET;
using OpenRoadsQuadri;

namespace OpenRoadsQuadriHost
{
    /// <summary>
    /// Does the host's part for the add-in: opens a small design file, loads the add-in with its
    /// key-in table and runs the key-ins read from the input, one a line, printing what each one
    /// raised. The model server is the folder MODEL_SERVER_DIR names.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("Model server: " + (Environment.GetEnvironmentVariable("MODEL_SERVER_DIR") ?? "none (MODEL_SERVER_DIR is unset)"));
            string design = Path.GetFullPath(args.Length > 0 ? args[0] : "road.dgn");
            Session.Instance.OpenDesignFile(Design(design));
            Console.WriteLine("Design file: " + design);

            try
            {
                Session.Instance.LoadAddIn(typeof(ORDQuadriAddIn));
                Console.WriteLine("Add-in loaded.");
            }
            catch (Exception e)
            {
                Console.WriteLine($"Add-in load failed: {e.GetType().Name}: {e.Message}");
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                try
                {
                    Session.Instance.SendKeyin(line);
                    Console.WriteLine("  done");
                }
                catch (Exception e)
                {
                    Console.WriteLine($"  raised {e.GetType().Name}: {e.Message}");
                }
            }
        }

        /// <summary>
        /// One model, 1000 UOR a metre: a line, an arc and a line string on level Road, an
        /// alignment with stationing and a profile, and a terrain surface.
        /// </summary>
        private static DgnFile Design(string path)
        {
            var file = new DgnFile(path);
            DgnModel model = file.CreateModel("Default", true, 1000);
            var template = new LineElement(model, null, default(DSegment3d)) { LevelId = file.AddLevel("Road", 10, 3) };
            new LineElement(model, template, new DSegment3d(new DPoint3d(0, 0, 0), new DPoint3d(10000, 0, 0))).AddToModel();
            new ArcElement(model, template, DEllipse3d.FromCenterRadiusNormal(new DPoint3d(0, 0, 0), 5000, DVector3d.UnitZ)).AddToModel();
            new LineStringElement(model, template, new[] { new DPoint3d(0, 0, 0), new DPoint3d(3000, 4000, 0), new DPoint3d(6000, 0, 0) }).AddToModel();

            var civil = new GeometricModel(model);
            var alignment = new Alignment(civil, "CL", new FeatureDefinition("Alignment\\Centerline"), Line.Create1(new DPoint3d(0, 0), new DPoint3d(100, 0)));
            alignment.AddStationing(0, 1000, false);
            alignment.CreateProfileByProfileElement(new ProfileLine(new DPoint3d(0, 10), new DPoint3d(100, 12)), true, false);
            var dtm = new DTM();
            dtm.AddPoints(new[] { new DPoint3d(0, 0, 1), new DPoint3d(50, 0, 2), new DPoint3d(50, 50, 3), new DPoint3d(0, 50, 4) });
            dtm.Triangulate();
            new TerrainSurface(civil, "Existing", new FeatureDefinition("Terrain\\Existing"), dtm);
            return file;
        }
    }
}
