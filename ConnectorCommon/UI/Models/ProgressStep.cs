/*
 * Stage that a progress report belongs to, carried in ProgressStatus.Step.
 */
namespace Trimble.Quadri.ConnectorCommon.UI.Models
{
    public enum ProgressStep
    {
        Idle,
        Preparations,
        Step1,
        InProgress
    }
}
