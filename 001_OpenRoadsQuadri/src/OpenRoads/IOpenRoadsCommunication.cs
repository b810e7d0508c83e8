/*
 * Facade over the running OpenRoads session. It exposes the active DGN file, model and model info,
 * the read-only state and the master-units-to-meter factor. It also starts transactions, lists
 * graphic elements, refreshes the UI now or later, and produces the ExportedData that the summary
 * and export tree are built from.
 */
using Trimble.Quadri.ConnectorCommon.UI;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Persistence;
using OpenRoadsQuadri.Quadri;
using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads
{
    internal interface IOpenRoadsCommunication
    {
        IDgnFileProxy ActiveDgnFile { get; }
        string ActiveFileName { get; }
        IModelInfoProxy ActiveModelInfo { get; }
        bool ActiveModelReadOnly { get; }
        IDgnModelProxy ActiveModel { get; }
        double MasterUnitsToMeter { get; }
        ITransaction StartTransaction();
        /// <summary>
        /// The flag selects whether only the active model's elements are listed.
        /// </summary>
        IEnumerable<IElementProxy> GetGraphicElements(bool exportActiveModelOnly);
        void UpdateUI();
        void ImmediateUpdateUI();
        /// <summary>
        /// The bool chooses whether geometry is collected along with entity information, and the
        /// settings, progress and selection handler come from the caller.
        /// </summary>
        ExportedData GetExportData(bool collectGeometry, QuadriConnectorSettings settings, IProgress progress, ISelectionHandler selectionHandler);
    }
}
