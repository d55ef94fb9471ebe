/*
 * Disposable contracts for reading (extract, test membership) and writing archives, implemented by
 * CompressionStreamCab, CompressionStreamZip and CompressionStreamWim.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Manageability.Compression.Interfaces
{
    public interface ICompressionUnpackStream : IDisposable
    {
        void ExtractFiles(string destDirectory, Predicate<string> filter);
        /// <summary>
        /// A null list extracts every file.
        /// </summary>
        void ExtractFiles(string destDirectory, IEnumerable<string> files = null);
        bool Contains(Predicate<string> filter);
        bool Contains(string file);
        bool Contains(IEnumerable<string> files);
    }

    public interface ICompressionPackStream : IDisposable
    {
        void PackFiles(string srcDirectory, Predicate<string> filter);
        void PackFiles(string srcDirectory, string pattern = null, bool recursive = true);
    }
}
