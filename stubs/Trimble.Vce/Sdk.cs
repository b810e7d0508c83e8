// Stand-in for the CAD host SDK of part 004: commands, client services (plainest behaviour), dependency injection and the licence check (always refuses).
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Trimble.Sdk.UI;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.ExternalObject;
using Trimble.Vce.License;

namespace Trimble.Sdk
{
    public interface IProductInfoModel { }

    public interface IDependencyInjector
    {
        void Inject(ContainerBuilder containerBuilder, IProductInfoModel productInfo);
        IEnumerable<IExternalObjectSdkIntegration> GetExternalObjectSdkIntegrations();
    }

    public enum WhereToRemember { CommonSettings }

    /// <summary>Marks a setting the host keeps between sessions under the key.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RememberThisSettingAttribute : Attribute
    {
        public RememberThisSettingAttribute(string key, WhereToRemember where)
        {
            Key = key;
            Where = where;
        }

        public string Key { get; }
        public WhereToRemember Where { get; }
    }
}

namespace Trimble.Vce.Interfaces.ExternalObject
{
    public interface IExternalObjectSdkIntegration { }
}

namespace Trimble.Vce.License
{
    public enum Feature { Novapoint }

    public static class LicenseExtensions
    {
        /// <summary>The stand-in host holds no licences, so every check is refused.</summary>
        public static bool IsLicenseValidExt(this IUiCommand command) => false;
    }
}

namespace Trimble.Vce.Utils
{
    public static class Extensions
    {
        public static bool IsInfinityOrNaN(this double value) => double.IsInfinity(value) || double.IsNaN(value);
    }
}

