/*
 * Pairs each shared service type with the type that implements it and a lifetime. The version
 * provider and window helpers are singletons, while progress reporting and each form are
 * transient, so every request gets a fresh object. Each entry is a Dependency whose three values
 * are read by whoever registers them.
 */
using System;
using System.Collections.Generic;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Utilities;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    /// <summary>
    /// The shared services a connector registers in its container before its own.
    /// </summary>
    public class Dependencies
    {
        /// <summary>
        /// Each Dependencies instance builds its own list, and the entries keep this order.
        /// </summary>
        public List<Dependency> List { get; } = new List<Dependency>
        {
            new Dependency(RegistrationType.Singleton, typeof(QuadriVersionProvider), typeof(IQuadriVersionProvider)),
            new Dependency(RegistrationType.Singleton, typeof(WindowsUtilities), typeof(IWindowsUtilities)),
            new Dependency(RegistrationType.Transient, typeof(Progress), typeof(IProgress)),
            new Dependency(RegistrationType.Transient, typeof(ProgressForm), typeof(IProgressForm)),
            new Dependency(RegistrationType.Transient, typeof(SummaryForm), typeof(ISummaryForm)),
            new Dependency(RegistrationType.Transient, typeof(CreateTaskForm), typeof(ICreateTaskForm)),
            new Dependency(RegistrationType.Transient, typeof(SelectTaskForm), typeof(ISelectTaskForm))
        };
    }

    /// <summary>
    /// One registration entry; its lifetime and both types are fixed at construction.
    /// </summary>
    public class Dependency
    {
        public Dependency(RegistrationType registration, Type implementation, Type service)
        {
            Registration = registration;
            Implementation = implementation;
            Service = service;
        }

        public RegistrationType Registration { get; }
        public Type Implementation { get; }
        public Type Service { get; }
    }
}
