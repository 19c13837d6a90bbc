/*
 * Mirrors the System.IO.FileInfo members the tools read, adds alias detection and keeps the
 * wrapped object reachable.
 */
using System;

namespace SystemToolsMac.Interfaces
{
    public interface IFileInfo
    {
        System.IO.FileInfo WrappedFileInfo { get; }
        long Length { get; }
        DateTime LastWriteTimeUtc { get; }
        string Name { get; }
        string DirectoryName { get; }

        bool Exists { get; }

        string FullName { get; }

        bool IsAlias { get; }


        void Delete();
    }
}
