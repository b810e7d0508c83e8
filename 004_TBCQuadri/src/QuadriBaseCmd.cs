/*
 * Base for the Quadri ribbon commands: the constructor makes sure the shared Autofac container is
 * set up with the client support object, then resolves the keyed logger, the version helper and
 * the connector from it. Availability is delegated to a replaceable can-execute handler, while
 * every display property forwards to a UiCommandBaseImplementation that subclasses build through
 * BuildCommand. CanExecuteChanged listeners are attached both to that handler and to an internal
 * delegate raised when the connector's selected task changes. Subclasses wrap their Execute work
 * in HandleException, which logs each failure and, when a message box service exists, shows it to
 * the user.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Autofac;
using log4net;
using Trimble.Sdk.UI;
using Trimble.Vce.Interfaces;
using Trimble.Quadri.ConnectorCommon.Logging;
using Cyvovo.Novapoint.Service.Geometry;
using Trimble.Vce.License;
using TBCQuadri.Proxies;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace TBCQuadri
{
    public abstract class QuadriBaseCmd : IUiCommand
    {
        protected readonly IQuadriVersion QuadriVersion;

        protected readonly IConnector _connector;
        protected readonly ILogger _logger;
        protected readonly IClientSupport _clientSupport;

        /// <summary>
        /// Starts as an always-enabled handler; derived constructors replace it after the base
        /// constructor has run, so CanExecute and later CanExecuteChanged subscriptions use the
        /// replacement.
        /// </summary>
        protected IHandleCanExecuteForICommands _handleCanExecuteForICommands;

        private UiCommandBaseImplementation _uiCommandBaseImplementation;

        /// <summary>
        /// Raised by the constructor's SelectedTaskChanged subscription, so UI listeners re-query
        /// CanExecute even when the handler itself does not signal a change.
        /// </summary>
        private EventHandler _canExecuteChanged;

        protected QuadriBaseCmd(IClientSupport clientSupport)
        {
            _clientSupport = clientSupport;

            // Must run before the Resolve calls below because they read from the container; the
            // dictionary passes the client support instance keyed by its interface type.
            QuadriDependencies.EnsureInitialized(new()
            {
                [typeof(IClientSupport)] = _clientSupport
            });

            _logger = QuadriDependencies.Container.ResolveKeyed<ILogger>("Quadri");

            _handleCanExecuteForICommands = new AlwaysCanExecuteImplementation();
            QuadriVersion = QuadriDependencies.Container.Resolve<IQuadriVersion>();
            _connector = QuadriDependencies.Container.Resolve<IConnector>();
            // Send and Clear depend on the selected task too, which changes without a project change.
            Connector.SelectedTaskChanged += (sender, e) => _canExecuteChanged?.Invoke(this, EventArgs.Empty);

        }

        /// <summary>
        /// Each subscriber is added to both sources, so it is notified when the handler signals a
        /// change and also when the selected task changes.
        /// </summary>
        public virtual event EventHandler CanExecuteChanged
        {
            add
            {
                _handleCanExecuteForICommands.CanExecuteChanged += value;
                _canExecuteChanged += value;
            }
            remove
            {
                _handleCanExecuteForICommands.CanExecuteChanged -= value;
                _canExecuteChanged -= value;
            }
        }

        public virtual ICommandSettings CommandSettings => null;

        public virtual bool CanExecute(object parameter)
        {
            return _handleCanExecuteForICommands.CanExecute(parameter);
        }

        public Feature[] LicenseCodes => new[] {Feature.Novapoint};

        /// <summary>
        /// Built on first access of any forwarded UI property and then reused for later accesses,
        /// so subclasses only describe the command once in BuildCommand.
        /// </summary>
        protected UiCommandBaseImplementation Command =>
            _uiCommandBaseImplementation ?? (_uiCommandBaseImplementation = BuildCommand());

        public bool IsLicenseValid()
        {
            return this.IsLicenseValidExt();
        }

        public abstract void Execute(object parameters);

        protected abstract UiCommandBaseImplementation BuildCommand();

        /// <summary>
        /// Each call gets a fresh GUID that ties the log entry to the user message; for a
        /// task-connector error, e.g. TASK_NOT_FOUND, the dialog shows the fixed text while the log
        /// line still carries the GUID and the code, and only unknown codes put the GUID in the
        /// dialog.
        /// </summary>
        protected void HandleException(ILogger logger, Exception e)
        {
            var errorCode = Guid.NewGuid();
            if (e is Novapoint.Service.TaskConnector.Exception nme)
            {
                logger.LogError(e, $"{errorCode} : {e.Message} ({nme.Code})");
                if (_clientSupport.MessageBoxService is not null)
                {
                    _clientSupport.MessageBoxService.Show(
                        FormatTaskCollectorException(nme, errorCode));
                }
            }
            else
            {
                FormatAndLogException(logger, e, _clientSupport);
            }
        }

        /// <summary>
        /// Log-only entry point: passing null client support means no message box is shown.
        /// </summary>
        public static void FormatAndLogException(ILogger logger, Exception e)
        {
            FormatAndLogException(logger, e, null);
        }

        private static void FormatAndLogException(ILogger logger, Exception e, IClientSupport? clientSupport)
        {
            string msg = e.Message;
            string stackTrace = e.StackTrace;
            string sourceSite = "Unknown";
            string targetSite = "Unknown";
            // Reading Source is guarded so a throwing getter leaves the "Unknown" default instead
            // of replacing the exception being reported.
            try
            {
                sourceSite = e.Source;
            }
            catch
            {
            }

            if (e.TargetSite is not null)
                targetSite = e.TargetSite.ToString();

            // Null or empty parts are replaced so the log and dialog text never contain blank
            // fields.
            if (string.IsNullOrEmpty(sourceSite))
                sourceSite = "Unknown";
            if (string.IsNullOrEmpty(targetSite))
                targetSite = "Unknown";
            if (string.IsNullOrEmpty(stackTrace))
                stackTrace = "Unknown";

            logger.LogError(e, $"ERROR! --Message: {msg} " +
                               $"--Source: {sourceSite} --Target: {targetSite}" +
                               $"--Stack Trace: {stackTrace}");

            if (clientSupport is not null && clientSupport.MessageBoxService is not null)
            {
                var s = $"ERROR! \nMessage: {msg} " +
                    $"\nSource: {sourceSite} \nTarget: {targetSite} \nStack Trace: {stackTrace}";
                clientSupport.MessageBoxService.Show(s);
            }
        }
        /// <summary>
        /// Maps known task-connector error codes to localized texts; any other code falls back to a
        /// formatted text holding the GUID and the raw code.
        /// </summary>
        private static string FormatTaskCollectorException(
            Novapoint.Service.TaskConnector.Exception ne,
            Guid errorCode)
        {
            switch (ne.Code)
            {
                case Novapoint.Service.TaskConnector.ErrorCode.TASK_IS_READONLY:
                    return QuadriStringTable.TaskIsReadOnly;
                case Novapoint.Service.TaskConnector.ErrorCode.TASK_NOT_FOUND:
                    return QuadriStringTable.TaskNotFound;
                case Novapoint.Service.TaskConnector.ErrorCode.AGENT_NOT_RUNNING:
                    return QuadriStringTable.QuadriNotRunning;
                case Novapoint.Service.TaskConnector.ErrorCode.NO_ACTIVE_MODEL:
                    return QuadriStringTable.NoActiveModel;
                case Novapoint.Service.TaskConnector.ErrorCode.NO_TEMPLATE:
                    return QuadriStringTable.NoTemplate;
                default:
                    return string.Format(QuadriStringTable.UnknownErrorWithCode, errorCode, ne.Code);
            }
        }

        public string Key => Command.Key;

        public string Caption => Command.Caption;

        public event EventHandler CaptionChanged
        {
            add => Command.CaptionChanged += value;
            remove => Command.CaptionChanged -= value;
        }

        public string Category => Command.Category;

        public string CommandName => Command.CommandName;

        public bool Hidden
        {
            get => Command.Hidden;
            set => Command.Hidden = value;
        }

        public string HelpTopic => Command.HelpTopic;

        public ICommandTool[] InternalTools
        {
            get => Command.InternalTools;
            set => Command.InternalTools = value;
        }

        public string ImageName => Command.ImageName;

        public event EventHandler ImageNameChanged
        {
            add => Command.ImageNameChanged += value;
            remove => Command.ImageNameChanged -= value;
        }

        public string ShortCaption => Command.ShortCaption;

        public string ToolTipTitle => Command.ToolTipTitle;

        public string ToolTipText => Command.ToolTipText;

        public string DescriptionOnMenu => Command.DescriptionOnMenu;
    }
}
