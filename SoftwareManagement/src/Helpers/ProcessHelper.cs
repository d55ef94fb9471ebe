using System.Threading;
using System.Windows;

namespace SoftwareManagement.Helpers
{
    /// <summary>
    /// A simple process utility helper class.
    /// </summary>
    public class ProcessHelper
    {
        /// <summary>
        /// Runs the delegate on the UI thread, blocking until it returns. Without an Application,
        /// as in tests, it runs inline.
        /// </summary>
        public static void UiThreadInvoke(ThreadStart method)
        {
            if (Application.Current != null)
            {
                if (Application.Current.Dispatcher.CheckAccess())
                    method();
                else
                    Application.Current.Dispatcher.Invoke(method);
            }
            else
                method();
        }

        /// <summary>
        /// Returns the 16-byte MD5 hash of the file's contents. The file is opened read-only and
        /// closed even if hashing throws.
        /// </summary>
        public static byte[] CalculateMd5(string filePath)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                using (var fileStream = System.IO.File.OpenRead(filePath))
                {
                    return md5.ComputeHash(fileStream);
                }
            }
        }
    }
}
