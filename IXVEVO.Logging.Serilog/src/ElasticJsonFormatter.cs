using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Json;
using System.Collections.Generic;
using System.Dynamic;
using System.Timers;

namespace IXVEVO.Logging.Serilog
{
    public partial class ElasticJsonFormatter : ITextFormatter
    {
        public static readonly int MAX_LENGTH = 8192;

        /// <summary>
        /// Verbose and Debug both collapse to Level.Debug, and Fatal becomes Level.Emergency.
        /// </summary>
        private static readonly IReadOnlyDictionary<LogEventLevel, Level> levelConverter = new Dictionary<LogEventLevel, Level>
        {
            { LogEventLevel.Verbose, Level.Debug },
            { LogEventLevel.Debug, Level.Debug },
            { LogEventLevel.Information, Level.Info },
            { LogEventLevel.Warning, Level.Warn },
            { LogEventLevel.Error, Level.Error },
            { LogEventLevel.Fatal, Level.Emergency }
        };
    }
}
