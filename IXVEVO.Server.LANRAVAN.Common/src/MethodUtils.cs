using System.Runtime.CompilerServices;

namespace IXVEVO.Server.LANRAVAN.Common
{
    /// <summary>
    /// The caller's source file and line, for log calls that pass them explicitly.
    /// </summary>
    public static class MethodUtils
    {
        public static string GetFileName([CallerFilePath] string sourceFilePath = "")
        {
            return sourceFilePath;
        }

        public static int GetLineNumber([CallerLineNumber] int sourceLineNumber = 0)
        {
            return sourceLineNumber;
        }
    }
}
