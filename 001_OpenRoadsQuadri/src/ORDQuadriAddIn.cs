/*
 * Hosts the Quadri connector inside MicroStation as an add-in. On load, the constructor records
 * itself as the static instance and builds the Autofac container with itself registered as
 * IORDQuadri. It then resolves the logger, message box, Quadri communication and connector, and
 * lets the connector subscribe to host events, which the explicit IORDQuadri members forward to
 * the base add-in events. Each Quadri command method optionally turns off the version number
 * check, delegates one action to the connector, and routes any exception to HandleException.
 * HandleException logs the exception and shows a message chosen by its type.
 */
namespace OpenRoadsQuadri
{
    using System;
    using Bentley.DgnPlatformNET.Elements;
    using Autofac;
    using Bentley.MstnPlatformNET;
    using System.Diagnostics.CodeAnalysis;
    using Trimble.Quadri.ConnectorCommon.Logging;
    using Logging;
    using Quadri;
    using UI;
    using Properties;
    using Bentley.DgnPlatformNET;
    using OpenRoads.Proxies;
    using TaskConnectorException = Novapoint.Service.TaskConnector.Exception;
    using ErrorCode = Novapoint.Service.TaskConnector.ErrorCode;

    [ExcludeFromCodeCoverage]
    [AddIn(MdlTaskID = "Quadri")]
    public sealed class ORDQuadriAddIn : AddIn, IORDQuadri
    {
        /// <summary>
        /// These three properties read live connector state on every access; nothing is cached
        /// here.
        /// </summary>
        internal bool ConversionRuleThreadRunning
        {
            get { return _connector.ConversionRuleThreadRunning; }
        }

        internal bool ShowTransferAttachments
        {
            get { return _connector.TransferAttachmentsEnabled; }
        }

        internal bool TaskSelected
        {
            // True once the connector holds a selected task; null means none is selected.
            get { return _connector.SelectedTask != null; }
        }

        /// <summary>
        /// Set in the constructor, so it refers to the most recently constructed add-in and is null
        /// before any has loaded.
        /// </summary>
        internal static ORDQuadriAddIn Instance { get; private set; }

        private readonly QuadriConnector _connector;
        private readonly ILogger _logger;
        private readonly IMessageBox _messageBox;
        private readonly IQuadriCommunication _quadriCommunication;

        /// <summary>
        /// mdlDesc goes unchanged to the base AddIn constructor. Instance is assigned before the
        /// container is built, so it is already non-null while registered types are resolved.
        /// RegisterEventHandlers runs last, after every field has been assigned.
        /// </summary>
        public ORDQuadriAddIn(IntPtr mdlDesc)
            : base(mdlDesc)
        {
            Instance = this;
            var container = ConfigureContainer();
            _logger = container.Resolve<ILogger>();
            _messageBox = container.Resolve<IMessageBox>();
            _quadriCommunication = container.Resolve<IQuadriCommunication>();
            _connector = container.Resolve<QuadriConnector>();

            _connector.RegisterEventHandlers(this);
        }

/*
        IORDQuadri >> MdlAddIn
*/
        event NewDesignFileEventHandler IORDQuadri.NewDesignFileEvent
        {
            add
            {
                // Subscribing through IORDQuadri attaches the handler to the base add-in event, so
                // code that depends only on the interface still receives host notifications; the
                // other three events forward the same way.
                NewDesignFileEvent += value;
            }
            remove
            {
                NewDesignFileEvent -= value;
            }
        }

        event ModelChangedEventHandler IORDQuadri.ModelChangedEvent
        {
            add
            {
                ModelChangedEvent += value;
            }
            remove
            {
                ModelChangedEvent -= value;
            }
        }

        event UnloadedEventHandler IORDQuadri.UnloadedEvent
        {
            add
            {
                UnloadedEvent += value;
            }
            remove
            {
                UnloadedEvent -= value;
            }
        }

        event ElementChangedEventHandler IORDQuadri.ElementChangedEvent
        {
            add
            {
                ElementChangedEvent += value;
            }
            remove
            {
                ElementChangedEvent -= value;
            }
        }

