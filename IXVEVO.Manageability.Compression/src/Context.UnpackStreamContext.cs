/*
 * Adapts one archive stream and a destination directory to the engine's IUnpackStreamContext. The
 * archive is always served as that same stream rewound to the start, and closing it is a no-op.
 * File writes go to an ArchiveFileStreamContext rooted at Directory, after SanitizePath and a
 * check that the resolved path stays inside that directory.
 */
using Microsoft.Deployment.Compression;
using System;
using System.IO;

namespace IXVEVO.Manageability.Compression
{
    internal class UnpackStreamContext : IUnpackStreamContext
    {
        private readonly Stream _archiveStream;
        private ArchiveFileStreamContext _context;
        private string _directory;

        public UnpackStreamContext(Stream archiveStream)
        {
            _archiveStream = archiveStream;
        }

        public string Directory
        {
            get
            {
                return _directory;
            }
            set
            {
                _directory = value;
                // Rebuilding the inner context here makes later writes land in the new folder.
                _context = new ArchiveFileStreamContext(string.Empty, _directory, null);
            }
        }

        public void CloseArchiveReadStream(int archiveNumber, string archiveName, Stream stream)
        {
        }
        public void CloseFileWriteStream(string path, Stream stream, FileAttributes attributes, DateTime lastWriteTime)
        {
            // Sanitized the same way as in OpenFileWriteStream, so the open and close calls see
            // the same path.
            _context.CloseFileWriteStream(CompressionStream.SanitizePath(path), stream, attributes, lastWriteTime);
        }
        public Stream OpenArchiveReadStream(int archiveNumber, string archiveName, CompressionEngine compressionEngine)
        {
            // Covers Contains calls, which never set Directory, so the inner context then gets a
            // null directory.
            if (_context == null)
            {
                _context = new ArchiveFileStreamContext(string.Empty, Directory, null);
            }

            _archiveStream.Seek(0, SeekOrigin.Begin);
            return _archiveStream;
        }
        public Stream OpenFileWriteStream(string path, long fileSize, DateTime lastWriteTime)
        {
            var relativePath = CompressionStream.SanitizePath(path);
            if (!IsWithinDirectory(relativePath))
            {
                // entries resolving outside the destination directory are skipped
                return null;
            }
            return _context.OpenFileWriteStream(relativePath, fileSize, lastWriteTime);
        }

        private bool IsWithinDirectory(string relativePath)
        {
            // A null or empty directory means the current directory. The trailing separator keeps
            // "C:\out2\x" from matching base "C:\out\".
            var baseDirectory = Path.GetFullPath(string.IsNullOrEmpty(_directory) ? "." : _directory);
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDirectory += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(Path.Combine(baseDirectory, relativePath ?? string.Empty));
            // Example: with base "C:\out\", the entry "..\x.txt" resolves to "C:\x.txt", fails
            // this ordinal case-insensitive prefix test, and is skipped.
            return fullPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase);
        }
    }
}
