using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace IXVEVO.Server.LANRAVAN.Common
{
    public static class Resource
    {
        /// <summary>
        /// Returns the text of a resource embedded in the calling assembly, or null when it holds
        /// no resource of that name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetEmbeddedResourceStreamData(string resourceName)
        {
            using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return null;
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
