/*
 * A UI command that shows the About information. Execute turns off the Quadri version-number check
 * and then asks the inherited connector to show the About view. BuildCommand supplies the caption,
 * category, help topic, image and tooltip texts from the string table.
 */
using System;
using System.Runtime.InteropServices;
using Trimble.Sdk.UI;
using Trimble.Vce.Interfaces.ExternalObject;

namespace TBCQuadri
{
  [Guid("410F90D6-863D-4D3E-9B15-DD6FB3126DD3")]
  [UiCommand]
  public class QuadriAboutCmd : QuadriBaseCmd
  {
    public QuadriAboutCmd(IClientSupport clientSupport)
       : base(clientSupport)
    {
    }

    public override void Execute(object parameters)
    {
      try
      {
        // Static call, so it acts on QuadriVersion at class level rather than through an injected
        // instance.
        QuadriVersion.DisableVersionNumberCheck();
        _connector.ShowAbout();
      }
      catch (Exception ex)
      {
        HandleException(_logger, ex);
      }
    }

    protected override UiCommandBaseImplementation BuildCommand()
    {
      return new UiCommandBaseImplementation("QuadriAbout")
      {
        Caption = QuadriStringTable.QuadriAbout_Caption,
        Category = ToolCategoryStrings.Corridor,
        CommandName = QuadriStringTable.QuadriAbout_CommandName,
        Hidden = false,
        HelpTopic = "24325",
        ImageName = "QuadriAbout.png",
        ToolTipTitle = QuadriStringTable.QuadriAbout_ToolTip_Title,
        ToolTipText = QuadriStringTable.QuadriAbout_ToolTip_Text,
        ShortCaption = QuadriStringTable.QuadriAbout_ShortCaption
      };
    }
  }
}
