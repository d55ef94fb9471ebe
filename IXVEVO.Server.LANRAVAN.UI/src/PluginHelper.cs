/*
 * Checks a plug-in's property dictionary against the plug-in's defaults: the wizards call
 * ValidateDictionaryData when they load a dictionary, and updateDictionaryData to add the keys it
 * lacks with their default values.
 */
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Server.LANRAVAN.UI
{
    public static class PluginHelper
    {
        /// <summary>
        /// True when the dictionary holds every key of the defaults (extra keys are allowed).
        /// </summary>
        public static bool ValidateDictionaryData(Dictionary<string, object> defaultDictionary, Dictionary<string, object> dictionary)
        {
            return defaultDictionary.Keys.All(dictionary.ContainsKey);
        }

        /// <summary>
        /// Adds each default key the dictionary lacks, with its default value; present keys keep their values.
        /// </summary>
        public static void updateDictionaryData(Dictionary<string, object> defaultDictionary, Dictionary<string, object> dictionary)
        {
            foreach (KeyValuePair<string, object> pair in defaultDictionary)
            {
                if (!dictionary.ContainsKey(pair.Key))
                {
                    dictionary.Add(pair.Key, pair.Value);
                }
            }
        }
    }
}
