/*
 * Works on WIM images through wimgapi by path rather than by stream, so the base ArchiveStream and
 * Engine stay null. Packing creates the file and captures a directory into it. Extracting and
 * lookups mount image Index (1 by default) into a temporary folder and read it as ordinary files.
 * IsMounted, MountFolder and MountTempFolder track the mount. ExtractFiles unmounts after copying,
 * while Contains leaves the image mounted until Dispose unmounts it and closes the file handle.
 * Native failures raise Win32Exception with the code saved in LastError.
 */
using System;
using IXVEVO.Manageability.Compression.Interop;
using IXVEVO.Manageability.Compression.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace IXVEVO.Manageability.Compression
{
    public class CompressionStreamWim : CompressionStream, ICompressionUnpackStream, ICompressionPackStream
    {
        public const string Extension = ".wim";

        /// <summary>
        /// Separate from the base class's private flag; it guards the unmount and handle close
        /// below.
        /// </summary>
        private bool _disposedValue = false;
        private CompressionStreamWim( string filePath, uint index = 1 ) : base(null)
        {
            this.FilePath = filePath;
            this.Index = index;
        }
        public string FilePath { get; }
        /// <summary>
        /// Set only by Create, so it is non-zero only after PackFiles.
        /// </summary>
        public IntPtr FileHandle { get; private set; }
        public int LastError { get; private set; }
        public uint Index { get; }
        public string MountFolder { get; private set; }
        public string MountTempFolder { get; private set; }
        public bool IsMounted { get; private set; } = false;
        private void Create()
        {
            // CREATE_ALWAYS replaces any file already at FilePath; the creation result is
            // discarded.
            FileHandle = WimApi.WimCreateFile(this.FilePath, Constants.GENERIC_WRITE, Constants.CREATE_ALWAYS, 0, 0, out _);
            if (FileHandle == IntPtr.Zero)
            {
                LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                throw new Win32Exception(LastError);
            }
        }
        private void Capture(string srcDirectory)
        {
            var loadImageHandle = WimApi.WimCaptureImage(FileHandle, srcDirectory, 0);
            if (loadImageHandle == IntPtr.Zero)
            {
                LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                throw new Win32Exception(LastError);
            }
            // Only the captured image handle is closed here; FileHandle stays open until Dispose.
            WimApi.WimCloseHandle(loadImageHandle);
        }
        private void Mount()
        {
            // Makes Mount idempotent, so repeated Contains calls reuse one mount.
            if (IsMounted)
            {
                return;
            }
            // Two new random folders under the temp path: one is the mount point and the other is
            // wimgapi's scratch folder.
            MountFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            MountTempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(MountFolder);
            Directory.CreateDirectory(MountTempFolder);
            if (!WimApi.WimMountImage(MountFolder, this.FilePath, Index, MountTempFolder))
            {
                LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                throw new Win32Exception(LastError);
            }
            IsMounted = true;
        }
        private void Unmount()
        {
            if (!IsMounted)
            {
                return;
            }
            // CommitChanges is false, so changes made in the mount folder are not written back;
            // the folders are deleted only after a successful unmount.
            if (WimApi.WimUnmountImage(MountFolder, this.FilePath, Index, false))
            {
                IsMounted = false;
                Directory.Delete(MountFolder);
                Directory.Delete(MountTempFolder);
            }
            else
            {
                LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                throw new Win32Exception(LastError);
            }
        }
        public static ICompressionUnpackStream Unpack(string archivePath)
        {
            // Both factories run the same constructor, and the file is not touched until a method
            // runs.
            return new CompressionStreamWim(archivePath);
        }
        public static ICompressionPackStream Pack(string archivePath)
        {
            return new CompressionStreamWim(archivePath);
        }
        public override void PackFiles(string srcDirectory, string pattern = null, bool recursive = true)
        {
            // Capture always takes the whole directory tree, so only the default pattern and
            // recursion are accepted.
            if (!string.IsNullOrEmpty(pattern))
            {
                throw new NotSupportedException("pattern parameter must be null");
            }
            if (!recursive)
            {
                throw new NotSupportedException("recursive parameter must be true");
            }
            // Create must come first because Capture uses the FileHandle it sets.
            Create();
            Capture(srcDirectory);
        }
        public override void PackFiles(string srcDirectory, Predicate<string> filter)
        {
            if (filter != null)
            {
                throw new NotSupportedException("filter parameter must be null");
            }
            PackFiles(srcDirectory);
        }
        private static void CopyAll(DirectoryInfo source, DirectoryInfo destination, Predicate<string> filter = null)
        {
            Directory.CreateDirectory(destination.FullName);
            // copy all files
            foreach (var fi in source.GetFiles())
            {
                // At each level the filter sees the path relative to that level's source folder,
                // so inside a subfolder it gets just the file name. Subfolders are created even
                // when no file in them passes.
                if (filter == null || filter(fi.FullName.Substring(source.FullName.Length + 1)))
                {
                    fi.CopyTo(Path.Combine(destination.FullName, fi.Name), true);
                }
            }
            // process each directory
            foreach (var diSourceSubDir in source.GetDirectories())
            {
                // create subdirectory
                var strNextTargetDir = destination.CreateSubdirectory(diSourceSubDir.Name);
                // process subdirectory, recurse
                CopyAll(diSourceSubDir, strNextTargetDir, filter);
            }
        }
        /// <summary>
        /// If copying throws, IsMounted stays true and the unmount is left to Dispose.
        /// </summary>
        public override void ExtractFiles(string destDirectory, Predicate<string> filter)
        {
            Mount();
            var info = new DirectoryInfo(MountFolder);
            CopyAll(info, new DirectoryInfo(destDirectory), filter);
            Unmount();
        }
        public override bool Contains(Predicate<string> filter)
        {
            // A null filter gives false without mounting.
            if (filter == null)
            {
                return false;
            }
            Mount();
            var info = new DirectoryInfo(MountFolder);
            // Paths are made relative to the mount folder: with MountFolder "T\m", the file
            // "T\m\a\b.txt" is tested as "a\b.txt".
            return info.GetFiles("*", SearchOption.AllDirectories).Any(fi => filter(fi.FullName.Substring(this.MountFolder.Length + 1)));
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Unmounts before closing the file handle, then lets the base class run last.
                    if (this.IsMounted)
                    {
                        this.Unmount();
                    }
                    if (this.FileHandle != IntPtr.Zero)
                    {
                        WimApi.WimCloseHandle(this.FileHandle);
                    }
                }

                _disposedValue = true;
                base.Dispose(disposing);
            }
        }
    }
}
