// The providers' log (State.logger): trace, detail and error lines written to the LANRAVAN log (016).
using System.Diagnostics;
using IXVEVO.Server.LANRAVAN.Logger;

namespace com.hp.siam.utilities
{
    public class Logger
    {
        public void tracein(string format = "", params object[] args)
        {
            LogService.GetInstance().Debug("Enter " + Text(format, args), Caller());
        }

        public void traceout(string format = "", params object[] args)
        {
            LogService.GetInstance().Debug("Exit " + Text(format, args), Caller());
        }

        public void verbose(string format, params object[] args)
        {
            LogService.GetInstance().Debug(Text(format, args), Caller());
        }

        public void information(string format, params object[] args)
        {
            LogService.GetInstance().Info(Text(format, args), Caller());
        }

        public void warning(string format, params object[] args)
        {
            LogService.GetInstance().Warn(Text(format, args), Caller());
        }

        public void error(string format, params object[] args)
        {
            LogService.GetInstance().Error(Text(format, args), Caller());
        }

        private static string Text(string format, object[] args)
        {
            return args.Length == 0 ? format : string.Format(format, args);
        }

        private static string Caller()
        {
            return new StackFrame(2).GetMethod().Name;
        }
    }
}
