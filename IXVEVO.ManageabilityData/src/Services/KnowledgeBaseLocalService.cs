/*
 * Serves the knowledge base files from a folder: the plain zip first, else the cabinet.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData.Services
{
    internal class KnowledgeBaseLocalService : KnowledgeBaseDataService
    {
        public string Path { get; set; }

        public KnowledgeBaseLocalService(string path = null) : base(DataSource.Local, true)
        {
            Path = string.IsNullOrEmpty(path) ? AppDomain.CurrentDomain.BaseDirectory : path;
        }

        protected override async Task<IContentInfo> GetAsync(string systemId, Platform.Architecture platformArchitecture, OsWindows os, Stream outStream, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            bool useArchive = false;
            string filepath = System.IO.Path.Combine(Path, RelFolder, RelativePath(systemId, platformArchitecture, os, '\0', false));
            ContentInfo contentInfo = new ContentInfo(filepath);
            if (contentInfo.HResult != 0)
            {
                useArchive = true;
                filepath = System.IO.Path.Combine(Path, RelFolder, RelativePath(systemId, platformArchitecture, os));
                contentInfo = new ContentInfo(filepath);
            }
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

        public override async Task<bool> TestConnectionAsync(CancellationToken cancellationToken)
        {
            return Directory.Exists(Path);
        }
    }
}
