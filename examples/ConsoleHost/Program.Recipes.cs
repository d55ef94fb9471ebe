// ConsoleHost commands for the recipe store.
using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.SDKCore;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string RecipesUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunRecipes(LANRAVANCore core, List<string> words)
        {
            return null;
        }
    }
}
