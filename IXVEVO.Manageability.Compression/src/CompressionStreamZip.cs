/*
 * Zip counterpart of CompressionStreamCab. Unpack asks a throwaway ZipEngine whether the stream
 * holds a zip archive; if it does, it wraps the original stream with a new ZipEngine, and
 * otherwise it returns null. Pack wraps any stream as a zip target without checking.
 */
using IXVEVO.Manageability.Compression.Interfaces;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Zip;
using System.IO;

namespace IXVEVO.Manageability.Compression
{
    public class CompressionStreamZip : CompressionStream, ICompressionUnpackStream, ICompressionPackStream
    {
        private CompressionStreamZip(Stream archiveStream) : base(archiveStream)
        {
            Engine = new ZipEngine();
        }

        public static ICompressionUnpackStream Unpack(Stream archiveStream)
        {
            // determine if a ZIP
            using (var zipEngine = new ZipEngine())
            {
                return zipEngine.IsArchive(new DuplicateStream(archiveStream)) ? new CompressionStreamZip(archiveStream) : null;
            }
        }

        public static ICompressionUnpackStream Unpack(string archivePath)
        {
            return Unpack(archivePath, Unpack);
        }

        public static ICompressionPackStream Pack(Stream archiveStream)
        {
            return new CompressionStreamZip(archiveStream);
        }
    }
}
