/*
 * Builds one display row per result, joining its groups with " / " and turning its status into
 * text, and counts the succeeded results for the footer. All of this is fixed at construction, so
 * later changes to the model are not shown.
 */
using System.Linq;
using System.Windows;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Quadri.ConnectorCommon.UI.Utilities;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    /// <summary>
    /// Lists the outcome of a send or receive, one line per entity under its group.
    /// </summary>
    public partial class SummaryForm : Window, ISummaryForm
    {
        private readonly IWindowsUtilities _windowsUtilities;

        public SummaryForm(IWindowsUtilities windowsUtilities, SummaryModel model)
        {
            _windowsUtilities = windowsUtilities;
            InitializeComponent();
            Title = model.Export ? "Send to Quadri - Summary" : "Receive from Quadri - Summary";
            // A null ParentNodes list gives an empty group; ["Road", "Design"] becomes "Road /
            // Design".
            ResultList.ItemsSource = model.Results
                .Select(result => new
                {
                    Group = string.Join(" / ", result.ParentNodes ?? Enumerable.Empty<string>()),
                    result.Name,
                    Status = StatusText(result.Status)
                })
                .ToList();
            // Aliases such as OK or Added share Succeeded's value, so they count too; with 5
            // results, "3 of 5 succeeded" means two had another outcome.
            CountText.Text = string.Format("{0} of {1} succeeded.",
                model.Results.Count(result => result.Status == EntityProcessedStatus.Succeeded), model.Results.Count);
        }

        public void EnsureClosed()
        {
            _windowsUtilities.EnsureClosed(this);
        }

        /// <summary>
        /// Statuses without their own case, such as NotProcessed, fall through to the default text.
        /// </summary>
        private static string StatusText(EntityProcessedStatus status)
        {
            switch (status)
            {
                case EntityProcessedStatus.Succeeded: return "OK";
                case EntityProcessedStatus.Skipped: return "Skipped";
                case EntityProcessedStatus.Failed: return "Failed";
                case EntityProcessedStatus.ProcessingError: return "Processing error";
                case EntityProcessedStatus.NotSupported: return "Not supported";
                case EntityProcessedStatus.Conflict: return "Conflict";
                default: return "Not processed";
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
