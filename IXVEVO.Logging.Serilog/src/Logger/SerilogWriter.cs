using System;
using Serilog;
using Serilog.Events;

namespace IXVEVO.Server.LANRAVAN.Logger.FileWriter
{
    /// <summary>
    /// Writes LANRAVAN log calls to Serilog's current logger, which LogInit configures (an async
    /// rolling file and/or Logstash). The message is kept as text, never parsed as a template.
    /// </summary>
    public class SerilogWriter : ILogger
    {
        private const string Template = "{Text:l} [{MemberName:l} {SourceFile:l}:{LineNumber}]";

        public void Debug(string message, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(LogEventLevel.Debug, null, message, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Info(string message, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(LogEventLevel.Information, null, message, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Info(string message, Exception exception, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(LogEventLevel.Information, exception, message, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Warn(string message, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(LogEventLevel.Warning, null, message, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Warn(Exception exception, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(LogEventLevel.Warning, exception, exception?.Message, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Error(string message, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(LogEventLevel.Error, null, message, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Error(string message, Exception exception, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(LogEventLevel.Error, exception, message, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Error(Exception exception, string memberName = "", string sourceFilePath = "", int sourceLineNumber = 0)
        {
            Write(LogEventLevel.Error, exception, exception?.Message, memberName, sourceFilePath, sourceLineNumber);
        }

        private static void Write(LogEventLevel level, Exception exception, string message, string memberName, string sourceFilePath, int sourceLineNumber)
        {
            Log.Logger.Write(level, exception, Template, message, memberName, sourceFilePath, sourceLineNumber);
        }
    }
}
