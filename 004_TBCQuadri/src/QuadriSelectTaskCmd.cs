/*
 * Ribbon command that lets the user choose the Quadri task the connector works against. Like the
 * other Quadri commands, its enablement follows the assumed-project observable. Execute turns off
 * the version number check and hands the command itself to the connector's SelectTask. Any
 * exception is routed to HandleException.
 */
using System;
using System.Runtime.InteropServices;
using Trimble.Sdk.UI;

namespace TBCQuadri
{
	[Guid("733063D9-F752-4C01-8715-F8B18C1ABACD")]
	[UiCommand]
	public class QuadriSelectTaskCmd : QuadriBaseCmd
	{
		public QuadriSelectTaskCmd(IClientSupport clientSupport)
			: base(clientSupport)
		{
			_handleCanExecuteForICommands = new ProjectNotNullCanExecuteImplementation(this, _clientSupport.InputSettings.AssumedProjectObservable);
		}

		public override void Execute(object parameters)
		{
			try
			{
				QuadriVersion.DisableVersionNumberCheck();
				// The argument is the command instance, not the project, so SelectTask gets no
				// project from here.
				_connector.SelectTask(this);
			}
			catch (Exception e)
			{
				HandleException(_logger, e);
			}
		}

		protected override UiCommandBaseImplementation BuildCommand()
		{
			UiCommandBaseImplementation uiCommandBaseImplementation = new UiCommandBaseImplementation("QuadriSelect");
			uiCommandBaseImplementation.Caption = QuadriStringTable.QuadriSelect_Caption;
			uiCommandBaseImplementation.Category = ToolCategoryStrings.Corridor;
			uiCommandBaseImplementation.CommandName = QuadriStringTable.QuadriSelect_CommandName;
			uiCommandBaseImplementation.Hidden = false;
			uiCommandBaseImplementation.HelpTopic = "24325";
			uiCommandBaseImplementation.ImageName = "QuadriSelectTask.png";
			uiCommandBaseImplementation.ToolTipTitle = QuadriStringTable.QuadriSelect_ToolTip_Title;
			uiCommandBaseImplementation.ToolTipText = QuadriStringTable.QuadriSelect_ToolTip_Text;
			uiCommandBaseImplementation.ShortCaption = QuadriStringTable.QuadriSelect_ShortCaption;
			return uiCommandBaseImplementation;
		}
	}
}
