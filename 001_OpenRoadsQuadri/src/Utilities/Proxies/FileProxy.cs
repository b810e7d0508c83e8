/*
 * Forwards each IFileProxy call straight to the matching static System.IO.File method, with no
 * added checks or handling.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace OpenRoadsQuadri.Utilities.Proxies
{
    [ExcludeFromCodeCoverage]
    public class FileProxy : IFileProxy
    {
        public void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);

        public string ReadAllText(string path) => File.ReadAllText(path);

        public bool Exists(string path) => File.Exists(path);
    }
}
