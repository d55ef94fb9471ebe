using System;
using System.Collections.Specialized;
using System.IO;
using IXVEVO.Logging.Serilog;
using IXVEVO.Server.LANRAVAN.Logger;
using Serilog.Events;
using Xunit;

namespace LANRAVAN.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LogCallsReachTheFileThatTheSettingsNameAtTheSettingsLevel()
        {
            string filePath = Path.Combine(Path.GetTempPath(), "lanravan-log-" + Guid.NewGuid().ToString("N"), "app.log");
            ILogger log = LogService.GetInstance();
            LogInit.CreateLogger(new NameValueCollection
            {
                { "logging:destination", "Files" },
                { "logging:filePath", filePath },
                { "logging:level", "Information" }
            });

            log.Debug("below the level");
            log.Info("Package: {0} fetched");
            log.Error("Unable to create the step", new InvalidOperationException("boom"));
            log.Error("Custom group not found", "AddCustomItem", @"C:\PROG\xmlhelper.cs", 236);
            Serilog.Log.CloseAndFlush();

            string text = File.ReadAllText(filePath);
            Assert.DoesNotContain("below the level", text);
            Assert.Contains("[INF] Package: {0} fetched [LogCallsReachTheFileThatTheSettingsNameAtTheSettingsLevel", text);
            Assert.Contains("[ERR] Unable to create the step", text);
            Assert.Contains("System.InvalidOperationException: boom", text);
            Assert.Contains(@"[ERR] Custom group not found [AddCustomItem C:\PROG\xmlhelper.cs:236]", text);
        }

        [Fact]
        public void ElasticFormatterWritesOneJsonObjectWithSyslogLevelAndCutMessage()
        {
            var logEvent = new LogEvent(DateTimeOffset.Now, LogEventLevel.Fatal, null,
                new Serilog.Parsing.MessageTemplateParser().Parse(new string('x', ElasticJsonFormatter.MAX_LENGTH + 10)),
                new[] { new LogEventProperty("MemberName", new ScalarValue("Deploy")) });
            var output = new StringWriter();

            new ElasticJsonFormatter().Format(logEvent, output);

            var json = Newtonsoft.Json.Linq.JObject.Parse(output.ToString());
            Assert.Equal("Emergency", (string)json["level"]);
            Assert.Equal(ElasticJsonFormatter.MAX_LENGTH, ((string)json["message"]).Length);
            Assert.Equal("Deploy", (string)json["MemberName"]);
        }
    }
}
