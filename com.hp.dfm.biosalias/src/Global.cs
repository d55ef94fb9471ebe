using System.Diagnostics;
using System.Linq;
using IXVEVO.Server.LANRAVAN.Logger;

namespace com.hp.dfm.biosalias
{
    /// <summary>
    /// The alias layer's tracing, written to the LANRAVAN log: entry, exit and detail lines go out
    /// at Debug level, errors at Error level, each under the calling method's name.
    /// </summary>
    internal static class Global
    {
        internal static readonly Tracer Log = new Tracer();

        internal class Tracer
        {
            public void TraceIn(string format = "", params object[] args)
            {
                LogService.GetInstance().Debug("Enter " + string.Format(format, args), Caller());
            }

            public void TraceOut(string format = "", params object[] args)
            {
                LogService.GetInstance().Debug("Exit " + string.Format(format, args), Caller());
            }

            public void Verbose(string format, params object[] args)
            {
                LogService.GetInstance().Debug(string.Format(format, args), Caller());
            }

            public void Error(string format, params object[] args)
            {
                LogService.GetInstance().Error(string.Format(format, args), Caller());
            }

            private static string Caller()
            {
                return new StackTrace().GetFrames().Select(f => f.GetMethod()).First(m => m.DeclaringType != typeof(Tracer)).Name;
            }
        }
    }
}
