/*
 * Computes area and volume figures for a mesh surface and returns them as invariant-culture
 * strings keyed by attribute name. Each call extracts a MeshElement from the header and scales its
 * raw values from UORs to metres. Areas are multiplied by the factor squared and volumes by the
 * factor cubed. If the first volume is effectively zero, a second, untoleranced calculation is
 * used instead.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    using System.Collections.Generic;
    using System.Globalization;
    using Proxies;
    using Utilities;

    internal class MeshSurfaceAttributesProvider : IMeshSurfaceAttributesProvider
    {
        private readonly Conversion _conversion;
        private readonly IMeshElementProvider _meshElementProvider;

        public MeshSurfaceAttributesProvider(Conversion conversion, IMeshElementProvider meshElementProvider)
        {
            _conversion = conversion;
            _meshElementProvider = meshElementProvider;
        }

        public Dictionary<string, string> GetMeshSurfaceAttributes(IMeshHeaderElementProxy meshHeader)
        {
            const int cutFillValue = 99;
            var meshElement = _meshElementProvider.ExtractMeshElement(meshHeader);
            // Example: with UorToMeter 0.001, a sloped area of 2,000,000 UOR² becomes 2 m².
            var slopeArea = meshElement.SlopedArea * _conversion.UorToMeter * _conversion.UorToMeter;
            var planarArea = meshElement.PlanarArea * _conversion.UorToMeter * _conversion.UorToMeter;
            var surfaceArea = meshElement.PolyfaceArea * _conversion.UorToMeter * _conversion.UorToMeter;
            // The private overload reuses the element already extracted instead of extracting it
            // again.
            var volume = GetMeshSurfaceVolume(meshElement);

            return new Dictionary<string, string>
            {
                { "CUTFILLVALUE", cutFillValue.ToString() },
                { "Slope Area", slopeArea.ToString("G", CultureInfo.InvariantCulture) },
                { "Planar Area", planarArea.ToString("G", CultureInfo.InvariantCulture) },
                { "Surface Area", surfaceArea.ToString("G", CultureInfo.InvariantCulture) },
                { "Volume", volume.ToString("G", CultureInfo.InvariantCulture) }
            };
        }

        /// <summary>
        /// Serves callers that need only the volume; it extracts its own MeshElement.
        /// </summary>
        public double GetMeshSurfaceVolume(IMeshHeaderElementProxy meshHeader)
        {
            var meshElement = _meshElementProvider.ExtractMeshElement(meshHeader);
            return GetMeshSurfaceVolume(meshElement);
        }

        private double GetMeshSurfaceVolume(IMeshElementProxy meshElement)
        {
            // Example: with UorToMeter 0.001, a volume of 1e9 UOR³ becomes 1 m³.
            var volume = meshElement.PolyfaceVolume * _conversion.UorToMeter * _conversion.UorToMeter * _conversion.UorToMeter;
            // If the helper judges the toleranced volume equal to zero, VolumeNoToleranceCheck is
            // used instead, and its result is returned even when it is also zero.
            if (GeometryHelper.AreVolumesEqual(volume, 0.0))
            {
                volume = meshElement.VolumeNoToleranceCheck * _conversion.UorToMeter * _conversion.UorToMeter *
                         _conversion.UorToMeter;
            }

            return volume;
        }
    }
}
