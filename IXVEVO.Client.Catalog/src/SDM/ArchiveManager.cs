/*
 * Opens a compressed catalog archive once in the constructor, extracts single files from it by
 * case-insensitive name, and disposes the unpack stream when closed. Each method catches its own
 * exceptions and only logs the message, so callers get no failure signal. If opening fails, the
 * stream stays null and later calls fail inside their own try blocks, where the error is logged.
 */
using IXVEVO.Manageability.Compression;
using IXVEVO.Manageability.Compression.Interfaces;
using IXVEVO.Server.LANRAVAN.Logger;
using System;

namespace IXVEVO.Client.Catalog.SDM
{
    /// <summary>
    /// Summary description for ArchiveManager</summary>
    internal class ArchiveManager
    {
        /// <summary>
        /// Static, so every instance shares this path and each new instance overwrites it.
        /// </summary>
        public static string archive = string.Empty;
        private ICompressionUnpackStream compressedFileAccess = null;

        protected ILogger Log = LogService.GetInstance();

        public ArchiveManager(string productCatalogArchiveFileSpec)
        {
            try
            {
                archive = productCatalogArchiveFileSpec;
                compressedFileAccess = CompressionStream.Unpack(archive);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }
        }

        public void ExtractFileFromCatalog(string fileName, string targetDir)
        {
            try
            {
                // Only entries whose name equals fileName ignoring case are extracted, so
                // "Catalog.xml" also selects "CATALOG.XML".
                Predicate<string> predicate = p => p.Equals(fileName, StringComparison.OrdinalIgnoreCase);

                compressedFileAccess.ExtractFiles(targetDir, predicate);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Call once when extraction is finished; any later use of the disposed stream ends in a
        /// logged exception.
        /// </summary>
        public void CloseCompressedFile()
        {
            try
            {
                compressedFileAccess.Dispose();
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }
        }
    }
}
