/*
 * Wraps a directory for the tools, exposing alias status, existence, child files and folders as
 * further wrappers, deletion and a size total; the underlying System.IO object stays reachable.
 */
using System.Collections.Generic;
using System.Threading;

namespace SystemToolsMac.Interfaces
{
    public interface IDirectoryInfo
    {
        bool IsAlias { get; }

        string Name { get; }
        string FullName { get; }

        bool Exists { get; }

        System.IO.DirectoryInfo WrappedDirectoryInfo { get; }
        IEnumerable<IFileInfo> GetFiles();
        IEnumerable<IDirectoryInfo> GetDirectories();


        void Delete(bool recursive);

        /// <summary>
        /// The size total takes a cancel token so a long walk can stop early.
        /// </summary>
        long CalculateSize(CancellationToken cancelToken);
    }
}
