/*
 * Names the configuration keys and fallback values read by LogInit. The keys in the first region
 * are looked up in app settings after the "logging:" prefix. The values in the second region are
 * the destination choices and the default strings that are parsed the same way as configured ones.
 */
namespace IXVEVO.Logging.Serilog
{
    public class Constants
    {
        #region Internal Keys

        /// <summary>
        /// Each key is combined with Logging, so the setting read is "logging:destination", and
        /// likewise for the rest.
        /// </summary>
        internal const string Destination = "destination";

        internal const string FilePath = "filePath";

        internal const string FileSizeLimit = "fileSizeLimit";

        internal const string FilesToRetain = "filesToRetain";

        internal const string Level = "level";

        internal const string LogStashUrl = "logStashUrl";

        internal const string BatchPostingLimit = "batchPostingLimit";

        internal const string BufferFileSizeLimitBytes = "bufferFileSizeLimitBytes";

        internal const string RetainedBufferFileCountLimit = "retainedBufferFileCountLimit";

        #endregion

        #region Constants

        internal const string Fatal = "Fatal";

        internal const string Files = "Files";

        internal const string Elastic = "Elastic";

        internal const string ElasticAndFiles = "ElasticAndFiles";

        /// <summary>
        /// Used as the byte limit for both the rolling log file and the HTTP buffer file: 104857600
        /// bytes is 100 × 1024 × 1024.
        /// </summary>
        internal const string DefaultBufferSize = "104857600";

        internal const string DefaultLogFileName = "app.log";

        internal const string NumberOfFilesToRetain = "5";

        /// <summary>
        /// A destination that matches none of Files, Elastic or ElasticAndFiles, including this
        /// one, adds no sink.
        /// </summary>
        internal const string None = "None";

        internal const string Logging = "logging:";

        internal const string DefaultBatchPostLimit = "100";

        internal const string Log = "log";
        #endregion

    }
}
