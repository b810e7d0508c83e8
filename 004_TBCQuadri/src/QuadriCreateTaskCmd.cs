/*
 * Toolbar command that creates a Quadri task through the shared connector; unlike Clear it needs
 * no selected task, only what its project-based handler allows.
 */
using System.Runtime.InteropServices;
using Trimble.Sdk.UI;
using Trimble.Vce.Interfaces;
using Trimble.Vce.License;

namespace TBCQuadri
{
    [Guid("2F4F1247-8A24-4D71-8DE8-5885B1543A27")]
    [UiCommand]
    public class QuadriCreateTaskCmd : QuadriBaseCmd
    {
        public QuadriCreateTaskCmd(IClientSupport clientSupport)
            : base(clientSupport)
        {
            // Replaces the base always-enabled handler with one driven by the assumed project
            // observable from the client's input settings.
            _handleCanExecuteForICommands = new ProjectNotNullCanExecuteImplementation(this,
                _clientSupport.InputSettings.AssumedProjectObservable);
        }

        public override void Execute(object parameters)
        {
            try
            {
                QuadriVersion.DisableVersionNumberCheck();
                // The command itself is passed to the connector, and any exception, including
                // task-connector errors, is logged and shown through HandleException.
                _connector.CreateTask(this);
            }
            catch (System.Exception e)
            {
                HandleException(_logger, e);
            }
        }

        protected override UiCommandBaseImplementation BuildCommand()
        {
            return new UiCommandBaseImplementation("QuadriCreate")
            {
                Caption = QuadriStringTable.QuadriCreate_Caption,
                Category = ToolCategoryStrings.Corridor,
                CommandName = QuadriStringTable.QuadriCreate_CommandName,
                Hidden = false,
                HelpTopic = "24325",
                ImageName = "QuadriCreate.png",
                ToolTipTitle = QuadriStringTable.QuadriCreate_ToolTip_Title,
                ToolTipText = QuadriStringTable.QuadriCreate_ToolTip_Text,
                ShortCaption = QuadriStringTable.QuadriCreate_ShortCaption
            };
        }
    }
}
