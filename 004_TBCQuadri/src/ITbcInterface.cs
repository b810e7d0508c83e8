/*
 * Declares how Novapoint geometry (Quadri solids, extrusion solids, task alignments and NDAPI
 * shapes) becomes entities in a Trimble.Vce project. Most methods take the target project, a name,
 * a layer serial number and a colour, and return the created entity. That entity is usually an
 * ISnapIn, but design curves come back as a Linestring and points as a Coordinates Point.
 */
using System.Collections.Generic;
using System;
using System.Drawing;

using System.Xml.Serialization;
using Trimble.Vce.Coordinates;
using Trimble.Vce.Gem;
using Trimble.Vce.Utility;
using Trimble.Vce.Interfaces;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.Point;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;
using Trimble.Vce.Data;
using Trimble.Vce.Data.Construction.IFC;
using Trimble.Vce.Interfaces.BIMInterfaces;

namespace TBCQuadri
{
    public interface ITbcInterface
    {

        ISnapIn CreateTbcSolidFromQuadriSolid(IProject project, Cyvovo.Novapoint.Service.Geometry.Geometry g, Color color, string name, uint layerserial, string taskname);
        /// <summary>
        /// Unlike the plain solid import, this overload also takes a classification string and a
        /// logger.
        /// </summary>
        ISnapIn CreateTbcSolidFromQuadriExtrusionSolid(IProject project, NDAPI_ExtrusionSolid extrusionSolid, Color color, string name, string classification, uint layerserial, string taskname, Microsoft.Extensions.Logging.ILogger logger);


        /// <summary>
        /// Takes no name argument. It needs the alignment task's Guid, a type string and a list of
        /// ReferentData entries instead.
        /// </summary>
        ISnapIn ImportAlignment(IProject proj, Guid alignmentTaskGuid, Novapoint.Service.TaskConnector.Alignment al, uint layerserial, Color color, string tbctype, List<TBCQuadri.Utilities.QuadriObjectUtilities.ReferentData> stationEq, Microsoft.Extensions.Logging.ILogger logger);
        ISnapIn ImportNDAPI_Arc3P(IProject proj, NDAPI_Arc3P arcNP, string name, uint layerserial, Color color);
        ISnapIn ImportNDAPI_Circle(IProject proj, NDAPI_Circle circle, string name, uint layerserial, Color color);
        ISnapIn ImportNDAPI_Curve(IProject proj, NDAPI_Curve line, string name, uint layerserial, Color color, bool breakline = false);
        Trimble.Vce.Alignment.Linestring.Linestring ImportNDAPI_DesignCurve(IProject proj, NDAPI_DesignCurve line, string name, uint layerserial, Color color);
        ISnapIn ImportNDAPI_LineString(IProject proj, NDAPI_LineString line, string name, uint layerserial, Color color);
        Trimble.Vce.Coordinates.Point ImportNDAPI_Point(IProject proj, NDAPI_Point point, string name, uint layerserial, Color color);

        /// <summary>
        /// Returns whether the extrusion solid counts as a pipe. Because diameter and thickness are
        /// out parameters, C# requires both to be assigned on every return, including false.
        /// </summary>
        bool ExtrusionSolidIsPipe(NDAPI_ExtrusionSolid es, out double diameter, out double thickness);
    }
}
