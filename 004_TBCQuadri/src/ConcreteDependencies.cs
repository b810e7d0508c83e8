/*
 * Registers the add-in's services with an Autofac container builder at startup, mapping each
 * concrete type to the interface its consumers ask for. Most registrations use
 * InstancePerLifetimeScope, so one instance is shared within a scope. CorridorCache and
 * ImportCache are created fresh for each resolution instead. The logger is exposed only under a
 * key, and the types marked WithAttributeFiltering can pick keyed services through constructor
 * attributes. No external-object integrations are supplied.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;
using Autofac;
using Microsoft.Extensions.Logging;
using Trimble.Sdk;
using TBCQuadri.Logging;
using TBCQuadri.Proxies;
using TBCQuadri.Utilities;
using Trimble.Vce.Interfaces;
using Trimble.Vce.Interfaces.ExternalObject;
using Autofac.Features.AttributeFilters;
using Trimble.Vce.Interfaces.Client;

using Trimble.Vce.Alignment;

namespace TBCQuadri
{
  [ExcludeFromCodeCoverage]
  public class ConcreteDependencies : IDependencyInjector
  {
    #region IDependencyInjector Members

    /// <summary>
    /// Classes that implement the IDependencyInjector interface are used at
    /// start to register services so that they can run.
    /// 
    /// For more, see the site.
    /// http://autofaccn.readthedocs.io/en/latest/index.html
    /// </summary>
    /// <param name="containerBuilder"></param>
    /// <param name="productInfo"></param>
    public void Inject(ContainerBuilder containerBuilder, IProductInfoModel productInfo)
    {
      // The logger is registered only under the key "Quadri" and not as a plain ILogger. A
      // constructor therefore gets it only by asking for that key, which needs
      // WithAttributeFiltering on the consuming registration.
      containerBuilder.RegisterType<Log4NetLogger>().Keyed<ILogger>("Quadri").InstancePerLifetimeScope();
      containerBuilder.RegisterType<TaskBimEntityProvider>().As<ITaskBimEntityProvider>().InstancePerLifetimeScope();
      // WithAttributeFiltering makes Autofac honour key-filter attributes on this type's
      // constructor parameters, such as the keyed logger above.
      containerBuilder.RegisterType<QuadriVersion>().As<IQuadriVersion>().WithAttributeFiltering().InstancePerLifetimeScope();
      containerBuilder.RegisterType<RawDataContainerProxy>().As<IRawDataContainerProxy>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<ProjectUtils>().As<IProjectUtils>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<QuadriFeatureProvider>().As<IQuadriFeatureProvider>().WithAttributeFiltering().InstancePerLifetimeScope();
      containerBuilder.RegisterType<LevelContainerProvider>().As<ILevelContainerProvider>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<TbcCorridorProvider>().As<ITbcCorridorProvider>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<CorridorSurfaceHelperProxy>().As<ICorridorSurfaceHelperProxy>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<SegmentFittingHelperProxy>().As<ISegmentFittingHelperProxy>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<PostProcessLineStringsProxy>().As<IPostProcessLineStringsProxy>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<CorridorUtilities>().As<ICorridorUtilities>().InstancePerLifetimeScope();
      // InstancePerDependency gives every resolution its own empty dictionary, so corridors added
      // through one resolved cache are never seen through another.
      containerBuilder.RegisterType<CorridorCache>().As<ICorridorCache>().InstancePerDependency();
      // ImportCache is registered as its own type with no interface, and a new one is built per
      // resolution. Its constructor takes an ICorridorCache, so each new ImportCache also receives
      // a fresh CorridorCache.
      containerBuilder.RegisterType<ImportCache>().InstancePerDependency();
      containerBuilder.RegisterType<SnapInUtils>().As<ISnapInUtils>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<PolySegConverter>().As<IPolySegConverter>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<QuadriSurfaceProvider>().As<IQuadriSurfaceProvider>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<QuadriAlignmentProvider>().As<IQuadriAlignmentProvider>().WithAttributeFiltering().InstancePerLifetimeScope();
      containerBuilder.RegisterType<TbcAlignmentProvider>().As<ITbcAlignmentProvider>().WithAttributeFiltering().InstancePerLifetimeScope();
      containerBuilder.RegisterType<TbcSurfaceProvider>().As<ITbcSurfaceProvider>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<Connector>().As<IConnector>().WithAttributeFiltering().InstancePerLifetimeScope();
      // Registered as its concrete type, so consumers must depend on QuadriSummaryFormHelper
      // itself rather than on an interface.
      containerBuilder.RegisterType<QuadriSummaryFormHelper>().As<QuadriSummaryFormHelper>().WithAttributeFiltering().InstancePerLifetimeScope();
      containerBuilder.RegisterType<QuadriInterface>().As<IQuadriInterface>().WithAttributeFiltering().InstancePerLifetimeScope();
      containerBuilder.RegisterType<TbcInterface>().As<ITbcInterface>().WithAttributeFiltering().InstancePerLifetimeScope();
    }

    /// <summary>
    /// Always returns an empty sequence, so the host gets no external-object SDK integrations from
    /// this injector.
    /// </summary>
    public IEnumerable<IExternalObjectSdkIntegration> GetExternalObjectSdkIntegrations()
    {
      return Enumerable.Empty<IExternalObjectSdkIntegration>();
    }

    #endregion
  }
}
