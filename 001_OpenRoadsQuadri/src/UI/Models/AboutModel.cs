/*
 * Plain data holder for a title and version string.
 */
namespace OpenRoadsQuadri.UI.Models
{
    class AboutModel
    {
        public string Title { get; set; }
        public string Version { get; set; }
    }
}
