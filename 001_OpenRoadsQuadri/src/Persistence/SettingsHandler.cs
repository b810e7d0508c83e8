/*
 * Persists connector settings as JSON in a fixed settings.json under the user's local application
 * data folder. Load logs read or parse errors and falls back to default settings instead of
 * throwing. Save creates the folder first and lets write errors propagate to the caller.
 */
namespace OpenRoadsQuadri.Persistence
{
    using System;
    using System.IO;
    using Newtonsoft.Json;
    using Quadri;
    using Trimble.Quadri.ConnectorCommon.Logging;
    using Utilities.Proxies;

    internal class SettingsHandler : ISettingsHandler
    {
        private readonly ILogger _logger;
        private readonly IFileProxy _file;

        private string SettingsPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Example Vendor Solutions",
                "Quadri Connector for OpenRoads Designer",
                "settings.json");
        }

        public SettingsHandler(ILogger logger, IFileProxy file)
        {
            _logger = logger;
            _file = file;
        }

        public void Save(QuadriConnectorSettings settings)
        {
            var path = SettingsPath();
            _logger.Log("Saving settings...", LogEntryType.Info);
            // CreateDirectory does nothing when the folder already exists, so repeated saves work.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            _file.WriteAllText(path, JsonConvert.SerializeObject(settings));
        }
        public QuadriConnectorSettings Load()
        {
            var path = SettingsPath();
            try
            {
                if (_file.Exists(path))
                {
                    // A file containing the JSON literal null returns null here rather than
                    // default settings.
                    return JsonConvert.DeserializeObject<QuadriConnectorSettings>(_file.ReadAllText(path));
                }
            }
            catch (Exception e)
            {
                _logger.Log($"Unable to load {path}", LogEntryType.Error, e);
            }

            // Reached when the file is missing or could not be read, giving a fresh default
            // instance.
            return new QuadriConnectorSettings();
        }
    }
}
