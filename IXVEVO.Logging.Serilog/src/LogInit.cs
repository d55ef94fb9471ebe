/*
 * Builds the global Serilog logger from "logging:"-prefixed app settings. CreateLogger first runs
 * every entry in Defaults through ReadConfig, which produces a dictionary of typed values. It then
 * sets the minimum level and picks the sinks, file, HTTP or both, from the destination value.
 * WithFiles and WithElastic read their typed values back out of that same dictionary by key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using Serilog;
using Serilog.Configuration;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Json;
using Serilog.Sinks.Http;
using Serilog.Sinks.Http.BatchFormatters;

namespace IXVEVO.Logging.Serilog
{
    /// <summary>
    /// Target levels for the mapping in ElasticJsonFormatter.
    /// </summary>
    public enum Level
    {
        Alert,
        Critical,
        Debug,
        Emergency,
        Error,
        Info,
        Notice,
        Warn
    }

    public static class LogInit
    {
        #region Private Fields

        /// <summary>
        /// Each tuple is a setting name, a default string and a converter. Defaults go through the
        /// same converter as configured values. The converter's boxed result type must match the
        /// casts in CreateLogger, WithFiles and WithElastic. For example, changing a long.Parse to
        /// int.Parse makes the (long) unboxing throw InvalidCastException.
        /// </summary>
        private static readonly IEnumerable<Tuple<string, string, Func<string, object>>> Defaults =
            new List<Tuple<string, string, Func<string, object>>>
            {
                ConfigItem("destination", Constants.None, x => x),
                ConfigItem("filePath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.Log, Constants.DefaultLogFileName),
                    x => x),
                ConfigItem("fileSizeLimit", Constants.DefaultBufferSize, x => long.Parse(x)),
                ConfigItem("filesToRetain", Constants.NumberOfFilesToRetain, x => int.Parse(x)),
                ConfigItem("level", Constants.Fatal, x => Enum.Parse(typeof(LogEventLevel), x)),
                ConfigItem("logStashUrl", "", x => x),

                ConfigItem("batchPostingLimit",Constants.DefaultBatchPostLimit, x=>int.Parse(x)),
                ConfigItem("bufferFileSizeLimitBytes", Constants.DefaultBufferSize, x => long.Parse(x)),
                ConfigItem("retainedBufferFileCountLimit", Constants.NumberOfFilesToRetain, x => int.Parse(x))
            };

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Replaces Log.Logger on each call. Any parse failure in ReadConfig throws before the
        /// logger is built.
        /// </summary>
        public static void CreateLogger(NameValueCollection appSettings = null)
        {
            // With a null argument, settings come from the application's configuration file.
            var config = ReadConfig(appSettings ?? ConfigurationManager.AppSettings, Defaults);

            // The default level "Fatal" drops all events below Fatal unless "logging:level" is
            // set, for example to "Warning".
            LoggerConfiguration log = new LoggerConfiguration()
                                    .ReadFrom.AppSettings()
                                    .MinimumLevel.Is((LogEventLevel)config[Constants.Level]);

            switch ((string)config[Constants.Destination])
            {
                case Constants.Files:
                    log = log.WithFiles(config);
                    break;

                case Constants.Elastic:
                    log = log.WithElastic(config);
                    break;
                // WithFiles runs first, then WithElastic, so both sinks receive every event that
                // passes the minimum level.
                case Constants.ElasticAndFiles:
                    log = log.WithFiles(config)
                            .WithElastic(config);
                    break;
            }

            Log.Logger = log
                            .Enrich.FromLogContext()
                            .CreateLogger();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Wraps the file sink in Async so callers don't block on disk writes. It rolls to a new
        /// file at fileSizeLimit bytes and keeps filesToRetain files. The sink itself accepts
        /// Verbose, so filtering is left to the logger's minimum level.
        /// </summary>
        private static LoggerConfiguration WithFiles(this LoggerConfiguration log, Dictionary<string, object> config)
        {
            return log.WriteTo.Async(a => a.File((string)config[Constants.FilePath],
                                                         LogEventLevel.Verbose,
                                                         "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                                                         fileSizeLimitBytes: (long)config[Constants.FileSizeLimit],
                                                         shared: true,
                                                         retainedFileCountLimit: (int)config[Constants.FilesToRetain],
                                                         rollOnFileSizeLimit: true));
        }

        /// <summary>
        /// Events are written to time-rolled local buffer files based on "Buffer" and sent to
        /// logStashUrl in batches of at most batchPostingLimit. Each event is formatted by
        /// ElasticJsonFormatter, and each batch is wrapped as a JSON array by ArrayBatchFormatter.
        /// </summary>
        private static LoggerConfiguration WithElastic(this LoggerConfiguration log, Dictionary<string, object> config)
        {
            var textFormatter = new ElasticJsonFormatter();
            var batchFormatter = new ArrayBatchFormatter();
            var batchPostingLimit = (int)config[Constants.BatchPostingLimit];

            return log.WriteTo.DurableHttpUsingTimeRolledBuffers((string)config[Constants.LogStashUrl],
                bufferBaseFileName: "Buffer",
                 bufferFileSizeLimitBytes: (long)config[Constants.BufferFileSizeLimitBytes],
                 bufferFileShared: false,
                 retainedBufferFileCountLimit: (int)config[Constants.RetainedBufferFileCountLimit],
                 logEventsInBatchLimit: batchPostingLimit,
                 textFormatter: textFormatter,                 
                 batchFormatter: batchFormatter, 
                 restrictedToMinimumLevel: LogEventLevel.Verbose
                );
        }

        /// <summary>
        /// For "level", it reads "logging:level". If that is missing it uses "Fatal", and
        /// Enum.Parse turns "Warning" into LogEventLevel.Warning. Enum.Parse and the numeric parses
        /// throw on unparseable text. Two entries with the same name would make ToDictionary throw.
        /// </summary>
        private static Dictionary<string, object> ReadConfig(NameValueCollection appSettings, IEnumerable<Tuple<string, string, Func<string, object>>> defaults)
        {
            return defaults.Select(cItem =>
                            {
                                var key = $"{Constants.Logging}{cItem.Item1}";
                                var current = appSettings[key] ?? cItem.Item2;

                                return new KeyValuePair<string, object>(cItem.Item1, cItem.Item3(current));
                            })
                        .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Shorthand that keeps the Defaults list compact.
        /// </summary>
        private static Tuple<string, string, Func<string, object>> ConfigItem(string name, string defaultValue,
            Func<string, object> converter)
        {
            return new Tuple<string, string, Func<string, object>>(name, defaultValue, converter);
        }

        #endregion Private Methods
    }
}
