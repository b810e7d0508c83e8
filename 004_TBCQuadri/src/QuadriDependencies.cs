/*
 * Lazily builds one Autofac container shared by the whole process, from ConcreteDependencies plus
 * caller-supplied instances registered as singletons under their dictionary key type.
 * Double-checked locking means only the first call's dictionary is ever used.
 */
using System;
using System.Collections.Generic;
using Autofac;

namespace TBCQuadri
{
    public class QuadriDependencies
    {
        static readonly object _containerLock = new object();
        /// <summary>
        /// Null until EnsureInitialized or ContainerOverride sets it; volatile so other threads see
        /// the built container.
        /// </summary>
        private static volatile IContainer _container;
        public static void EnsureInitialized(Dictionary<Type, object> additionalDependencies)
        {
            if (_container == null)
            {
                lock (_containerLock)
                {
                    if (_container == null)
                    {
                        var concreteDependencies = new ConcreteDependencies();
                        var builder = new ContainerBuilder();
                        concreteDependencies.Inject(builder, null);

                        foreach (var kv in additionalDependencies)
                        {
                            builder.RegisterInstance(kv.Value).As(kv.Key).InstancePerLifetimeScope().SingleInstance();
                        }

                        _container = builder.Build();
                    }
                }
            }
        }

        public static ILifetimeScope Container { get => _container; }

        /// <summary>
        /// For Testing only
        /// </summary>
        internal static IContainer ContainerOverride { set => _container = value; }
    }
}
