/*
 * Serves reference files from a folder instead of the web. It looks for the plain file first and
 * falls back to an archived copy, writes either one into the caller's stream, and returns a
 * ContentInfo for the attempt.
 */
using System;
using IXVEVO.ManageabilityData.Interfaces;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace IXVEVO.ManageabilityData.Services
{
    class ReferenceFileLocalService : ReferenceFileDataService
    {
        public string Path { get; set; }

        public ReferenceFileLocalService(string path = null) : base(DataSource.Local, true)
        {
            // A null or empty path means the application's base directory.
            Path = string.IsNullOrEmpty(path) ? AppDomain.CurrentDomain.BaseDirectory : path;
        }
        protected override async Task<IContentInfo> GetAsync(string systemId, Platform.Architecture platformArchitecture, OsWindows os, Stream outStream, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            bool useArchive = false;
            string filepath = System.IO.Path.Combine(Path, RelFolder, RelativePath(systemId, platformArchitecture, os, '\0', false));
            ContentInfo contentInfo = new ContentInfo(filepath);
            // A non-zero HResult from the plain path means that file can't be used, so the archive
            // path is tried next; useArchive remembers which form was found.
            if (contentInfo.HResult != 0)
            {
                useArchive = true;
                filepath = System.IO.Path.Combine(Path, RelFolder, RelativePath(systemId, platformArchitecture, os, '\0',true));
                contentInfo = new ContentInfo(filepath);
            }
            // If neither file is usable, the ContentInfo for the archive path is returned with its
            // error and outStream is left untouched.
            if (contentInfo.HResult == 0)
            {
                try
                {
                    if (useArchive)
                    {
                        Extract(contentInfo, filepath, outStream);
                    }
                    else
                    {
                        using (FileStream fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                            fileStream.CopyTo(outStream);
                    }
                    contentInfo.Set(cancellationToken);
                }
                catch (Exception ex)
                {
                    contentInfo.Set(ex);
                }
            }
            return contentInfo;
        }

        public async override Task<bool> TestConnectionAsync(CancellationToken cancellationToken)
        {
            // Only checks that the folder exists; nothing is read.
            return Directory.Exists(Path);
        }
    }
}
