using System.IO;
using Serilog.Events;
using Serilog.Formatting.Json;

namespace IXVEVO.Logging.Serilog
{
    /// <summary>
    /// Writes one log event as one JSON object for Logstash: the time, the level in the names of
    /// <see cref="Level"/>, the rendered message cut to MAX_LENGTH characters, the exception and
    /// the event's properties.
    /// </summary>
    public partial class ElasticJsonFormatter
    {
        private static readonly JsonValueFormatter valueFormatter = new JsonValueFormatter();

        public void Format(LogEvent logEvent, TextWriter output)
        {
            string message = logEvent.RenderMessage();
            if (message.Length > MAX_LENGTH)
            {
                message = message.Substring(0, MAX_LENGTH);
            }

            output.Write("{\"@timestamp\":");
            JsonValueFormatter.WriteQuotedJsonString(logEvent.Timestamp.ToString("o"), output);
            output.Write(",\"level\":");
            JsonValueFormatter.WriteQuotedJsonString(levelConverter[logEvent.Level].ToString(), output);
            output.Write(",\"message\":");
            JsonValueFormatter.WriteQuotedJsonString(message, output);
            if (logEvent.Exception != null)
            {
                output.Write(",\"exception\":");
                JsonValueFormatter.WriteQuotedJsonString(logEvent.Exception.ToString(), output);
            }
            foreach (var property in logEvent.Properties)
            {
                output.Write(",");
                JsonValueFormatter.WriteQuotedJsonString(property.Key, output);
                output.Write(":");
                valueFormatter.Format(property.Value, output);
            }
            output.Write("}");
        }
    }
}
