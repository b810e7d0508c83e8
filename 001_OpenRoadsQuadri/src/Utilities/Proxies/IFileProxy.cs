/*
 * File operations behind an interface; FileProxy implements them over System.IO.File.
 */
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.Utilities.Proxies
{
    public interface IFileProxy
    {
        void WriteAllText(string path, string contents);
        
        string ReadAllText(string path);
            
        bool Exists(string path);
    }
}
