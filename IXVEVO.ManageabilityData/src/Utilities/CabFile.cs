/*
 * Extracts every file from a cabinet held in a stream by driving cabinet.dll's FDI engine through
 * managed callbacks. CabFile pins an error record and builds an FDIHelper, which gives FDICreate
 * function pointers for allocation, open, read, seek, write and close. FDICopy then calls back
 * into those while it walks the archive. Opens are answered with a StreamHandle over the shared
 * stream. Each COPY_FILE notification creates an Entry whose GCHandle acts as the native file
 * handle for later writes, and on CLOSE_FILE_INFO the Entry is passed to the caller's delegate or
 * has already been written to disk, then disposed and its handle freed.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace IXVEVO.ManageabilityData.Utilities
{
    // Requires cabinet.dll to be present on the machine.
    public class CabFile : IDisposable
    {
        /// <summary>
        /// Members number from zero in declaration order, so this order must match the error codes
        /// cabinet.dll reports in fdie.
        /// </summary>
        public enum FDIERROR
        {
            NONE,
            CABINET_NOT_FOUND,
            NOT_A_CABINET,
            UNKNOWN_CABINET_VERSION,
            CORRUPT_CABINET,
            ALLOC_FAIL,
            BAD_COMPR_TYPE,
            MDI_FAIL,
            TARGET_FILE,
            RESERVE_MISMATCH,
            WRONG_CABINET,
            USER_ABORT
        }

        /// <summary>
        /// Marshalled from the pointer FDI passes to the notify callback; field order and packing
        /// decide where each value is read, so fields must not be reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class FDINOTIFICATION
        {
            public Int32 cb;
            public string psz1;
            public string psz2;
            public string psz3;
            public IntPtr pv;
            /// <summary>
            /// On CLOSE_FILE_INFO this holds the handle returned for COPY_FILE, which is the
            /// Entry's GCHandle.
            /// </summary>
            public IntPtr hf;
            public UInt16 date;
            public UInt16 time;
            public UInt16 attribs;
            public UInt16 setID;
            public UInt16 iCabinet;
            public UInt16 iFolder;
            public FDIERROR fdie;
        }

        /// <summary>
        /// Gives each object a GCHandle to itself so it can pass through native code as an opaque
        /// IntPtr and be recovered by casting back to GCHandle; the handle keeps the object
        /// reachable until Free is called.
        /// </summary>
        public abstract class HandleBase
        {
            protected GCHandle _Handle;
            public IntPtr Handle { get { return (IntPtr)_Handle; } }
        }

        /// <summary>
        /// Read and seek view over the cabinet stream that hides the first Offset bytes, so FDI
        /// sees position 0 as the start of the cabinet.
        /// </summary>
        private class StreamHandle : HandleBase
        {
            private readonly Stream _Stream;
            private long Offset { get; }
            /// <summary>
            /// Relative to Offset and kept per handle, so several open handles on the same stream
            /// track their own positions.
            /// </summary>
            private long Position { get; set; }

            public StreamHandle(Stream stream, long offset)
            {
                // Freed only in FnClose, when FDI closes this file.
                _Handle = GCHandle.Alloc(this);
                _Stream = stream;
                Offset = offset; // usefull to read a cab that is inside another file or inside a file that start with some signature
                Position = 0;
            }

            public int Read(byte[] pv, int cb)
            {
                // Caps the read at what remains after Offset + Position: with Length 1000, Offset
                // 100, Position 850 and cb 100 this gives min(50, 100) = 50; at or past the end
                // the result is zero or less and nothing is read.
                int read = (int)Math.Min(_Stream.Length - Position - Offset, cb);
                if (read > 0)
                {
                    // The underlying position is set before every read because another handle may
                    // have moved it.
                    _Stream.Position = Offset + Position;
                    _Stream.Read(pv, 0, read);
                    Position += read;
                }
                return read;
            }

            /// <summary>
            /// Turns FDI's seek into a Position relative to Offset and returns the new position.
            /// </summary>
            public long Seek(int distance, SeekOrigin seektype)
            {
                switch (seektype)
                {
                    case SeekOrigin.Begin: Position = distance; break;
                    case SeekOrigin.Current: Position += distance; break;
                    // Measured from the cabinet's end: with Length 1000 and Offset 100, a distance
                    // of 0 gives 900, the cabinet's size.
                    default: Position = _Stream.Length + distance - Offset; break; // SeekOrigin.End
                }
                return Position;
            }
        }

        /// <summary>
        /// One archived file, created on COPY_FILE; in callback mode its bytes collect in Data, in
        /// folder mode they go to a FileStream opened on the first write.
        /// </summary>
        public class Entry : HandleBase, IDisposable
        {
            private bool _disposed;
            private FileStream _FS;
            public string Name { get; }
            public int Size { get; }
            public DateTime LastWriteTime { get; }
            public MemoryStream Data { get; private set; }

            /// <summary>
            /// memoryStream is true only in callback mode, so Data stays null when writing to a
            /// folder.
            /// </summary>
            public Entry(FDINOTIFICATION fdin, bool memoryStream)
            {
                // This handle is what COPY_FILE returns to FDI; it comes back as hf in FnWrite and
                // CLOSE_FILE_INFO.
                _Handle = GCHandle.Alloc(this);
                Name = fdin.psz1;
                Size = fdin.cb;
                // Decodes the FAT layout: date bits 9-15 are years after 1980, 5-8 month, 0-4 day;
                // time bits 11-15 hour, 5-10 minute, 0-4 seconds halved. Time 29649 gives hour 14,
                // minute 30 and a seconds field of 17, so 34 seconds.
                LastWriteTime = new DateTime(1980 + GetMask(fdin.date, 9, 15), GetMask(fdin.date, 5, 8), GetMask(fdin.date, 0, 4),
                    GetMask(fdin.time, 11, 15), GetMask(fdin.time, 5, 10), 2 * GetMask(fdin.time, 0, 4));
                if (memoryStream)
                {
                    Data = new MemoryStream();
                }
            }

            ~Entry()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The file stream and buffer are released only from Dispose; the finalizer path just
            /// marks the object disposed.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        if (_FS != null)
                        {
                            _FS.Close();
                            _FS.Dispose();
                        }
                        _FS = null;

                        if (Data != null)
                        {
                            Data.Dispose();
                        }
                        // With Data cleared, a delegate that kept the Entry can no longer read it,
                        // so callbacks must copy what they need before returning.
                        Data = null;
                    }
                    _disposed = true;
                }
            }

            public int Write(byte[] pv, int cb)
            {
                // Returning cb tells FDI every byte was taken.
                Data.Write(pv, 0, cb);
                return cb;
            }

            /// <summary>
            /// Folder mode: the first call resolves the target path and creates the file, later
            /// calls append to it.
            /// </summary>
            public int Write(string destFolder, byte[] pv, int cb)
            {
                if (_FS == null)
                {
                    var baseFolder = Path.GetFullPath(destFolder);
                    // A leading separator is dropped so Path.Combine keeps the result under
                    // baseFolder instead of treating Name as rooted.
                    var fileInfo = new FileInfo(Path.Combine(baseFolder,
                        Name[0] == Path.DirectorySeparatorChar ? Name.Substring(1) : Name));
                    // The full name, after segments such as ".." are resolved, must still start
                    // with the folder, otherwise nothing is written.
                    if (!IsInsideFolder(baseFolder, fileInfo.FullName))
                    {
                        return -1; // tells FDI that the write failed
                    }
                    // Creates any subfolders named in the entry path first; FileMode.Create
                    // overwrites an existing file.
                    fileInfo.Directory.Create();
                    _FS = new FileStream(fileInfo.FullName, FileMode.Create);
                }
                _FS.Write(pv, 0, cb);
                return cb;
            }

            private static bool IsInsideFolder(string folder, string path)
            {
                // The trailing separator stops a sibling such as C:\out2 from matching the folder
                // C:\out; case is ignored as in Windows paths.
                string prefix = folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
                return path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Returns bits startByte through endByte of value as a number with startByte as bit 0:
            /// value 88 (binary 1011000) with 3..6 has bits 3, 4 and 6 set, giving 1 + 2 + 8 = 11.
            /// </summary>
            private int GetMask(int value, byte startByte, byte endByte)
            {
                int mask = 0, multiplicator = 1;
                for (byte i = startByte; i <= endByte; i++)
                {
                    if ((value & (1 << i)) != 0)
                    {
                        mask += multiplicator;
                    }
                    multiplicator *= 2;
                }
                return mask;
            }
        }

        /// <summary>
        /// Compared against the integer type FDI passes to the notify callback, so declaration
        /// order sets each value.
        /// </summary>
        internal enum FDINOTIFICATIONTYPE
        {
            CABINET_INFO,
            PARTIAL_FILE,
            COPY_FILE,
            CLOSE_FILE_INFO,
            NEXT_CABINET,
            ENUMERATE
        }

        /// <summary>
        /// Owns the FDI context and the callbacks cabinet.dll calls during FDICopy, and keeps the
        /// current extraction mode between an ExtractFiles call and the callbacks it triggers.
        /// </summary>
        private class FDIHelper : IDisposable
        {
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate IntPtr FNALLOC(int cb);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate int FNCLOSE(IntPtr hf);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate IntPtr FNFDINOTIFY(FDINOTIFICATIONTYPE fdint, [In] FDINOTIFICATION pfdin);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate void FNFREE(IntPtr pv);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            private delegate IntPtr FNOPEN(string pszFile, int oflag, int pmode);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate int FNREAD(IntPtr hf, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pv, int cb);

            /// <summary>
            /// SeekOrigin's Begin, Current and End are 0, 1 and 2, the same values as the C seek
            /// origins, so FDI's value maps directly.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate int FNSEEK(IntPtr hf, int dist, SeekOrigin seektype);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate int FNWRITE(IntPtr hf, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pv, int cb);

            /// <summary>
            /// Exactly one of these two is set per extraction; FnWrite and FnNotifyExtract choose
            /// the mode from them.
            /// </summary>
            private ExtractedFile _ExtractedFileDelegate;
            private string _DestFolder;
            private readonly CabFile _CabFile;
            private bool _disposed;

            /// <summary>
            /// Holding the delegates keeps them alive as long as this helper; cabinet.dll keeps
            /// only raw function pointers, which would dangle if the delegates were collected.
            /// </summary>
            private FNALLOC FuncAlloc { get; }
            private FNFREE FuncFree { get; }
            private FNOPEN FuncOpen { get; }
            private FNCLOSE FuncClose { get; }
            private FNREAD FuncRead { get; }
            private FNWRITE FuncWrite { get; }
            private FNSEEK FuncSeek { get; }
            private FNFDINOTIFY FuncNotifyExtract { get; }
            private IntPtr Hfdi { get; set; }

            public FDIHelper(CabFile cabFile, GCHandle erfHandle)
            {
                _CabFile = cabFile;

                FuncAlloc = FnAlloc;
                FuncFree = FnFree;
                FuncOpen = FnOpen;
                FuncClose = FnClose;
                FuncRead = FnRead;
                FuncWrite = FnWrite;
                FuncSeek = FnSeek;
                FuncNotifyExtract = FnNotifyExtract;

                // The pinned ERF address lets FDI write error details that CabFile.ErrInfo later
                // reads.
                Hfdi = FDICreate(
                    Marshal.GetFunctionPointerForDelegate(FuncAlloc),
                    Marshal.GetFunctionPointerForDelegate(FuncFree),
                    Marshal.GetFunctionPointerForDelegate(FuncOpen),
                    Marshal.GetFunctionPointerForDelegate(FuncRead),
                    Marshal.GetFunctionPointerForDelegate(FuncWrite),
                    Marshal.GetFunctionPointerForDelegate(FuncClose),
                    Marshal.GetFunctionPointerForDelegate(FuncSeek),
                    -1 /* CpuUnknown - best choice to detect what to use */,
                    erfHandle.AddrOfPinnedObject());
            }

            ~FDIHelper()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// FDIDestroy runs from both Dispose and the finalizer since the context is unmanaged;
            /// zeroing Hfdi keeps it from being destroyed twice.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (Hfdi != IntPtr.Zero)
                    {
                        FDIDestroy(Hfdi);
                        Hfdi = IntPtr.Zero;
                    }

                    _disposed = true;
                }
            }

            /// <summary>
            /// Callback mode: each file is buffered in memory and passed to the delegate when FDI
            /// finishes it.
            /// </summary>
            public bool ExtractFiles(ExtractedFile delegateExtractedFile)
            {
                _DestFolder = null;
                _ExtractedFileDelegate = delegateExtractedFile;

                // Both names are empty because FnOpen ignores the name and always opens CabStream
                // at CabStreamOffset.
                int rc = FDICopy(
                    Hfdi /* FDI object reference */,
                    string.Empty /* created in FNOPEN - it is a handle */,
                    string.Empty /* created in FNOPEN - it is a handle */,
                    0 /* flags - reserved */,
                    Marshal.GetFunctionPointerForDelegate(FuncNotifyExtract) /* Address to call back */,
                    IntPtr.Zero /* No specific decryption handler */,
                    IntPtr.Zero /* No user data */);
                // FDICopy returns nonzero on success; on false ErrInfo holds the error codes.
                return (rc != 0);
            }

            /// <summary>
            /// Folder mode: each file is written under destFolder as it is decompressed.
            /// </summary>
            public bool ExtractFiles(string destFolder)
            {
                _DestFolder = destFolder;
                _ExtractedFileDelegate = null;

                int rc = FDICopy(
                    Hfdi /* FDI object reference */,
                    string.Empty /* created in FNOPEN - it is a handle */,
                    string.Empty /* created in FNOPEN - it is a handle */,
                    0 /* flags - reserved */,
                    Marshal.GetFunctionPointerForDelegate(FuncNotifyExtract) /* Address to call back, this is a pointer to the unmanaged code transformed from a delegate */,
                    IntPtr.Zero /* No specific decryption handler */,
                    IntPtr.Zero /* No user data */);
                return (rc != 0);
            }

            /// <summary>
            /// FDI's working memory comes from AllocHGlobal and is released through FnFree.
            /// </summary>
            private IntPtr FnAlloc(int cb)
            {
                return Marshal.AllocHGlobal(cb);
            }

            private void FnFree(IntPtr pv)
            {
                Marshal.FreeHGlobal(pv);
                return;
            }

            /// <summary>
            /// Each open gets a fresh StreamHandle starting at position 0 of the cabinet.
            /// </summary>
            private IntPtr FnOpen(string pszFile, int oflag, int pmode)
            {
                return (new StreamHandle(_CabFile.CabStream, _CabFile.CabStreamOffset)).Handle;
            }

            private int FnRead(IntPtr hf, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pv, int cb)
            {
                return (((GCHandle)hf).Target as StreamHandle).Read(pv, cb);
            }

            /// <summary>
            /// Here hf is the Entry handle returned on COPY_FILE; the mode depends on whether a
            /// destination folder was set.
            /// </summary>
            private int FnWrite(IntPtr hf, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pv, int cb)
            {
                var gcHandle = ((GCHandle)hf);
                var entry = gcHandle.Target as Entry;
                if (!string.IsNullOrEmpty(_DestFolder))
                {
                    return entry.Write(_DestFolder, pv, cb);
                }
                return entry.Write(pv, cb);
            }

            /// <summary>
            /// Frees the GCHandle of either a StreamHandle or an Entry, letting the object be
            /// collected; hf must not be used afterwards.
            /// </summary>
            private int FnClose(IntPtr hf)
            {
                var gcHandle = (GCHandle)hf;
                (gcHandle.Target as Entry)?.Dispose();
                gcHandle.Free();
                return 0; // OK!
            }

            private int FnSeek(IntPtr hf, int dist, SeekOrigin seektype)
            {
                return (int)(((GCHandle)hf).Target as StreamHandle).Seek(dist, seektype);
            }

            /// <summary>
            /// Receives FDI's notifications; only COPY_FILE and CLOSE_FILE_INFO do work.
            /// </summary>
            private IntPtr FnNotifyExtract(FDINOTIFICATIONTYPE fdint, [In] FDINOTIFICATION fdin)
            {
                switch (fdint)
                {
                    case FDINOTIFICATIONTYPE.COPY_FILE:
                        // A nonzero handle tells FDI to extract this file and send its data to
                        // that Entry through FnWrite.
                        return (new Entry(fdin, _ExtractedFileDelegate != null)).Handle;
                    case FDINOTIFICATIONTYPE.CLOSE_FILE_INFO:
                        var gcHandle = (GCHandle)fdin.hf;
                        var entry = gcHandle.Target as Entry;
                        if (_ExtractedFileDelegate != null)
                        {
                            // Rewinds the buffer so the delegate reads the file from its start.
                            entry.Data.Position = 0;
                            _ExtractedFileDelegate(entry);
                        }
                        else if (!string.IsNullOrEmpty(_DestFolder))
                        {
                            // Creates the file even when FDI sent no data for it.
                            entry.Write(_DestFolder, new byte[0], 0);
                        }
                        // Disposal clears Data, so the delegate must finish with it before
                        // returning.
                        entry.Dispose(); // not required, but this is the right thing to do
                        // Frees the GCHandle allocated in the Entry constructor, after which hf is
                        // no longer valid.
                        FnClose(fdin.hf);
                        return (new IntPtr(1)); // Returning NULL would abort the whole extraction.
                    default:
                        // Every other notification, including CABINET_INFO and ENUMERATE, is
                        // answered with zero.
                        return IntPtr.Zero; // ( 0 == NULL)
                }
            }
        }

        /// <summary>
        /// Called once per file in callback mode; the Entry and its Data are disposed right after
        /// it returns.
        /// </summary>
        public delegate void ExtractedFile(Entry entry);

        public Stream CabStream { get; }

        /// <summary>
        /// Bytes before the cabinet starts in CabStream; every read and seek is shifted by it.
        /// </summary>
        public long CabStreamOffset { get; }

        /// <summary>
        /// The ERF is pinned so its address stays fixed for FDI. The stream is assigned after
        /// FDIHelper is built, which works because FnOpen reads CabStream only during FDICopy.
        /// </summary>
        public CabFile(Stream cabStream, long offset = 0)
        {
            _ERFHandle = GCHandle.Alloc(new ERF(), GCHandleType.Pinned);
            _FDIHelper = new FDIHelper(this, _ERFHandle);

            CabStream = cabStream;
            CabStreamOffset = offset;
        }

        ~CabFile()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The FDI context is destroyed before the ERF is unpinned, since FDI holds its
                    // address.
                    _FDIHelper.Dispose();
                    _ERFHandle.Free();
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Returns false if FDICopy fails; ErrInfo then gives the reason.
        /// </summary>
        public bool ExtractFiles(ExtractedFile delegateExtractedFile)
        {
            return _FDIHelper.ExtractFiles(delegateExtractedFile);
        }

        public bool ExtractFiles(string destFolder)
        {
            return _FDIHelper.ExtractFiles(destFolder);
        }

        /// <summary>
        /// Function pointers are passed as IntPtr so the delegates behind them stay owned by
        /// FDIHelper.
        /// </summary>
        [DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr FDICreate(
            IntPtr pfnalloc,
            IntPtr pfnfree,
            IntPtr pfnopen,
            IntPtr pfnread,
            IntPtr pfnwriter,
            IntPtr pfnclose,
            IntPtr pfnseek,
            Int32 cpuType,
            IntPtr perf);

        [DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr FDIDestroy(IntPtr hdfi);

        [DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int FDICopy(
            IntPtr hdfi,
            string pszCabinet,
            string pszCabPath,
            int flags,
            IntPtr fnNotify,
            IntPtr fnDecrypt,
            IntPtr userData);

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ERF
        {
            public Int32 erfOper;
            public Int32 erfType;
            public Int32 fError;
        }

        /// <summary>
        /// Reads a copy of the pinned record, which FDI fills after a failure.
        /// </summary>
        public ERF ErrInfo => (ERF)_ERFHandle.Target;
        
        private bool _disposed;
        private readonly FDIHelper _FDIHelper;
        /// <summary>
        /// Pinned in the constructor and freed in Dispose; ErrInfo depends on it staying allocated
        /// until then.
        /// </summary>
        private GCHandle _ERFHandle;
    }
}
