using System;
using System.IO;
using Autofac;
using Bentley.CifNET.GeometryModel.SDK;
using Bentley.CifNET.LinearGeometry;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.DgnPlatformNET.Elements;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using Bentley.TerrainModelNET;
using OpenRoadsQuadri.OpenRoads;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Persistence;
using OpenRoadsQuadri.Quadri;
using OpenRoadsQuadri.Utilities;
using OpenRoadsQuadri.Utilities.Proxies;
using Trimble.Quadri.ConnectorCommon.Logging;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Xunit;

namespace OpenRoadsQuadri.Tests
{
    /// <summary>
    /// Test classes marked [Collection("ModelServer")] belong to one xUnit collection, so their
    /// tests run one after another. This matters because every test rewrites the same process-wide
    /// environment variables.
    /// </summary>
    [CollectionDefinition("ModelServer")]
    public class ModelServerCollection
    {
    }

    /// <summary>
    /// A fresh model server and a design file open in the host for each test, and a container
    /// that repeats Dependencies.Configure's registrations less the windows, which need WPF: the
    /// tests put plain forms in their place.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        /// <summary>
        /// The Guid in "N" format is 32 hex digits, so each test instance, and xUnit makes one per
        /// test, gets a directory of its own. Dispose deletes it recursively.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "ord-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Built at the end of the constructor and disposed first in Dispose.
        /// </summary>
        protected readonly IContainer Container;
        /// <summary>
        /// Set by OpenDesign. The tests read elements from this model and its id.
        /// </summary>
        protected DgnModel Model;
        protected LevelId Road;
        protected Alignment Centerline;

