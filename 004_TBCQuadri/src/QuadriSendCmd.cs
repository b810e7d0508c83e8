/*
 * Ribbon command that pushes the assumed TBC project to Quadri. It is enabled only when the base
 * project check passes and Connector.SelectedTask is set, so a task has to be selected before
 * sending is possible. Execute disables the version number check and calls the connector's push
 * with the project read at click time. Any exception goes to HandleException.
 */
using System;
using System.Runtime.InteropServices;
using Trimble.Sdk.UI;

namespace TBCQuadri
{
	[Guid("5CB6FE32-BBAD-40EF-940D-7BA5178A92AC")]
	[UiCommand]
	public class QuadriSendCmd : QuadriBaseCmd
	{
		public QuadriSendCmd(IClientSupport clientSupport)
			: base(clientSupport)
		{
			_handleCanExecuteForICommands = new ProjectNotNullCanExecuteImplementation(this, _clientSupport.InputSettings.AssumedProjectObservable);
		}

		public override bool CanExecute(object parameter)
		{
			// Because of the short-circuit, SelectedTask is read only after the base check passes;
			// with no selected task the command stays disabled even while a project is open.
			return base.CanExecute(parameter) && Connector.SelectedTask != null;
		}

		public override void Execute(object parameters)
		{
			try
			{
				Trimble.Vce.Interfaces.Client.IProject assumedProject = _clientSupport.InputSettings.AssumedProject;
				QuadriVersion.DisableVersionNumberCheck();
				_connector.PushToQuadri(assumedProject);
			}
			catch (Exception e)
			{
				HandleException(_logger, e);
			}
		}

		protected override UiCommandBaseImplementation BuildCommand()
		{
			UiCommandBaseImplementation uiCommandBaseImplementation = new UiCommandBaseImplementation("QuadriSend");
			uiCommandBaseImplementation.Caption = QuadriStringTable.QuadriSend_Caption;
			uiCommandBaseImplementation.Category = ToolCategoryStrings.Corridor;
			uiCommandBaseImplementation.CommandName = QuadriStringTable.QuadriSend_CommandName;
			uiCommandBaseImplementation.Hidden = false;
			uiCommandBaseImplementation.HelpTopic = "24325";
			uiCommandBaseImplementation.ImageName = "QuadriSend.png";
			uiCommandBaseImplementation.ToolTipTitle = QuadriStringTable.QuadriSend_ToolTip_Title;
			uiCommandBaseImplementation.ToolTipText = QuadriStringTable.QuadriSend_ToolTip_Text;
			uiCommandBaseImplementation.ShortCaption = QuadriStringTable.QuadriSend_ShortCaption;
			return uiCommandBaseImplementation;
		}
	}
}
