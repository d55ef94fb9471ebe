using IXVEVO.Client.CompressedFile;
using IXVEVO.Server.LANRAVAN.Logger;
using System;

namespace IXVEVO.Client.Catalog.SDM
{
    /// <summary>
    /// Summary description for ArchiveManager</summary>
    internal class ArchiveManager
    {
        public static string archive = string.Empty;
        private CompressedFileAccess compressedFileAccess = null;

        protected ILogger Log = LogService.GetInstance();

        public ArchiveManager(string productCatalogArchiveFileSpec)
        {
            try
            {
                archive = productCatalogArchiveFileSpec;
                compressedFileAccess = new CompressedFileAccess(archive);
                compressedFileAccess.Open(true);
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
                Predicate<string> predicate = p => p.Equals(fileName, StringComparison.OrdinalIgnoreCase);

                compressedFileAccess.ExtractFiles(targetDir, predicate);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }
        }

        public void CloseCompressedFile()
        {
            try
            {
                compressedFileAccess.Close();
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }
        }
    }
}