        protected HostTest()
        {
            // The server directory exists before the variable names it. XDG_DATA_HOME points at an
            // appdata path that is not created here. Dispose resets only MODEL_SERVER_DIR, so
            // XDG_DATA_HOME keeps this test's path until the next constructor sets it again.
            Directory.CreateDirectory(Path.Combine(Dir, "server"));
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", Path.Combine(Dir, "server"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Dir, "appdata"));
            OpenDesign();
            var builder = new ContainerBuilder();
            // Services registered per lifetime scope are shared by everything resolved from the
            // root Container within one test. Progress and Forms are per dependency, so each
            // resolve builds a new one.
            builder.RegisterType<QuadriVersionProvider>().As<IQuadriVersionProvider>().InstancePerLifetimeScope();
            builder.RegisterType<Progress>().As<IProgress>().InstancePerDependency();
            // A single Forms type answers the progress, settings and about interfaces, with a new
            // instance for each resolve.
            builder.RegisterType<Forms>().As<IProgressForm>().As<OpenRoadsQuadri.UI.ISettingsForm>().As<OpenRoadsQuadri.UI.IAboutForm>().InstancePerDependency();
            builder.RegisterType<Logging.Log4NetLogger>().As<ILogger>().InstancePerLifetimeScope();
            builder.RegisterType<FileProxy>().As<IFileProxy>().InstancePerLifetimeScope();
            builder.RegisterType<SettingsHandler>().As<ISettingsHandler>().InstancePerLifetimeScope();
            builder.RegisterType<SelectionHandler>().As<ISelectionHandler>().InstancePerLifetimeScope();
            builder.RegisterType<Conversion>().As<Conversion>().InstancePerLifetimeScope();
            builder.RegisterType<MeshElementProvider>().As<IMeshElementProvider>().InstancePerLifetimeScope();
            builder.RegisterType<MeshSurfaceAttributesProvider>().As<IMeshSurfaceAttributesProvider>().InstancePerLifetimeScope();
            builder.RegisterType<UtilityProxy>().As<IUtilityProxy>().InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsCorridor>().As<IOpenRoadsCorridor>().InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsSurface>().As<IOpenRoadsSurface>().InstancePerLifetimeScope();
            builder.RegisterType<DTransform3dProvider>().As<IDTransform3dProvider>().InstancePerLifetimeScope();
            builder.RegisterType<DEllipse3dProvider>().As<IDEllipse3dProvider>().InstancePerLifetimeScope();
            builder.RegisterType<CurveVectorProvider>().As<ICurveVectorProvider>().InstancePerLifetimeScope();
            builder.RegisterType<DVector3dProvider>().As<IDVector3dProvider>().InstancePerLifetimeScope();
            builder.RegisterType<DMatrix3dProvider>().As<IDMatrix3dProvider>().InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsPoint>().As<IOpenRoadsPoint>().InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsCurve>().As<IOpenRoadsCurve>().InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsCurveVector>().As<IOpenRoadsCurveVector>().InstancePerLifetimeScope();
            builder.RegisterType<MatrixOperations>().As<IMatrixOperations>().InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsExtrusionSolid>().As<IOpenRoadsExtrusionSolid>().InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsSolid>().As<IOpenRoadsSolid>().InstancePerLifetimeScope();
            // This processor's dependencies are set through properties after construction, with
            // circular references allowed, so services that depend on each other in a loop can
            // still be resolved.
            builder.RegisterType<MicroStationElementGraphicsProcessor>().As<IMicroStationElementGraphicsProcessor>()
                .InstancePerLifetimeScope().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);
            builder.RegisterType<GeometryConversionProcessor>().As<IGeometryConversionProcessor>().InstancePerLifetimeScope();
            builder.RegisterType<DgnECManagerProxy>().As<IDgnECManagerProxy>().InstancePerLifetimeScope();
            builder.RegisterType<EntityAttributesProvider>().As<IEntityAttributesProvider>().InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsAlignment>().As<OpenRoadsAlignment>().InstancePerLifetimeScope();
            builder.RegisterType<SelectionSetManagerProxy>().As<ISelectionSetManagerProxy>().InstancePerLifetimeScope();
            builder.RegisterType<SessionProxy>().As<ISessionProxy>().InstancePerLifetimeScope();
            builder.RegisterType<BentleyConnectionProvider>().As<IBentleyConnectionProvider>().InstancePerLifetimeScope();
            builder.RegisterType<MicroStationCommunication>().As<IMicroStationCommunication>().InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsCommunication>().As<IOpenRoadsCommunication>().InstancePerLifetimeScope();
            builder.RegisterType<QuadriAlignment>().As<QuadriAlignment>().InstancePerLifetimeScope();
            builder.RegisterType<QuadriSurface>().As<QuadriSurface>().InstancePerLifetimeScope();
            builder.RegisterType<QuadriCommunication>().As<IQuadriCommunication>().InstancePerLifetimeScope();
            builder.RegisterType<Trimble.Quadri.ConnectorCommon.UI.Utilities.WindowsUtilities>().As<Trimble.Quadri.ConnectorCommon.UI.Utilities.IWindowsUtilities>().InstancePerLifetimeScope();
            // The message box names WPF types in its signatures, so it can't even be loaded.
            builder.RegisterType<QuadriConnector>().As<QuadriConnector>().InstancePerLifetimeScope()
                .WithParameter(new TypedParameter(typeof(OpenRoadsQuadri.UI.IMessageBox), null));
            Container = builder.Build();
        }

        /// <summary>
        /// road.dgn, 1000 UOR a metre: a line, an arc and a line string on level Road (the line with
        /// an EC instance), an alignment with stationing and a profile, a terrain surface, and a
        /// corridor along the alignment with its top surface.
        /// </summary>
        private void OpenDesign()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "design"));
            var file = new DgnFile(Path.Combine(Dir, "design", "road.dgn"));
            // The last argument is the 1000 UOR a metre, so the graphic coordinates below are in
            // thousandths of a metre.
            Model = file.CreateModel("Default", true, 1000);
            Road = file.AddLevel("Road", 10, 3);
            // The template is never added to the model. It only carries LevelId, and the elements
            // below are built from it.
            var template = new LineElement(Model, null, default(DSegment3d)) { LevelId = Road };
            // 10000 UOR is 10 m. The send test expects X values 0 and 10 for this line.
            var line = new LineElement(Model, template, new DSegment3d(new DPoint3d(0, 0, 0), new DPoint3d(10000, 0, 0)));
            line.AddToModel();
            var pipe = new ECProperty("Material", "Material");
            // The Pipe class with Material "Concrete" is what the send test reads back as the
            // line's __ECPROP__:Pipe\Material attribute.
            DgnECManager.Manager.AddElementInstance(line, new DgnECInstance(new ECClass("Pipe", null, new[] { pipe }),
                new[] { new ECPropertyValue(pipe, new ECPrimitiveType("string"), "Concrete") }), false);
            // A full circle of radius 5000 UOR, which the send test expects as a circle of radius
            // 5.
            new ArcElement(Model, template, DEllipse3d.FromCenterRadiusNormal(new DPoint3d(0, 0, 0), 5000, DVector3d.UnitZ)).AddToModel();
            // The middle vertex (3000, 4000) is what the send test expects back as (3, 4).
            new LineStringElement(Model, template, new[] { new DPoint3d(0, 0, 0), new DPoint3d(3000, 4000, 0), new DPoint3d(6000, 0, 0) }).AddToModel();

            var civil = new GeometricModel(Model);
            // The civil geometry is given in metres, not UOR: a 100 m straight centerline.
            var alignment = Centerline = new Alignment(civil, "CL", new FeatureDefinition("Alignment\\Centerline"),
                Line.Create1(new DPoint3d(0, 0), new DPoint3d(100, 0)));
            // The receive test expects a start station of 1000 on the alignment it brings back.
            alignment.AddStationing(0, 1000, false);
            // The profile rises from 10 to 12 over the alignment's 100 m. The send test expects
            // exactly these two elevations.
            alignment.CreateProfileByProfileElement(new ProfileLine(new DPoint3d(0, 10), new DPoint3d(100, 12)), true, false);
            var dtm = new DTM();
            // Four points, which the send test expects back as four TIN vertices.
            dtm.AddPoints(new[] { new DPoint3d(0, 0, 1), new DPoint3d(50, 0, 2), new DPoint3d(50, 50, 3), new DPoint3d(0, 50, 4) });
            dtm.Triangulate();
            new TerrainSurface(civil, "Existing", new FeatureDefinition("Terrain\\Existing"), dtm);
            var corridor = new Corridor(civil, "Main", alignment) { DesignStage = "Final" };
            var top = new PolyfaceHeader();
            // The quad spans 0 to 100000 UOR along X and −5000 to 5000 across it, rising from
            // 10000 to 12000 in Z.
            top.Point.AddRange(new[] { new DPoint3d(0, -5000, 10000), new DPoint3d(100000, -5000, 12000), new DPoint3d(100000, 5000, 12000), new DPoint3d(0, 5000, 10000) });
            // One face over the four points, given as one-based indices ended by 0.
            top.PointIndex.AddRange(new[] { 1, 2, 3, 4, 0 });
            corridor.AddCorridorSurface(new CorridorSurface(civil, "Top", new FeatureDefinition("Corridor\\Top"), top) { Type = "Top" });
            // The file is opened in the session only after it holds everything above. The
            // connector reaches it through Session.Instance.
            Session.Instance.OpenDesignFile(file);
        }

        public void Dispose()
        {
            // Disposing the container first releases its disposable services before the directory
            // is deleted recursively.
            Container.Dispose();
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", null);
            Directory.Delete(Dir, true);
        }

        /// <summary>The progress, settings and about windows: shown, they do what OK does.</summary>
        internal class Forms : IProgressForm, OpenRoadsQuadri.UI.ISettingsForm, OpenRoadsQuadri.UI.IAboutForm
        {
            /// <summary>
            /// Stands for the user's edits in the settings form. It is static, so a test that
            /// replaces it must put the identity back, or later tests see the edits.
            /// </summary>
            public static Func<QuadriConnectorSettings, QuadriConnectorSettings> Edit = s => s;
            /// <summary>
            /// Static so that a test can read the about model after the connector's form instance
            /// is gone.
            /// </summary>
            public static OpenRoadsQuadri.UI.Models.AboutModel About;

            public Forms(QuadriConnectorSettings settings = null, OpenRoadsQuadri.UI.Models.AboutModel about = null)
            {
                // With no settings, Settings stays null. Otherwise Edit receives settings.Clone(),
                // not the instance it was given.
                Settings = settings == null ? null : Edit((QuadriConnectorSettings)settings.Clone());
                // A null about argument keeps the earlier value, so a Forms resolved as a progress
                // or settings window doesn't erase what an about window stored.
                About = about ?? About;
            }

            public QuadriConnectorSettings Settings { get; }

            public void Show()
            {
            }

            public void Close()
            {
            }

            /// <summary>
            /// Returning true stands in for the user pressing OK.
            /// </summary>
            public bool? ShowDialog() => true;
        }
    }
}
