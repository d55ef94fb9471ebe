/*
 * Provides the shared fetch logic for reference file services. Derived classes implement the
 * protected stream-writing GetAsync, and the public overloads wrap it. A single-key request
 * unpacks the key and has the content written into a fresh MemoryStream. It then pairs the
 * returned content info with that stream and the service's FileType in a ReferenceFile. The
 * multi-key overload awaits each key in turn, so fetches never overlap, and it reports completion
 * after each file. RelativePath builds a system-, architecture- and OS-specific file name whose
 * pattern depends on FileType.
 */
using IXVEVO.ManageabilityData.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Services
{
    /// <summary>Base class for all reference file data services</summary>
    public abstract class ReferenceFileDataService : DataService, IReferenceFileDataService
    {
        /// <summary>
        /// RelativePath picks this extension when isSigned is true and FileExtUnsigned otherwise.
        /// </summary>
        public static readonly string FileExtSigned = ".cab";
        public static readonly string FileExtUnsigned = ".xml";

        public const string RelFolder = "ref";

        /// <summary>Reference file type</summary>
        public ReferenceFile.Type FileType
        {
            // Selects the naming pattern in RelativePath and is stamped on every ReferenceFile
            // this service returns, so it needs to be set before any fetch.
            get;
            internal set;
        }

        /// <summary>c'tor</summary>
        /// <param name="dataSource">The data source</param>
        /// <param name="useProductionData">Use production or pre-release data.</param>
        protected ReferenceFileDataService(DataSource dataSource, bool useProductionData) : base(dataSource, useProductionData) { }

        /// <summary>
        /// Implementations write the file's bytes into outStream and return its content info. The
        /// ifModifiedAfter and progress arguments are passed through to them unchanged from the
        /// public overloads.
        /// </summary>
        protected abstract Task<IContentInfo> GetAsync(string systemId, Platform.Architecture platformArchitecture, OsWindows os, Stream outStream, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null);

        /// <summary>Gets the content information and stream for a reference file</summary>
        /// <param name="systemId">The system Id</param>
        /// <param name="platformArchitecture">Platform architecture</param>
        /// <param name="os">Windows OS</param>
        /// <param name="cancellationToken">Cancellation token to optionally use</param>
        /// <param name="ifModifiedAfter">Retrieve the file only if it has been revised after this date & time</param>
        /// <param name="progressPercent">Optional progress for percent read</param>
        /// <param name="progressCompleted">Optional progress for completion state</param>
        /// <returns>A reference file with data from the reference file service</returns>
        private async Task<IReferenceFile> GetAsync(string systemId, Platform.Architecture platformArchitecture, OsWindows os, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            // create output memory stream
            MemoryStream dataStream = new MemoryStream();

            // get the content
            IContentInfo contentInfo = await GetAsync(systemId, platformArchitecture, os, dataStream, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted);

            // The MemoryStream is not disposed here; it lives on inside the returned ReferenceFile
            // together with the content info and FileType.
            return new ReferenceFile(contentInfo, dataStream, FileType);
        }

        /// <summary>Gets the content information and stream for a reference file</summary>
        /// <param name="inKey">The reference file key</param>
        /// <param name="cancellationToken">Cancellation token to optionally use</param>
        /// <param name="ifModifiedAfter">Retrieve the file only if it has been revised after this date & time</param>
        /// <param name="progressPercent">Optional progress for percent read</param>
        /// <param name="progressCompleted">Optional progress for completion state</param>
        public async Task<IReferenceFile> GetAsync(ReferenceFile.Key inKey, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            // The key's SystemId, PlatformArchitecture and Os map one-to-one onto the private
            // overload's parameters.
            return await GetAsync(inKey.SystemId, inKey.PlatformArchitecture, inKey.Os, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted);
        }

        /// <summary>Gets the content information and stream for a reference file</summary>
        /// <param name="inKeys">The reference file keys</param>
        /// <param name="cancellationToken">Cancellation token to optionally use</param>
        /// <param name="ifModifiedAfter">Retrieve the file only if it has been revised after this</param>
        /// <param name="progressPercent">Optional progress for percent read</param>
        /// <param name="progressCompleted">Optional progress for completion state</param>
        public async Task<IReferenceFile[]> GetAsync(IEnumerable<ReferenceFile.Key> inKeys, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<Tuple<ReferenceFile.Key, int>> progressPercent = null, IProgress<Tuple<IReferenceFile, bool>> progressCompleted = null)
        {
            // Results are added in the same order as inKeys, so index i of the returned array
            // belongs to the i-th key.
            List<IReferenceFile> refFiles = new List<IReferenceFile>();

            // Each fetch is awaited before the next begins, and the one cancellation token covers
            // them all. If a fetch throws, the remaining keys are not fetched and no array is
            // returned.
            foreach (ReferenceFile.Key inKey in inKeys)
            {
                // A fresh flag per key receives the completion state from the inner call, so it
                // can be reported together with the resulting file rather than on its own.
                bool isCompleted = false;
                // Percent progress from the inner call is tagged with its key so a caller watching
                // several files can tell which one moved.
                IReferenceFile refFile = await GetAsync(inKey, cancellationToken, ifModifiedAfter,
                    new Progress<int>(p => progressPercent?.Report(new Tuple<ReferenceFile.Key, int>(inKey, p))),
                    new InlineProgress<bool>(p => isCompleted = p));

                // notify
                progressCompleted?.Report(new Tuple<IReferenceFile, bool>(refFile, isCompleted));

                refFiles.Add(refFile);
            }

            // An empty inKeys yields an empty array.
            return refFiles.ToArray();
        }

        /// <summary>Returns a system, platform and OS specific relative path</summary>
        /// <param name="systemId">The system ID</param>
        /// <param name="os">The windows OS</param>
        /// <param name="pathSeparator">The path separator to use, optional</param>
        /// <param name="isSigned">Use the signed versus unsigned extension</param>
        protected string RelativePath(string systemId, Platform.Architecture platformArchitecture, OsWindows os, char pathSeparator = '\0', bool isSigned =true)
        {
            // set the path separator
            pathSeparator = pathSeparator == 0 ? Path.DirectorySeparatorChar : pathSeparator;

            // return the resulting path
            if (FileType == ReferenceFile.Type.Advisory)
            {
                // By this point a '\0' separator has been replaced with
                // Path.DirectorySeparatorChar. For example, systemId "ABC" with '/' and isSigned
                // true gives "abc/abc_cds.cab".
                return string.Format("{0}{1}{0}_cds{2}",
                    systemId.ToLower(),
                    pathSeparator,
                    isSigned ? FileExtSigned : FileExtUnsigned);
            }
            else if (FileType == ReferenceFile.Type.PlatformList)
            {
                // The platform list ignores system, architecture and OS, giving only
                // "platformList.cab" or "platformList.xml".
                return "platformList" + (isSigned ? FileExtSigned : FileExtUnsigned);
            }
            else
            {
                // The name is built from the lowercased system folder, the architecture constant
                // and the OS major.minor version. A ".release" part follows only when Release is
                // above zero, and a lowercased ".branch" part only when Branch is non-empty. The
                // extension comes last.
                return string.Format("{0}{1}{0}_{2}_{3}.{4}{5}{6}{7}",
                    systemId.ToLower(),
                    pathSeparator,
                    platformArchitecture == Platform.Architecture.X32 ? OsWindows.Architecture32 : OsWindows.Architecture64,
                    os.Version.Major,
                    os.Version.Minor,
                    os.Version.Release > 0 ? "." + os.Version.Release : string.Empty,
                    string.IsNullOrEmpty(os.Branch) ? string.Empty : "." + os.Branch.ToLower(),
                    isSigned ? FileExtSigned : FileExtUnsigned);
            }
        }

        /// <summary>Progress that runs its handler inline on the reporting thread</summary>
        private sealed class InlineProgress<T> : IProgress<T>
        {
            private readonly Action<T> handler;

            public InlineProgress(Action<T> handler) { this.handler = handler; }

            public void Report(T value) { handler(value); }
        }

    }
}
