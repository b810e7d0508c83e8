using System.Collections.Generic;
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.UI.Models;

namespace OpenRoadsQuadri.Entities.Export
{
    public class ExportFeature
    {
        public Feature Feature { get; set; }

        public string ExternalId { get; set; }
    }

    // Quadri structure on OpenRoads requires a custom class to supply attributes that will not be part of Alignment but something else like feature or surface
    public class ExportAlignment
    {
        public Alignment Alignment { get; set; }

        public List<KeyValuePair<string, string>> Attributes { get; set; }

        public string ExternalId { get; set; }
    }

    class AlignmentExportEntityInformation : ExportEntityInformation
    {
        public override string EntityType => "Alignment";
    }
}
