namespace OpenRoadsQuadri.Utilities.Proxies
{
    /// <summary>
    /// Wraps text-file reading, writing and existence checks so tests can substitute them without
    /// touching the disk.
    /// </summary>
    public interface IFileProxy
    {
        /// <summary>
        ///     Runs System Dot File WriteAllText routine
        /// </summary>
        /// <param name="path">path to file</param>
        /// <param name="contents">the strings of contents of file</param>
        void WriteAllText(string path, string contents);

        /// <summary>
        ///     Run System.IO.File.ReadAllText(path)
        /// </summary>
        /// <param name="path">path to file</param>
        /// <returns>the contents of the file</returns>
        string ReadAllText(string path);

        /// <summary>
        ///     System.IO.File.Exists(path)
        /// </summary>
        /// <param name="path">path to file</param>
        /// <returns>boolean flag with the fact if the path is determined to be a pre-existing file</returns>
        bool Exists(string path);
    }
}
