/*
 * Toolbar command that clears the selected Quadri task through the shared connector: its
 * availability needs both the project-based handler and a selected task, and Execute turns off the
 * version number check before clearing, sending any exception to the base error handling.
 */
using System.Runtime.InteropServices;
using Trimble.Sdk.UI;
using Trimble.Vce.Interfaces;
using Trimble.Vce.License;

namespace TBCQuadri
{
    [Guid("214F8132-25BB-47EE-88F0-F2A9124C4999")]
    [UiCommand]
    public class QuadriClearTaskCmd : QuadriBaseCmd
    {
        public QuadriClearTaskCmd(IClientSupport clientSupport)
            : base(clientSupport)
        {
            _handleCanExecuteForICommands = new ProjectNotNullCanExecuteImplementation(this,
                _clientSupport.InputSettings.AssumedProjectObservable);
        }

        /// <summary>
        /// The extra SelectedTask test keeps Clear disabled until a task is chosen; the base class
        /// raises CanExecuteChanged when that selection changes, so the button state follows it.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter) && Connector.SelectedTask != null;
        }

        public override void Execute(object parameters)
        {
            try
            {
                QuadriVersion.DisableVersionNumberCheck();
                _connector.ClearTask();
            }
            catch (System.Exception e)
            {
                HandleException(_logger, e);
            }
        }

        protected override UiCommandBaseImplementation BuildCommand()
        {
            return new UiCommandBaseImplementation("QuadriClearTask")
            {
                Caption = QuadriStringTable.QuadriClearTask_Caption,
                Category = ToolCategoryStrings.Corridor,
                CommandName = QuadriStringTable.QuadriClearTask_CommandName,
                Hidden = false,
                HelpTopic = "24325",
                ImageName = "QuadriClear.png",
                ToolTipTitle = QuadriStringTable.QuadriClearTask_ToolTip_Title,
                ToolTipText = QuadriStringTable.QuadriClearTask_ToolTip_Text,
                ShortCaption = QuadriStringTable.QuadriClearTask_ShortCaption
            };
        }
    }
}
