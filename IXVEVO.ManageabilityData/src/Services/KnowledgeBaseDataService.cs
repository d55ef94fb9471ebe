/*
 * Builds knowledge-base file paths and downloads those files into memory. The public GetAsync
 * unpacks a reference-file key and passes it to a private overload. That overload creates a
 * MemoryStream and has the derived class's abstract GetAsync write the content into it. It then
 * wraps the returned content info and the filled stream in a KnowledgeBaseFile. RelativePath gives
 * derived classes the location of either the shared common file or a per-system file.
 */
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.ManageabilityData.KnowledgeBase;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Services
{
    /// <summary>
    /// The KnowledgeBaseDataService class is the base class that represents all KB data Services
    /// </summary>
    public abstract class KnowledgeBaseDataService : DataService, IKnowledgeBaseDataService
    {
        /// <summary>
        /// File extension for signed KB Files
        /// </summary>
        public static readonly string FileExtSigned = ".cab";

        /// <summary>
        /// File extension for unsigned KB Files
        /// </summary>
        public static readonly string FileExtUnsigned = ".zip";

        /// <summary>
        /// Folder under the RootFolder that contains KnowledgeBase Files
        /// </summary>
        public const string RelFolder = "kb";

        /// <summary>
        /// Folder under KbRelFolder that contains KnowledgeBase Common Files
        /// </summary>
        public const string KbCommonFolder = "common";

        /// <summary>
        /// The Filename of the KnowledgeBase Common File
        /// </summary>
        public const string KbCommonFilename = "latest";

        /// <summary>
        /// Folder under KbRelFolder that contains KnowledgeBase SysId Files
        /// </summary>
        public const string KbSysIdsFolder = "sysids";

        /// <inheritdoc />
        protected KnowledgeBaseDataService(DataSource dataSource, bool useProductionData) : base(dataSource, useProductionData) { }

        /// <inheritdoc />
        protected abstract Task<IContentInfo> GetAsync(string systemId, Platform.Architecture platformArchitecture, OsWindows os, Stream outStream,
                                                    CancellationToken cancellationToken, DateTime ifModifiedAfter,
                                                    IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null);

        /// <inheritdoc />
        private async Task<IKnowledgeBaseFile> GetAsync(string systemId, Platform.Architecture platformArchitecture, OsWindows os,
                                              CancellationToken cancellationToken, DateTime ifModifiedAfter,
                                              IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            // The abstract overload writes the downloaded bytes into this buffer, so the whole
            // file is held in memory.
            var dataStream = new MemoryStream();
            // The await finishes before the constructor runs, so KnowledgeBaseFile gets the stream
            // only after the abstract overload has finished writing it.
            return new KnowledgeBaseFile(await GetAsync(systemId, platformArchitecture, os, dataStream, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted), dataStream);
        }

        /// <inheritdoc />
        public async Task<IKnowledgeBaseFile> GetAsync(ReferenceFile.Key inKey, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            // The key's system ID, architecture and OS pass straight through, along with the
            // cancellation token, the modified-after date and the progress reporters.
            return await GetAsync(inKey.SystemId, inKey.PlatformArchitecture, inKey.Os, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted);
        }

        protected string RelativePath(string systemId, Platform.Architecture platformArchitecture, OsWindows os, char pathSeparator = '\0', bool isSigned = true)
        {
            // The default '\0' means the platform's directory separator is used, for example '\'
            // on Windows.
            pathSeparator = pathSeparator == 0 ? Path.DirectorySeparatorChar : pathSeparator;

            if (string.IsNullOrEmpty(systemId))
            {
                // A null or empty system ID ignores architecture and OS. With '/' and isSigned
                // true, the result is "common/latest.cab".
                return string.Format("{0}{1}{2}{3}", KbCommonFolder, pathSeparator,  KbCommonFilename, isSigned ? FileExtSigned : FileExtUnsigned);
            }

            // The system ID is lowercased and used as both folder and file-name prefix. Only X32
            // maps to Architecture32; every other architecture maps to Architecture64. For "ABC",
            // X32, version 10.0, '/' and signed, the result is "sysids/abc/abc_" + Architecture32
            // + "_10.0.cab".
            return string.Format("{0}{1}{2}{1}{2}_{3}_{4}.{5}{6}", KbSysIdsFolder, pathSeparator, systemId.ToLower(), platformArchitecture == Platform.Architecture.X32 ? OsWindows.Architecture32 : OsWindows.Architecture64, os.Version.Major, os.Version.Minor, isSigned ? FileExtSigned : FileExtUnsigned);
        }
    }
}
