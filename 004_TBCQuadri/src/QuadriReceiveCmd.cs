/*
 * Ribbon command that pulls Quadri data into the TBC project currently assumed by the input
 * settings. The constructor ties the command's enablement to the assumed-project observable
 * through ProjectNotNullCanExecuteImplementation. Execute turns off the Quadri version number
 * check and then calls the connector's pull. Any exception goes to HandleException instead of
 * escaping to the UI. BuildCommand supplies the caption, category, icon and tooltip texts the host
 * shows.
 */
using System;
using System.Runtime.InteropServices;
using Trimble.Sdk.UI;

namespace TBCQuadri
{
	[Guid("1EE3FBB4-36A8-43CE-A06B-E0460F1068EB")]
	[UiCommand]
	public class QuadriReceiveCmd : QuadriBaseCmd
	{
		public QuadriReceiveCmd(IClientSupport clientSupport)
			: base(clientSupport)
		{
			_handleCanExecuteForICommands = new ProjectNotNullCanExecuteImplementation(this, _clientSupport.InputSettings.AssumedProjectObservable);
		}

		public override void Execute(object parameters)
		{
			try
			{
				// The project is read when the command runs, so the pull targets whichever project
				// is assumed at the moment of the click.
				Trimble.Vce.Interfaces.Client.IProject assumedProject = _clientSupport.InputSettings.AssumedProject;
				QuadriVersion.DisableVersionNumberCheck();
				// PullFromQuadri does not read this flag: the kind of object made for an alignment
				// follows the feature's "TBC Type".
				_connector.PullFromQuadri(assumedProject, getIllustrationObjects: true);
			}
			catch (Exception e)
			{
				HandleException(_logger, e);
			}
		}

		protected override UiCommandBaseImplementation BuildCommand()
		{
			UiCommandBaseImplementation uiCommandBaseImplementation = new UiCommandBaseImplementation("QuadriReceive");
			uiCommandBaseImplementation.Caption = QuadriStringTable.QuadriReceive_Caption;
			uiCommandBaseImplementation.Category = ToolCategoryStrings.Corridor;
			uiCommandBaseImplementation.CommandName = QuadriStringTable.QuadriReceive_CommandName;
			uiCommandBaseImplementation.Hidden = false;
			uiCommandBaseImplementation.HelpTopic = "24325";
			uiCommandBaseImplementation.ImageName = "QuadriReceive.png";
			uiCommandBaseImplementation.ToolTipTitle = QuadriStringTable.QuadriReceive_ToolTip_Title;
			uiCommandBaseImplementation.ToolTipText = QuadriStringTable.QuadriReceive_ToolTip_Text;
			uiCommandBaseImplementation.ShortCaption = QuadriStringTable.QuadriReceive_ShortCaption;
			return uiCommandBaseImplementation;
		}
	}
}
