// Stands in for the CAD host SDK (part 001): the host session with its key-in dispatch, add-ins with their events, the view and the dialog manager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace Bentley.MstnPlatformNET
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public string MdlTaskID { get; set; }
    }

    /// <summary>Base of an add-in; the host raises its events on file, model and element changes and on unload.</summary>
    public abstract class AddIn
    {
        private static readonly List<AddIn> Loaded = new List<AddIn>();

        protected AddIn(IntPtr mdlDesc)
        {
            Loaded.Add(this);
        }

        protected abstract int Run(string[] commandLine);

        public delegate void NewDesignFileEventHandler(AddIn sender, NewDesignFileEventArgs eventArgs);
        public delegate void ModelChangedEventHandler(AddIn sender, ModelChangedEventArgs eventArgs);
        public delegate void UnloadedEventHandler(AddIn sender, UnloadedEventArgs eventArgs);
        public delegate void ElementChangedEventHandler(AddIn sender, ElementChangedEventArgs eventArgs);

        public event NewDesignFileEventHandler NewDesignFileEvent;
        public event ModelChangedEventHandler ModelChangedEvent;
        public event UnloadedEventHandler UnloadedEvent;
        public event ElementChangedEventHandler ElementChangedEvent;

        public class NewDesignFileEventArgs : EventArgs
        {
            public enum When { Before, After }

            internal NewDesignFileEventArgs(string name, When whenCode) { Name = name; WhenCode = whenCode; }

            public string Name { get; }
            public When WhenCode { get; }
        }

        public class ModelChangedEventArgs : EventArgs
        {
            public enum ChangeType { Active, AfterReferenceDetach }

            public ChangeType Change { get; }
        }

        public class UnloadedEventArgs : EventArgs
        {
        }

        public class ElementChangedEventArgs : EventArgs
        {
            internal ElementChangedEventArgs(Element element) { Element = element; }

            public Element Element { get; }
        }

        internal int RunAddIn(string[] commandLine) => Run(commandLine);

        internal void Unload()
        {
            Loaded.Remove(this);
            UnloadedEvent?.Invoke(this, new UnloadedEventArgs());
        }

        internal static void RaiseNewDesignFile(string name, NewDesignFileEventArgs.When when)
        {
            foreach (var addIn in Loaded.ToList()) addIn.NewDesignFileEvent?.Invoke(addIn, new NewDesignFileEventArgs(name, when));
        }

        internal static void RaiseElementChanged(Element element)
        {
            foreach (var addIn in Loaded.ToList()) addIn.ElementChangedEvent?.Invoke(addIn, new ElementChangedEventArgs(element));
        }
    }

    /// <summary>The running host: the active design file and model, the view, loaded add-ins.</summary>
    public sealed class Session
    {
        private DgnFile _activeFile;
        private DgnModel _activeModel;
        private Viewport _viewport;
        private readonly Dictionary<string, MethodInfo> _keyins = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        private Session() { }

        public static Session Instance { get; } = new Session();

        public string GetActiveFileName() => _activeFile?.GetFileName();

        public DgnFile GetActiveDgnFile() => _activeFile;

        public DgnModel GetActiveDgnModel() => _activeModel;

        public DgnModelRef GetActiveDgnModelRef() => _activeModel;

        /// <summary>Dependencies are resolved as elements change, so nothing is pending here.</summary>
        public void ProcessDependencies()
        {
        }

        public static Viewport GetActiveViewport() => Instance._viewport ?? (Instance._viewport = new Viewport());

        /// <summary>Opens a design file; its default model becomes active.</summary>
        public void OpenDesignFile(DgnFile file)
        {
            AddIn.RaiseNewDesignFile(_activeFile?.GetFileName(), AddIn.NewDesignFileEventArgs.When.Before);
            _activeFile = file;
            _activeModel = file.FindLoadedModelById(file.DefaultModelId);
            _viewport = null;
            AddIn.RaiseNewDesignFile(file.GetFileName(), AddIn.NewDesignFileEventArgs.When.After);
        }

        /// <summary>
        /// Reads the add-in assembly's key-in table, then creates the add-in through its (IntPtr)
        /// constructor and runs it; what the constructor throws comes out as it is.
        /// </summary>
        public AddIn LoadAddIn(Type addInType, params string[] commandLine)
        {
            LoadKeyinTable(addInType.Assembly);
            AddIn addIn;
            try
            {
                addIn = (AddIn)Activator.CreateInstance(addInType, IntPtr.Zero);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            addIn.RunAddIn(commandLine);
            return addIn;
        }

        /// <summary>
        /// The key-in table an add-in ships as its resource KeyinTable.xml: each Keyin element gives
        /// the words typed and the public static method (namespace.class.method) they run.
        /// </summary>
        public void LoadKeyinTable(Assembly assembly)
        {
            using (var stream = assembly.GetManifestResourceStream("KeyinTable.xml"))
            {
                if (stream == null) return;
                foreach (var keyin in XDocument.Load(stream).Root.Elements("Keyin"))
                {
                    var method = (string)keyin.Attribute("Method");
                    var type = assembly.GetType(method.Substring(0, method.LastIndexOf('.')), true);
                    _keyins[(string)keyin.Attribute("Words")] = type.GetMethod(method.Substring(method.LastIndexOf('.') + 1), BindingFlags.Public | BindingFlags.Static);
                }
            }
        }

        /// <summary>
        /// Runs a key-in: the longest table entry whose words begin the line gets the rest of the
        /// line, unparsed. What the method throws comes out as it is.
        /// </summary>
        public void SendKeyin(string keyin)
        {
            var line = keyin.Trim();
            var words = _keyins.Keys.Where(k => line.Equals(k, StringComparison.OrdinalIgnoreCase) || line.StartsWith(k + " ", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(k => k.Length).FirstOrDefault() ?? throw new ArgumentException($"Unknown key-in '{keyin}'.");
            try
            {
                _keyins[words].Invoke(null, new object[] { line.Substring(words.Length).Trim() });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public void UnloadAddIn(AddIn addIn) => addIn.Unload();
    }

    public class ViewInformation
    {
        internal ViewInformation(DPoint3d origin, DVector3d delta) { Origin = origin; Delta = delta; }

        /// <summary>Low corner of the viewed box.</summary>
        public DPoint3d Origin { get; }

        /// <summary>Size of the viewed box.</summary>
        public DVector3d Delta { get; }
    }

    /// <summary>The active view: a box around the active model's range at first.</summary>
    public class Viewport
    {
        private DPoint3d _origin;
        private DVector3d _delta;

        internal Viewport()
        {
            var range = default(DRange3d);
            var model = Session.Instance.GetActiveDgnModel();
            var hasRange = model != null && model.GetRange(out range) == BentleyStatus.Success;
            _origin = hasRange ? range.Low : new DPoint3d(0, 0, 0);
            _delta = hasRange ? new DVector3d(Math.Max(range.XSize, 1), Math.Max(range.YSize, 1), Math.Max(range.ZSize, 1)) : new DVector3d(1, 1, 1);
        }

        public ViewInformation GetViewInformation() => new ViewInformation(_origin, _delta);

        /// <summary>Centres the view on the point and multiplies its size by the factor.</summary>
        public void Zoom(DPoint3d newCenter, double factor, bool normalizeCamera)
        {
            _delta = _delta * factor;
            _origin = newCenter + _delta * -0.5;
        }
    }
}

namespace Bentley.Internal.MstnPlatformNET
{
    using Bentley.ECObjects.Expressions;

    public static class UMDialogManager
    {
        /// <summary>There is no user interface to bring in step, so the message goes nowhere.</summary>
        public static void SendUISyncMessage(string message)
        {
        }

        public static void SendImmediateUISyncMessage(string message)
        {
        }
    }

    public static class NamedExpressionManager
    {
        private static readonly List<INamedExpressionProvider> Providers = new List<INamedExpressionProvider>();

        public static void AddExpressionProvider(INamedExpressionProvider provider) => Providers.Add(provider);
    }
}
