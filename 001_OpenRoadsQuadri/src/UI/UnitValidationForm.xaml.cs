/*
 * Modal WPF dialog that shows the OpenRoads unit system beside the Quadri unit system and lets the
 * user continue or cancel. The constructor turns each unit into display text through the two
 * GetUnitText overloads and binds the pair through a UnitValidationViewModel. Each button handler
 * sets DialogResult, which becomes the value ShowDialog returns.
 */
using Bentley.CifNET.Formatting;
using Cyvovo.Novapoint.Service;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using OpenRoadsQuadri.Properties;

namespace OpenRoadsQuadri.UI
{
    internal partial class UnitValidationForm : Window, IUnitValidationForm
    {
         public UnitValidationForm(Bentley.CifNET.Formatting.UnitSystem ordUnit, UnitSystemQuadri quadriUnit)
        {
            this.InitializeComponent();

            this.DataContext = new UnitValidationViewModel
            {
                OpenRoadsUnit = GetUnitText(ordUnit),
                QuadriUnit = GetUnitText(quadriUnit)
            };
        }

        /// <summary>
        /// Meter, International Foot and US Survey Foot map to resource strings; any other member
        /// falls back to its enum name.
        /// </summary>
        private string GetUnitText(Bentley.CifNET.Formatting.UnitSystem ordUnit)
        {
            switch (ordUnit)
            {
                case Bentley.CifNET.Formatting.UnitSystem.Meter:
                    return ORDResources.UnitMetric;
                case Bentley.CifNET.Formatting.UnitSystem.InternationalFoot:
                    return ORDResources.UnitInterFeet;
                case Bentley.CifNET.Formatting.UnitSystem.USSurveyFoot:
                    return ORDResources.UnitSurveyFeet;
                default:
                    return ordUnit.ToString();
            }
        }

        /// <summary>
        /// Metric wins whatever the foot type. Imperial needs International or Survey foot; any
        /// other pairing returns the unit system name alone.
        /// </summary>
        private string GetUnitText(UnitSystemQuadri quadriUnit)
        {
            if (Cyvovo.Novapoint.Service.UnitSystem.Metric == quadriUnit.UnitSystem)
            {
                return ORDResources.UnitMetric;
            }
            if (Cyvovo.Novapoint.Service.UnitSystem.Imperial == quadriUnit.UnitSystem && FootType.InternationalFoot == quadriUnit.FootType)
            {
                return ORDResources.UnitInterFeet;
            }
            if (Cyvovo.Novapoint.Service.UnitSystem.Imperial == quadriUnit.UnitSystem && FootType.SurveyFoot == quadriUnit.FootType)
            {
                return ORDResources.UnitSurveyFeet;
            }

            return quadriUnit.UnitSystem.ToString();
        }

        private void ImportExportAnywayClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }

    /// <summary>
    /// Plain holder with no change notification, so the texts set in the constructor are what the
    /// bindings show.
    /// </summary>
    internal class UnitValidationViewModel
    {
        public string OpenRoadsUnit { get; set; }

        public string QuadriUnit { get; set; }
    }
}
