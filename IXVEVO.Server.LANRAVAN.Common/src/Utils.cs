using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IXVEVO.Server.LANRAVAN.Common
{
    public static class Utils
    {
        /// <summary>
        /// A new dictionary with the same keys and values, so adding or removing entries leaves the
        /// original as it was.
        /// </summary>
        public static Dictionary<string, object> CloneDictionary(Dictionary<string, object> dictionary)
        {
            return new Dictionary<string, object>(dictionary);
        }

        /// <summary>
        /// MD5 (hex) of a folder's content: the relative path and the bytes of every file in it, in
        /// path order. Two folders with the same files give the same hash wherever they are.
        /// </summary>
        public static string GetMD5Hash(string folderPath)
        {
            string root = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (MD5 md5 = MD5.Create())
            {
                foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    byte[] name = Encoding.UTF8.GetBytes(file.Substring(root.Length).ToLowerInvariant());
                    md5.TransformBlock(name, 0, name.Length, null, 0);
                    byte[] content = File.ReadAllBytes(file);
                    md5.TransformBlock(content, 0, content.Length, null, 0);
                }
                md5.TransformFinalBlock(new byte[0], 0, 0);
                return BitConverter.ToString(md5.Hash).Replace("-", "");
            }
        }

        /// <summary>
        /// Creates (if needed) the folder of this name in the user's temporary folder and returns
        /// its path.
        /// </summary>
        public static string GetTemporaryDirectory(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name)).FullName;
        }
    }
}