        /// <summary>
        /// Each call builds a new, independent container. The constructor calls it once and keeps
        /// only the four resolved objects, not the container.
        /// </summary>
        internal IContainer ConfigureContainer()
        {
            var builder = new ContainerBuilder();
            Dependencies.Configure(builder, this);
            return builder.Build();
        }

/*
        Eventhandlers
*/
        internal void QuadriClearData(string args)
        {
            try
            {
                // The version number check is turned off before most connector actions; enabling
                // transfer attachments and showing settings skip this step.
                _quadriCommunication.DisableVersionNumberCheck();
                _connector.ClearData();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        internal void QuadriCreateTask(string args)
        {
            try
            {
                _quadriCommunication.DisableVersionNumberCheck();
                _connector.ShowCreateTask();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        internal void QuadriEnableTransferAttachments(string args)
        {
            try
            {
                _connector.EnableTransferAttachments();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        internal void QuadriPickObjects(string args)
        {
            try
            {
                _quadriCommunication.DisableVersionNumberCheck();
                _connector.PickObjects();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        internal void QuadriReceiveData(string args)
        {
            try
            {
                _quadriCommunication.DisableVersionNumberCheck();
                _connector.ReceiveData();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        internal void QuadriSelectTask(string args)
        {
            try
            {
                _quadriCommunication.DisableVersionNumberCheck();
                _connector.ShowSelectTask();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        internal void QuadriSendData(string args)
        {
            try
            {
                _quadriCommunication.DisableVersionNumberCheck();
                _connector.SendData();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        internal void QuadriShowAbout(string args)
        {
            try
            {
                _quadriCommunication.DisableVersionNumberCheck();
                _connector.ShowAbout();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        internal void QuadriShowSettings(string args)
        {
            try
            {
                _connector.ShowSettings();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        internal void QuadriTransferAttachments(string args)
        {
            try
            {
                _quadriCommunication.DisableVersionNumberCheck();
                _connector.TransferAttachments();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        /// <summary>
        /// Returns 0 without doing any work, since all setup already happens in the constructor.
        /// </summary>
        protected override int Run(string[] commandLine)
        {
            return 0;
        }

        /// <summary>
        /// Maps known connector error codes to localized messages; for example,
        /// ErrorCode.TaskNotFound yields ORDResources.TaskNotFound. Any other code falls through to
        /// the generic text below.
        /// </summary>
        private static string FormatTaskCollectorException(TaskConnectorException ne)
        {
            switch (ne.Code)
            {
                case ErrorCode.TaskIsReadOnly:
                    return ORDResources.TaskIsReadOnly;

                case ErrorCode.TaskNotFound:
                    return ORDResources.TaskNotFound;

                case ErrorCode.QuadriNotRunning:
                    return ORDResources.QuadriNotRunning;

                case ErrorCode.NoTemplate:
                    return ORDResources.NoTemplate;

                case ErrorCode.NoActiveModel:
                    return ORDResources.NoActiveModel;
            }

            // The generic text receives the process session id and the raw code as format
            // arguments 0 and 1.
            return string.Format(ORDResources.UnknownErrorWithCode, JsonLayout.ProcessSessionId, ne.Code);
        }

        /// <summary>
        /// Handles three outcomes: a direct connector exception, a wrapper whose inner exception is
        /// a connector exception, or anything else. Every case is logged at Error level with the
        /// exception attached before a message box is shown.
        /// </summary>
        private void HandleException(Exception e)
        {
            var taskConnectorException = e as TaskConnectorException;
            if (taskConnectorException != null)
            {
                // The log text gets the code appended, so a message "Not found" with code
                // TaskNotFound is logged as "Not found (TaskNotFound)". The user sees the
                // localized text instead.
                var displayMessage = String.Format("{0} ({1})", e.Message, taskConnectorException.Code);
                _logger.Log(displayMessage, LogEntryType.Error, e);
                _messageBox.Show(FormatTaskCollectorException(taskConnectorException));
                return;
            }

            _logger.Log(e.Message, LogEntryType.Error, e);

            // Only the immediate inner exception is inspected, so a connector exception nested
            // deeper leads to the generic message. In this branch the outer message is shown
            // unchanged.
            if (e.InnerException != null && e.InnerException is TaskConnectorException)
            {
                _messageBox.Show(e.Message);
                return;
            }

            // Fallback for all other exceptions: the raw message is only logged, and the user sees
            // the generic error text with the process session id.
            var baseMessage = string.Format(ORDResources.UnknownError, JsonLayout.ProcessSessionId);
            _messageBox.Show(baseMessage);
        }
    }
}