namespace Trimble.Sdk.UI
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class UiCommandAttribute : Attribute { }

    public interface ICommandTool { }
    public interface ICommandSettings { }

    public interface IUiCommand
    {
        string Key { get; }
        string Caption { get; }
        event EventHandler CaptionChanged;
        string Category { get; }
        string CommandName { get; }
        bool Hidden { get; set; }
        string HelpTopic { get; }
        ICommandTool[] InternalTools { get; set; }
        string ImageName { get; }
        event EventHandler ImageNameChanged;
        string ShortCaption { get; }
        string ToolTipTitle { get; }
        string ToolTipText { get; }
        string DescriptionOnMenu { get; }
        ICommandSettings CommandSettings { get; }
        Feature[] LicenseCodes { get; }
        bool IsLicenseValid();
        event EventHandler CanExecuteChanged;
        bool CanExecute(object parameter);
        void Execute(object parameter);
    }

    public static class ToolCategoryStrings
    {
        public const string Corridor = "Corridor";
    }

    /// <summary>The descriptive part of a command, set by the command that uses it.</summary>
    public class UiCommandBaseImplementation
    {
        private string _caption;
        private string _imageName;

        public UiCommandBaseImplementation(string key) { Key = key; }

        public string Key { get; }
        public event EventHandler CaptionChanged;
        public event EventHandler ImageNameChanged;

        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                CaptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string ImageName
        {
            get => _imageName;
            set
            {
                _imageName = value;
                ImageNameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Category { get; set; }
        public string CommandName { get; set; }
        public bool Hidden { get; set; }
        public string HelpTopic { get; set; }
        public ICommandTool[] InternalTools { get; set; }
        public string ShortCaption { get; set; }
        public string ToolTipTitle { get; set; }
        public string ToolTipText { get; set; }
        public string DescriptionOnMenu { get; set; }
    }

    public interface IHandleCanExecuteForICommands
    {
        event EventHandler CanExecuteChanged;
        bool CanExecute(object parameter);
    }

    public class AlwaysCanExecuteImplementation : IHandleCanExecuteForICommands
    {
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => true;
    }

    /// <summary>A command can run while there is a project; it follows the assumed project as it changes.</summary>
    public class ProjectNotNullCanExecuteImplementation : IHandleCanExecuteForICommands, IObserver<IProject>
    {
        private readonly IUiCommand _command;
        private IProject _project;

        public ProjectNotNullCanExecuteImplementation(IUiCommand command, IObservable<IProject> projects)
        {
            _command = command;
            projects.Subscribe(this);
        }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _project != null;

        public void OnNext(IProject value)
        {
            _project = value;
            CanExecuteChanged?.Invoke(_command, EventArgs.Empty);
        }

        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }

    public enum MessageBoxServiceResult { OkOrYes, CancelOrNo }
    public enum CuiOrientation { Vertical, Horizontal }

    public interface IMessageBoxService
    {
        void Show(string message);
        void ShowInformation(string message);
        void ShowError(string message, string caption);
        MessageBoxServiceResult ShowWarningOkCancel(string message);
        MessageBoxServiceResult ShowQuestionOkCancel(string message, string caption);
    }

    public interface IInputSettings
    {
        IProject AssumedProject { get; }
        IObservable<IProject> AssumedProjectObservable { get; }
        void LaunchHelperCommand(string commandName);
    }

    public interface IGlobalSelection
    {
        IEnumerable<object> SelectedMembers { get; }
    }

    public interface ICheckBoxAdapter
    {
        bool? IsChecked { get; set; }
    }

    public interface IRadioButtonAdapter
    {
        bool? IsChecked { get; set; }
    }

    public interface IInputElement { }

    public interface IInputWindowService
    {
        IInputElement CreateStackLayout(CuiOrientation orientation, params Func<IInputWindowService, IInputElement>[] children);
        IInputElement CreateCheckBox(string caption, Action<ICheckBoxAdapter> setUp);
        IInputElement CreateRadioButton(string group, string caption, Action<IRadioButtonAdapter> setUp);
    }

    public interface ICommandHost
    {
        /// <summary>Builds and shows an input window; onOk runs when the user accepts it. True when accepted.</summary>
        bool CreateAndShowInputWindow(IUiCommand command, int width, int height, Func<IInputWindowService, IInputElement> content, Func<bool> onOk, bool modal);
    }

    public interface IClientSupport
    {
        IInputSettings InputSettings { get; }
        IMessageBoxService MessageBoxService { get; }
        IGlobalSelection GlobalSelection { get; }
        ICommandHost CommandHost { get; }
    }

    /// <summary>
    /// The client services of the stand-in host: messages are recorded (and written to the console),
    /// questions get the preset answer, input windows are built and accepted at once (after the
    /// optional edit step), and the selection and assumed project are what the caller sets.
    /// </summary>
    public class ClientSupport : IClientSupport, IMessageBoxService, IInputSettings, IGlobalSelection, ICommandHost, IObservable<IProject>
    {
        private readonly List<IObserver<IProject>> _observers = new List<IObserver<IProject>>();
        private IProject _project;

        public IInputSettings InputSettings => this;
        public IMessageBoxService MessageBoxService => this;
        public IGlobalSelection GlobalSelection => this;
        public ICommandHost CommandHost => this;

        public List<string> Messages { get; } = new List<string>();
        public MessageBoxServiceResult Answer { get; set; } = MessageBoxServiceResult.OkOrYes;
        public List<object> Selection { get; } = new List<object>();
        /// <summary>Runs on each built input window before it is accepted, as a user would edit it.</summary>
        public Action<InputElement> EditInputWindow { get; set; }

        public IProject AssumedProject
        {
            get => _project;
            set
            {
                _project = value;
                foreach (var o in _observers.ToList()) o.OnNext(value);
            }
        }

        public IObservable<IProject> AssumedProjectObservable => this;
        public IEnumerable<object> SelectedMembers => Selection;
        public void LaunchHelperCommand(string commandName) { }

        public IDisposable Subscribe(IObserver<IProject> observer)
        {
            _observers.Add(observer);
            observer.OnNext(_project);
            return new Unsubscriber(() => _observers.Remove(observer));
        }

        public void Show(string message) => Record("Message", message);
        public void ShowInformation(string message) => Record("Information", message);
        public void ShowError(string message, string caption) => Record("Error", caption + ": " + message);

        public MessageBoxServiceResult ShowWarningOkCancel(string message)
        {
            Record("Warning", message);
            return Answer;
        }

        public MessageBoxServiceResult ShowQuestionOkCancel(string message, string caption)
        {
            Record("Question", caption + ": " + message);
            return Answer;
        }

        public bool CreateAndShowInputWindow(IUiCommand command, int width, int height, Func<IInputWindowService, IInputElement> content, Func<bool> onOk, bool modal)
        {
            var window = (InputElement)content(new InputElement(null));
            EditInputWindow?.Invoke(window);
            return onOk();
        }

        private void Record(string kind, string message)
        {
            Messages.Add(kind + ": " + message);
            Console.WriteLine(kind + ": " + message);
        }

        private sealed class Unsubscriber : IDisposable
        {
            private readonly Action _unsubscribe;
            public Unsubscriber(Action unsubscribe) { _unsubscribe = unsubscribe; }
            public void Dispose() => _unsubscribe();
        }
    }

    /// <summary>An element of an input window: a layout with children, a check box or a radio button of a group.</summary>
    public class InputElement : IInputElement, IInputWindowService, ICheckBoxAdapter, IRadioButtonAdapter
    {
        private readonly InputElement _root;
        private bool? _isChecked;

        internal InputElement(InputElement root) { _root = root ?? this; }

        public string Caption { get; private set; }
        public string Group { get; private set; }
        public List<InputElement> Children { get; } = new List<InputElement>();

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (value == true && Group != null)
                {
                    foreach (var other in _root.All().Where(e => e.Group == Group && e != this)) other._isChecked = false;
                }
                _isChecked = value;
            }
        }

        public IEnumerable<InputElement> All() => new[] { this }.Concat(Children.SelectMany(c => c.All()));

        public IInputElement CreateStackLayout(CuiOrientation orientation, params Func<IInputWindowService, IInputElement>[] children)
        {
            var layout = new InputElement(_root);
            Children.Add(layout);
            foreach (var child in children) child(layout);
            return layout;
        }

        public IInputElement CreateCheckBox(string caption, Action<ICheckBoxAdapter> setUp) => Make(caption, null, e => setUp(e));
        public IInputElement CreateRadioButton(string group, string caption, Action<IRadioButtonAdapter> setUp) => Make(caption, group, e => setUp(e));

        private InputElement Make(string caption, string group, Action<InputElement> setUp)
        {
            var element = new InputElement(_root) { Caption = caption, Group = group };
            Children.Add(element);
            setUp(element);
            return element;
        }
    }
}
