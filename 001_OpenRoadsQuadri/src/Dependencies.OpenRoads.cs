/*
 * Builds the Autofac registrations for the add-in. Configure first copies every entry of the
 * shared connector UI dependency list into the builder, translating its registration kind. It then
 * registers the add-in object itself, followed by the logging, OpenRoads geometry, MicroStation,
 * Quadri and form types. Nearly all services live per lifetime scope, while the forms get a fresh
 * instance on each resolve. The add-in resolves straight from the root container, so a
 * per-lifetime-scope service resolved there is created once and reused for the container's life.
 */
using Autofac;

namespace OpenRoadsQuadri
{
    using System.Diagnostics.CodeAnalysis;
    using OpenRoads;
    using OpenRoads.Proxies;
    using Persistence;
    using Quadri;
    using Trimble.Quadri.ConnectorCommon.Logging;
    using UI;
    using Utilities;
    using Utilities.Proxies;
    using Logger = Logging.Log4NetLogger;

    /// <summary>
    /// Holds only registration code and keeps no state. Configure has to run on a builder before
    /// Build, because registrations added afterwards do not reach that container.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class Dependencies
    {
        /// <summary>
        /// ordQuadriInstance is registered as-is and becomes the one IORDQuadri every consumer
        /// receives. Autofac uses the last registration by default, so a service registered below
        /// that also appears in the shared list takes precedence when a single instance is
        /// resolved.
        /// </summary>
        public static void Configure(ContainerBuilder builder, IORDQuadri ordQuadriInstance)
        {
            foreach (var dependency in new Trimble.Quadri.ConnectorCommon.UI.Dependencies().List)
            {
                // A registration kind outside the three handled cases falls through the switch,
                // and that entry is silently skipped.
                switch (dependency.Registration)
                {
                    // Singleton entries map to one instance per lifetime scope, which from the
                    // root container means one shared object.
                    case Trimble.Quadri.ConnectorCommon.UI.RegistrationType.Singleton:
                        builder.RegisterType(dependency.Implementation).As(dependency.Service)
                            .InstancePerLifetimeScope();
                        break;
                    case Trimble.Quadri.ConnectorCommon.UI.RegistrationType.Transient:
                        builder.RegisterType(dependency.Implementation).As(dependency.Service)
                            .InstancePerDependency();
                        break;
                    case Trimble.Quadri.ConnectorCommon.UI.RegistrationType.Instance:
                        // The object is created here, while the builder is being filled, through
                        // Activator.CreateInstance. The implementation therefore needs a public
                        // parameterless constructor and receives no injected dependencies.
                        builder.RegisterInstance(System.Activator.CreateInstance(dependency.Implementation))
                            .As(dependency.Service).SingleInstance();
                        break;
                }
            }

            // Registering the existing add-in object lets any type take IORDQuadri in its
            // constructor; Autofac neither creates nor replaces it.
            builder.RegisterInstance(ordQuadriInstance).As<IORDQuadri>().SingleInstance();
            builder.RegisterType<Logger>().As<ILogger>().InstancePerLifetimeScope();
            builder.RegisterType<FileProxy>().As<IFileProxy>().InstancePerLifetimeScope();
            
            builder.RegisterType<SettingsHandler>().As<ISettingsHandler>().InstancePerLifetimeScope();
            builder.RegisterType<SelectionHandler>().As<ISelectionHandler>().InstancePerLifetimeScope();
            builder.RegisterType<Conversion>().As<Conversion>().InstancePerLifetimeScope();
            builder.RegisterType<MeshElementProvider>().As<IMeshElementProvider>().InstancePerLifetimeScope();
            builder.RegisterType<MeshSurfaceAttributesProvider>().As<IMeshSurfaceAttributesProvider>()
                .InstancePerLifetimeScope();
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
            // Settable properties are filled after construction, and circular references between
            // this processor and the types it needs are allowed. Such properties can therefore
            // still be unset while constructors run.
            builder.RegisterType<MicroStationElementGraphicsProcessor>().As<IMicroStationElementGraphicsProcessor>()
                .InstancePerLifetimeScope().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);
            builder.RegisterType<GeometryConversionProcessor>().As<IGeometryConversionProcessor>()
                .InstancePerLifetimeScope();
            builder.RegisterType<DgnECManagerProxy>().As<IDgnECManagerProxy>().InstancePerLifetimeScope();
            builder.RegisterType<EntityAttributesProvider>().As<IEntityAttributesProvider>()
                .InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsAlignment>().As<OpenRoadsAlignment>().InstancePerLifetimeScope();
            builder.RegisterType<SelectionSetManagerProxy>().As<ISelectionSetManagerProxy>().InstancePerLifetimeScope();
            builder.RegisterType<SessionProxy>().As<ISessionProxy>().InstancePerLifetimeScope();
            builder.RegisterType<BentleyConnectionProvider>().As<IBentleyConnectionProvider>().InstancePerLifetimeScope();
            builder.RegisterType<MicroStationCommunication>().As<IMicroStationCommunication>().InstancePerLifetimeScope();
            builder.RegisterType<OpenRoadsCommunication>().As<IOpenRoadsCommunication>().InstancePerLifetimeScope();

            builder.RegisterType<QuadriAlignment>().As<QuadriAlignment>().InstancePerLifetimeScope();
            builder.RegisterType<QuadriSurface>().As<QuadriSurface>().InstancePerLifetimeScope();
            builder.RegisterType<QuadriCommunication>().As<IQuadriCommunication>().InstancePerLifetimeScope();
            
            builder.RegisterType<MessageBox>().As<IMessageBox>().InstancePerLifetimeScope();
            // The three forms are registered per dependency, so each resolve yields a new form
            // instead of a shared one.
            builder.RegisterType<AboutForm>().As<IAboutForm>().InstancePerDependency();
            builder.RegisterType<PickObjectsForm>().As<IPickObjectsForm>().InstancePerDependency();
            builder.RegisterType<SettingsForm>().As<ISettingsForm>().InstancePerDependency();
            
            // QuadriConnector, like Conversion and the alignment and surface classes, is
            // registered under its own type only, so it must be requested by the concrete class.
            builder.RegisterType<QuadriConnector>().As<QuadriConnector>().InstancePerLifetimeScope();
        }
    }
}
