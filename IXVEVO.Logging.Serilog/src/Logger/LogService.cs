using IXVEVO.Logging.Serilog;
using IXVEVO.Server.LANRAVAN.Logger.FileWriter;

namespace IXVEVO.Server.LANRAVAN.Logger
{
    /// <summary>
    /// Hands out the one LANRAVAN log. The first call sets Serilog up through LogInit from the
    /// host's appSettings (the logging:* keys), so the log goes where those settings name.
    /// </summary>
    public static class LogService
    {
        private static readonly object padlock = new object();

        private static ILogger instance;

        public static ILogger GetInstance()
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    LogInit.CreateLogger();
                    instance = new SerilogWriter();
                }
                return instance;
            }
        }
    }
}
