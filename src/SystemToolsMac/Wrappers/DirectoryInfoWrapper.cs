/*
 * Puts a System.IO.DirectoryInfo behind the IDirectoryInfo interface the scanners use. The listing
 * methods wrap each child in a FileInfoWrapper or DirectoryInfoWrapper, and the alias test goes
 * through IOHelper on the full path. Size is computed by a FastDirectory that each wrapper creates
 * for itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SystemToolsMac.Interfaces;
using SystemToolsMac.Util;
using SystemToolsNative;

namespace SystemToolsMac.Wrappers
{
    public class DirectoryInfoWrapper : IDirectoryInfo
    {
        readonly DirectoryInfo _directoryInfo;
        readonly FastDirectory _fd;

        /// <summary>
        /// The path string goes to DirectoryInfo, so a relative path resolves against the current
        /// directory.
        /// </summary>
        public DirectoryInfoWrapper(string directory) : this(new DirectoryInfo(directory))
        {
        }

        public DirectoryInfoWrapper(DirectoryInfo di)
        {
            _directoryInfo = di;
            _fd = new FastDirectory();
        }

        public DirectoryInfo WrappedDirectoryInfo
        {
            get { return _directoryInfo; }
        }

        public string FullName
        {
            get { return _directoryInfo.FullName; }
        }

        public string Name
        {
            get { return _directoryInfo.Name; }
        }

        public bool IsAlias
        {
            get
            {
                return IOHelper.DirectoryIsAlias(this);
            }
        }

        public bool Exists
        {
            get
            {
                return _directoryInfo.Exists;
            }
        }

        /// <summary>
        /// An iterator: the directory is read on the first enumeration, not on this call, so an
        /// error for a missing or unreadable folder surfaces in the caller's foreach.
        /// </summary>
        public IEnumerable<IFileInfo> GetFiles()
        {
            FileInfo[] fileInfos = _directoryInfo.GetFiles();
            foreach (FileInfo fileInfo in fileInfos) { yield return new FileInfoWrapper(fileInfo); }
        }

        public IEnumerable<IDirectoryInfo> GetDirectories()
        {
            DirectoryInfo[] dirInfos = _directoryInfo.GetDirectories();
            foreach (DirectoryInfo dirInfo in dirInfos) { yield return new DirectoryInfoWrapper(dirInfo); }
        }

        public void Delete(bool recursive)
        {
            _directoryInfo.Delete(recursive);
        }

        public long CalculateSize(CancellationToken cancellationToken)
        {
            return _fd.CalculateDirectorySize(_directoryInfo.FullName);
        }
    }
}
