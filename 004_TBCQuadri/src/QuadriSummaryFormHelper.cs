/*
 * Collects one result row for each imported or exported object and shows them in a summary window.
 * Callers add rows with the Add methods and then call ShowSummaryForm, passing the direction.
 * Clear empties the rows and closes any open form, ready for the next run.
 */
using System.Collections.Generic;
using Novapoint.Service.TaskConnector;
using TBCQuadri.Utilities;
using Trimble.Quadri.ConnectorCommon.UI;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Quadri.ConnectorCommon.UI.Utilities;

namespace TBCQuadri
{
	internal class QuadriSummaryFormHelper
	{
		/// <summary>
		/// Null until ShowSummaryForm runs, and null again after Clear.
		/// </summary>
		private ISummaryForm _summaryForm;

		private readonly List<SummaryData> _results;
		private readonly IWindowsUtilities _windowsUtilities;

		public QuadriSummaryFormHelper()
		{
			_summaryForm = null;

			_results = new List<SummaryData>();
			_windowsUtilities = new WindowsUtilities();
		}

		public void Clear()
		{
			_results.Clear();
			// The null-conditional call lets Clear run when no form was ever shown.
			_summaryForm?.EnsureClosed();
			_summaryForm = null;
		}

		public void ShowSummaryForm(bool export)
		{
			_summaryForm = new SummaryForm(_windowsUtilities,
					new SummaryModel
					{
						Export = export,
						Results = _results
					});

			_summaryForm.Show();
			_summaryForm.Activate();
		}

		public void AddImportSuccess(string name, Feature feature)
		{
			// A null or empty name falls back to the feature's own name; the single parent node is
			// the feature's Quadri type.
			if (string.IsNullOrEmpty(name))
			{
				name = QuadriObjectUtilities.GetFeatureName(feature);
			}

			_results.Add(new SummaryData
			{
				Name = name,
				Status = EntityProcessedStatus.OK,
				ParentNodes = new List<string> { QuadriObjectUtilities.GetQuadriType(feature) }
			});
		}

		public void AddImportFailure(string name, Feature feature, EntityProcessedStatus reason)
		{
			if (string.IsNullOrEmpty(name))
			{
				name = QuadriObjectUtilities.GetFeatureName(feature);
			}

			_results.Add(new SummaryData
			{
				Name = name,
				Status = reason,
				ParentNodes = new List<string> { QuadriObjectUtilities.GetQuadriType(feature) }
			});
		}

		/// <summary>
		/// Export rows keep the name exactly as given, with no fallback, and group under the type
		/// string the caller passes.
		/// </summary>
		public void AddExportSuccess(string name, string tbcType)
		{
			_results.Add(new SummaryData
			{
				Name = name,
				Status = EntityProcessedStatus.OK,
				ParentNodes = new List<string> { tbcType }
			});
		}

		public void AddExportFailure(string name, EntityProcessedStatus reason, string tbcType)
		{
			_results.Add(new SummaryData
			{
				Name = name,
				Status = reason,
				ParentNodes = new List<string> { tbcType }
			});
		}
	}
}
