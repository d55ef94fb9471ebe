/*
 * Handles cabinet archives, including a cabinet appended to a PE executable. Unpack first asks a
 * throwaway CabEngine whether the stream is a cabinet. If it is not, Offset walks the DOS and NT
 * headers to the end of the image and scans for the cabinet marker, and Unpack retries once on an
 * OffsetStream that starts there. Pack wraps any stream as a cabinet target without checking it.
 */
using IXVEVO.Manageability.Compression.Interfaces;
using IXVEVO.Manageability.Compression.Interop.Enums;
using IXVEVO.Manageability.Compression.Interop.Structures;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using System.IO;
using System.Runtime.InteropServices;

namespace IXVEVO.Manageability.Compression
{
    public class CompressionStreamCab : CompressionStream, ICompressionUnpackStream, ICompressionPackStream
    {
        private CompressionStreamCab(Stream archiveStream) : base(archiveStream)
        {
            Engine = new CabEngine();
        }

        private const uint ImageNtSignature = 0x00004550; // bytes PE\0\0

        /// <summary>
        /// Recurses at most once: the retry passes enableOffset as false, so a second failure
        /// returns null.
        /// </summary>
        private static ICompressionUnpackStream Unpack(Stream archiveStream, bool enableOffset)
        {
            // determine if CAB
            using (var cabEngine = new CabEngine())
            {
                // The probe reads through a DuplicateStream, while the returned handler wraps the
                // stream passed in and gets its own CabEngine.
                var cabCompressionStream = cabEngine.IsArchive(new DuplicateStream(archiveStream)) ? new CompressionStreamCab(archiveStream) : null;
                if (cabCompressionStream != null || !enableOffset)
                {
                    return cabCompressionStream;
                }

                // read the embedded offset and try unpacking again
                var offset = Offset(new DuplicateStream(archiveStream));
                // Offset returns -1 for "not found", so only a positive position triggers the
                // retry on the shifted stream.
                return offset > 0 ? Unpack(new OffsetStream(archiveStream, offset), false) : null;
            }
        }

        public static ICompressionUnpackStream Unpack(Stream archiveStream)
        {
            return Unpack(archiveStream, true);
        }

        public static ICompressionUnpackStream Unpack(string archivePath)
        {
            return Unpack(archivePath, Unpack);
        }

        public static ICompressionPackStream Pack(Stream archiveStream)
        {
            return new CompressionStreamCab(archiveStream);
        }

        /// <summary>
        /// Returns the stream position of the embedded cabinet, or -1 when the stream is not a PE
        /// image or no marker is found. It leaves the stream positioned at the result.
        /// </summary>
        private static long Offset(Stream archiveStream)
        {
            archiveStream.Position = 0;
            var br = new BinaryReader(archiveStream);
            var iSize = Marshal.SizeOf(typeof(ImageDosHeader));
            var bytes = br.ReadBytes(iSize);
            // The byte array is pinned so PtrToStructure can read it at a fixed address; the
            // handle is freed as soon as the struct is copied out.
            var bytesHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            var dosHeader = (ImageDosHeader)Marshal.PtrToStructure(bytesHandle.AddrOfPinnedObject(), typeof(ImageDosHeader));
            bytesHandle.Free();
            if (dosHeader.e_magic[0] != 'M' || dosHeader.e_magic[1] != 'Z')
            {
                return -1;
            }
            // e_lfanew is the file offset of the NT headers read next.
            archiveStream.Seek(dosHeader.e_lfanew, SeekOrigin.Begin);
            iSize = Marshal.SizeOf(typeof(ImageNtHeaders32));
            bytes = br.ReadBytes(iSize);
            bytesHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            var ntHeader = (ImageNtHeaders32)Marshal.PtrToStructure(bytesHandle.AddrOfPinnedObject(), typeof(ImageNtHeaders32));
            bytesHandle.Free();
            if (ntHeader.Signature != ImageNtSignature)
            {
                return -1;
            }
            // Guards the unsigned subtraction below, which would otherwise wrap around to a huge
            // start position.
            if (ntHeader.OptionalHeader.SizeOfImage < ntHeader.OptionalHeader.SectionAlignment * 2)
            {
                return -1;
            }

            // Example: SizeOfImage 0x5000 with SectionAlignment 0x1000 scans from 0x3000 up to
            // 0x25000.
            var iPos = ntHeader.OptionalHeader.SizeOfImage - (ntHeader.OptionalHeader.SectionAlignment * 2);
            var iMax = ntHeader.OptionalHeader.SizeOfImage + (ntHeader.OptionalHeader.SectionAlignment * 32);
            var signature = 0U;
            // Moves one byte at a time and stops four bytes before the end, so ReadUInt32 never
            // reads past the stream.
            for (; iPos < iMax && iPos + 4L <= archiveStream.Length; iPos++)
            {
                archiveStream.Seek(iPos, SeekOrigin.Begin);
                signature = br.ReadUInt32();
                if (signature != 0x4643534D)
                {
                    continue;
                }
                // Rewinds to the start of the marker so the stream is left at the cabinet.
                archiveStream.Seek(iPos, SeekOrigin.Begin);
                break;
            }
            // If the loop never ran, signature is still 0, so this also returns -1.
            return signature != 0x4643534D ? -1 : iPos;
        }
    }
}
