/*
 * Base for archive handlers that pair a Microsoft.Deployment.Compression engine with one archive
 * stream. The cab and zip subclasses set Engine in their constructors. Extraction and lookups
 * share one lazily made UnpackStreamContext, while each pack call builds a fresh PackStreamContext
 * over the same stream. The static Unpack methods choose the handler: a path ending in the wim
 * extension goes to CompressionStreamWim, and anything else is opened and tried as a cabinet, then
 * as a zip. When Unpack opened the file itself it sets DisposeStream, so Dispose closes the stream
 * along with the engine.
 */
using IXVEVO.Manageability.Compression.Interfaces;
using Microsoft.Deployment.Compression;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXVEVO.Manageability.Compression
{
    public class CompressionStream
    {
        /// <summary>
        /// Assigned by the subclass constructors; CompressionStreamWim leaves it null and overrides
        /// every member that would use it.
        /// </summary>
        protected CompressionEngine Engine;
        protected Stream ArchiveStream;
        /// <summary>
        /// True only when Unpack(string, ...) opened the FileStream itself; a stream the caller
        /// passed in stays open after Dispose.
        /// </summary>
        protected bool DisposeStream;
        private IUnpackStreamContext _unpackStreamContext;
        private IPackStreamContext _packStreamContext;
        private bool _disposedValue;

        static CompressionStream()
        {
            Interop.DosDateTime.UseManagedWhereMissing();
        }

        protected CompressionStream(Stream archiveStream)
        {
            ArchiveStream = archiveStream;
        }

        /// <summary>
        /// Built on first use and then reused, so every ExtractFiles and Contains call goes through
        /// the same context.
        /// </summary>
        protected IUnpackStreamContext UnpackStreamContext => _unpackStreamContext ?? (_unpackStreamContext = new UnpackStreamContext(ArchiveStream));

        /// <summary>
        /// Points the shared context at destDirectory before each unpack; the cast works only
        /// because the property above builds an UnpackStreamContext.
        /// </summary>
        public virtual void ExtractFiles(string destDirectory, Predicate<string> filter)
        {
            ((UnpackStreamContext)UnpackStreamContext).Directory = destDirectory;
            Engine.Unpack(UnpackStreamContext, filter);
        }

        public void ExtractFiles(string destDirectory, IEnumerable<string> files = null)
        {
            // Both the listed names and the archive entry names pass through SanitizePath and are
            // compared case-insensitively. Each archive entry is checked against the whole list.
            if (files == null)
            {
                // unpack all files
                ExtractFiles(destDirectory, (Predicate<string>)null);
            }
            else
            {
                // unpack specific files
                ExtractFiles(destDirectory, buildPath => files.Any(file => SanitizePath(file).Equals(SanitizePath(buildPath), StringComparison.CurrentCultureIgnoreCase)));
            }
        }

        public virtual bool Contains(Predicate<string> filter)
        {
            var fileInfo = Engine.GetFileInfo(UnpackStreamContext, filter);
            // True when at least one entry passes the filter; a null info list counts as no match.
            return fileInfo != null && fileInfo.Count > 0;
        }

        /// <summary>
        /// A null or empty name gives false without touching the archive.
        /// </summary>
        public bool Contains(string file)
        {
            // find first file
            return !string.IsNullOrEmpty(file) && Contains(f => SanitizePath(f).Equals(SanitizePath(file), StringComparison.CurrentCultureIgnoreCase));
        }

        public bool Contains(IEnumerable<string> files)
        {
            // A null sequence gives false, but an empty one gives true, because All holds when
            // there is nothing to check.
            return files != null && files.All(Contains);
        }

        /// <summary>
        /// Returns null when the stream is neither a cabinet nor a zip.
        /// </summary>
        public static ICompressionUnpackStream Unpack(Stream archiveStream)
        {
            // try cab first because it is the most picky
            ICompressionUnpackStream cabStream = null;
            try
            {
                cabStream = CompressionStreamCab.Unpack(archiveStream);
            }
            catch (DllNotFoundException)
            {
                // cabinet.dll is Windows-only: where it is missing no archive is taken for a cabinet
            }
            // A null cabinet result, whether no cabinet matched or the DLL was missing, falls
            // through to the zip probe on the same stream.
            return cabStream ?? CompressionStreamZip.Unpack(archiveStream);
        }

        public static ICompressionUnpackStream Unpack(string archivePath)
        {
            // Passes the stream overload above as the probe, so opening by path also tries cabinet
            // first, then zip.
            return Unpack(archivePath, Unpack);
        }

        protected delegate ICompressionUnpackStream UnpackStreamDelegate(Stream archiveStream);

        protected static ICompressionUnpackStream Unpack(string archivePath, UnpackStreamDelegate unpackStreamDelegate)
        {
            // Decides on the file extension alone and opens no FileStream, because
            // CompressionStreamWim works from the path.
            if (archivePath.EndsWith(CompressionStreamWim.Extension, StringComparison.CurrentCultureIgnoreCase))
            {
                return CompressionStreamWim.Unpack(archivePath);
            }
            var fs = new FileStream(archivePath, FileMode.Open, FileAccess.Read);
            ICompressionUnpackStream compressionStream;
            try
            {
                // If the probe throws, the new FileStream is closed before the exception
                // propagates.
                compressionStream = unpackStreamDelegate(fs);
            }
            catch
            {
                fs.Dispose();
                throw;
            }
            if (compressionStream != null)
            {
                // if valid archive stream allow cleanup
                // otherwise cleanup is implied by GC
                if (compressionStream is CompressionStream compressionStreamTemp)
                {
                    // Hands ownership of the FileStream to the handler, so its Dispose closes the
                    // file.
                    compressionStreamTemp.DisposeStream = true;
                }
            }
            else
            {
                // No handler accepted the file, so the stream is closed here and null is returned.
                fs.Dispose();
            }
            return compressionStream;
        }

        public virtual void PackFiles(string srcDirectory, string pattern = null, bool recursive = true)
        {
            var di = new DirectoryInfo(srcDirectory);
            _packStreamContext = new PackStreamContext(ArchiveStream, di.FullName);
            // Example: for srcDirectory "C:\src\", FullName trimmed is "C:\src" (6 characters), so
            // baseLength is 7 and "C:\src\sub\a.txt" becomes "sub\a.txt".
            var baseLength = di.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1;
            // A null pattern means "*". The engine gets paths relative to srcDirectory, and
            // PackStreamContext resolves them against di.FullName again.
            Engine.Pack(_packStreamContext, di.EnumerateFiles(pattern ?? "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).ToList().ConvertAll(x => x.FullName.Substring(baseLength)));
        }

        public virtual void PackFiles(string srcDirectory, Predicate<string> filter)
        {
            if (filter == null)
            {
                // A null filter falls back to every file, searched recursively.
                PackFiles(srcDirectory);
            }
            else
            {
                var di = new DirectoryInfo(srcDirectory);
                _packStreamContext = new PackStreamContext(ArchiveStream, di.FullName);
                var baseLength = di.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1;
                // The filter sees the same relative path that is passed to the engine; this
                // overload always searches subdirectories.
                var files = di.EnumerateFiles("*", SearchOption.AllDirectories).Where(x => filter(x.FullName.Substring(baseLength))).ToList().ConvertAll(x => x.FullName.Substring(baseLength));
                Engine.Pack(_packStreamContext, files);
            }
        }

        internal static string SanitizePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            // Drops at most one leading character, so "./a.txt" becomes "/a.txt", and null or
            // empty input is returned unchanged.
            return (path[0] == '.' || path[0] == Path.DirectorySeparatorChar) ? path.Substring(1) : path;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (_disposedValue) return;

            // dispose of managed resources
            if (disposing)
            {
                // The engine is always disposed, but the stream only when DisposeStream is set.
                Engine?.Dispose();
                if (DisposeStream)
                {
                    ArchiveStream?.Dispose();
                }
            }

            // flag dispose complete
            _disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

    }
}
