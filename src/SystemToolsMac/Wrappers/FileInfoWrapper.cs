/*
 * Puts a System.IO.FileInfo behind the IFileInfo interface so scanners can read a file's name,
 * path, size and write time and can delete it. Most members are virtual and forward straight to
 * the wrapped FileInfo, while IsAlias asks IOHelper about the full path.
 */
using System;
using System.IO;
using SystemToolsMac.Interfaces;
using SystemToolsMac.Util;

namespace SystemToolsMac.Wrappers
{
    public class FileInfoWrapper : IFileInfo
    {
        readonly FileInfo _fileInfo;

        public FileInfoWrapper(string filePath) : this(new FileInfo(filePath))
        {
        }

        public FileInfoWrapper(FileInfo fi)
        {
            _fileInfo = fi;
        }

        public FileInfo WrappedFileInfo
        {
            get { return _fileInfo; }
        }

        public virtual long Length
        {
            get
            {
                // FileInfo throws FileNotFoundException here when the file does not exist, and
                // AddFile reads this for every file it records.
                return _fileInfo.Length;
            }
        }

        public virtual DateTime LastWriteTimeUtc
        {
            get
            {
                return _fileInfo.LastWriteTimeUtc;
            }
        }

        public virtual String Name
        {
            get
            {
                return _fileInfo.Name;
            }
        }

        public virtual String DirectoryName
        {
            get
            {
                return _fileInfo.DirectoryName;
            }
        }

        public virtual Boolean Exists
        {
            get
            {
                return _fileInfo.Exists;
            }
        }

        public virtual String FullName
        {
            get
            {
                return _fileInfo.FullName;
            }
        }

        public bool IsAlias
        {
            get
            {
                // Not cached: each read queries the filesystem again.
                return IOHelper.FileIsAlias(this);
            }
        }

        public void Delete()
        {
            _fileInfo.Delete();
        }
    }
}
