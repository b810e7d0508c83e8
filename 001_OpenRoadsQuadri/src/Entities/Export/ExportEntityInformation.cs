/*
 * Base for the rows in the export list: shared id, names, Quadri type, selection and processing
 * state, with each subclass fixing its group label.
 */
using Trimble.Quadri.ConnectorCommon.UI.Models;

namespace OpenRoadsQuadri.Entities.Export
{
    public abstract class ExportEntityInformation
    {
        /// <summary>
        /// Each subclass returns a fixed label for its group.
        /// </summary>
        public abstract string EntityType { get; }
        public string Id { get; set; }

        public string Name { get; set; }

        public string TypeName { get; set; }

        public string QuadriType { get; set; }

        public bool Selected { get; set; }

        public EntityProcessedStatus Status { get; set; }

        public bool Processed { get; set; }
    }
}
