/*
 * Adds a command that opens the connector's settings view. Its caption, category, help topic, icon
 * and tooltips come from the resource string table. Execute first turns off the version number
 * check on the base class's QuadriVersion and then asks the shared connector to show the settings.
 * Any exception goes to the base class handler with the logger.
 */
using System;
using System.Runtime.InteropServices;
using Trimble.Sdk.UI;

namespace TBCQuadri
{
    [Guid("30080976-D493-4EB9-AB52-F81E9A9A8CF6")]
    [UiCommand]
    public class QuadriSettingsCmd : QuadriBaseCmd
    {
        public QuadriSettingsCmd(IClientSupport clientSupport) : base(clientSupport)
        {
        }

        public override void Execute(object parameters)
        {
            try
            {
                // Runs before ShowSettings, so the settings view opens with the version number
                // check already off.
                this.QuadriVersion.DisableVersionNumberCheck();
                _connector.ShowSettings(this);
            }
            catch (Exception ex)
            {
                HandleException(_logger, ex);
            }
        }

        protected override UiCommandBaseImplementation BuildCommand()
        {
            // Only the identifier is a literal; user-facing texts are read from QuadriStringTable,
            // so they follow its Culture setting.
            return new UiCommandBaseImplementation("QuadriSettings")
            {
                Caption = QuadriStringTable.QuadriSettings_Caption,
                Category = ToolCategoryStrings.Corridor,
                CommandName = QuadriStringTable.QuadriSettings_CommandName,
                Hidden = false,
                HelpTopic = "24325",
                ImageName = "QuadriSettings.png",
                ToolTipTitle = QuadriStringTable.QuadriSettings_ToolTip_Title,
                ToolTipText = QuadriStringTable.QuadriSettings_ToolTip_Text,
                ShortCaption = QuadriStringTable.QuadriSettings_ShortCaption,
            };
        }
    }
}
