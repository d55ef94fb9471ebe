/*
 * Adapts one caller-owned archive stream to the engine's IPackStreamContext. Every archive write
 * goes to that stream, rewound to the start. Closing it does nothing, so CompressionStream keeps
 * ownership. Reading source files, naming the archive and options are passed to an
 * ArchiveFileStreamContext rooted at the source directory.
 */
using Microsoft.Deployment.Compression;
using System;
using System.IO;

namespace IXVEVO.Manageability.Compression
{
    internal class PackStreamContext : IPackStreamContext
    {
        private readonly Stream _archiveStream;
        private readonly ArchiveFileStreamContext _context;
        public PackStreamContext(Stream archiveStream, string srcDirectory)
        {
            _archiveStream = archiveStream;
            // The archive name is the file name when the stream is a FileStream, and otherwise the
            // stream's type name.
            var sAttributeFilename = archiveStream.GetType().ToString();
            if (archiveStream is FileStream fileStream)
                sAttributeFilename = new FileInfo(fileStream.Name).Name;
            _context = new ArchiveFileStreamContext(sAttributeFilename, srcDirectory, null);
        }
        public string GetArchiveName(int archiveNumber) => _context.GetArchiveName(archiveNumber);
        public Stream OpenArchiveWriteStream(int archiveNumber, string archiveName, bool truncate, CompressionEngine compressionEngine)
        {
            // archiveNumber, archiveName and truncate are ignored; the same stream is returned
            // each time.
            _archiveStream.Seek(0, SeekOrigin.Begin);
            return _archiveStream;
        }
        public void CloseArchiveWriteStream(int archiveNumber, string archiveName, Stream stream)
        {
        }
        public Stream OpenFileReadStream(string path, out FileAttributes attributes, out DateTime lastWriteTime) => _context.OpenFileReadStream(path, out attributes, out lastWriteTime);
        public void CloseFileReadStream(string path, Stream stream) => _context.CloseFileReadStream(path, stream);
        public object GetOption(string optionName, object[] parameters) => _context.GetOption(optionName, parameters);
    }
}
