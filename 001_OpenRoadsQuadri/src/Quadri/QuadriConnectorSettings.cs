/*
 * Holds the export and import options plus a Proposed or Existing lifecycle state, with defaults
 * set by property initializers. Clone builds a separate copy field by field, so an editor can
 * change the copy and leave the original as it was. Enum values are copied directly, and
 * ECPropertySettings gets a fresh instance.
 */
using OpenRoadsQuadri.OpenRoads;
using System;

namespace OpenRoadsQuadri.Quadri
{
    public class QuadriConnectorSettings :  ICloneable
    {
        public enum LifeCycleState
        {
            Proposed, Existing
        }

        public QuadriConnectorSettings ()
        {
        }

        /// <summary>
        /// ECPropertySettings is copied too, so a dialog editing the clone leaves the original
        /// untouched.
        /// </summary>
        public object Clone()
        {
            // Only EvaluateECExpressions and ExportAllECProperties are carried into the new
            // ECPropertySettings, and the line throws NullReferenceException if ECPropertySettings
            // has been set to null.
            var clone = new QuadriConnectorSettings()
            {
                ExportActiveModelOnly = this.ExportActiveModelOnly,
                ExportActiveProfileOnly = this.ExportActiveProfileOnly,
                ImportToActiveModelOnly = this.ImportToActiveModelOnly,
                LaunchConversionRuleEditor = this.LaunchConversionRuleEditor,
                ECPropertySettings = new ECPropertySettings { EvaluateECExpressions = this.ECPropertySettings.EvaluateECExpressions, ExportAllECProperties = this.ECPropertySettings.ExportAllECProperties },
                State = this.State,
            };
            return clone;
        }

        public bool ExportActiveModelOnly { get; set; } = true;
        public bool ExportActiveProfileOnly { get; set; } = true;
        public bool ImportToActiveModelOnly { get; set; } = true;
        public bool LaunchConversionRuleEditor { get; set; } = false;
        /// <summary>
        /// Starts as a new instance, so Clone can read it as long as nobody assigns null.
        /// </summary>
        public ECPropertySettings ECPropertySettings { get; set; } = new ECPropertySettings();
        public LifeCycleState State { get; set; } = LifeCycleState.Proposed;
             
    }
}
