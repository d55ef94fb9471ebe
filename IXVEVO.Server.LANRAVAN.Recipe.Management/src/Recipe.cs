/*
 * Holds the descriptive data of one recipe as plain properties, with defaults for the author, the
 * category and the description. The only computed value is a creation timestamp.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Windows;
using Microsoft.ConfigurationManagement.ManagementProvider;
using global::IXVEVO.Server.LANRAVAN.SDK;
using Microsoft.Win32;
using System.IO.Compression;

namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    public class Recipe
    {
        public string id { get; set; }
        public string title { get; set; }
        public string type { get; set; }
        public string version { get; set; }
        public int production { get; set; }
        public int has_ui { get; set; }
        public List<string> important_note { get; set; }
        public int validated { get; set; }
        public List<string> requirements { get; set; }
        public List<string> whats_new { get; set; }
        public List<string> prerequisites_server { get; set; }
        public List<string> prerequisites_client { get; set; }
        public string updated { get; set; }
        public string downloads { get; set; }
        /// <summary>
        /// The defaults in this file apply only until the property is assigned, so a setter or
        /// initializer that supplies a value, even null or empty, replaces them.
        /// </summary>
        public string author { get; set; } = "Anonymus";
        public string category { get; set; } = "N/A";
        public string latest { get; set; }
        public string size { get; set; }
        public string description { get; set; } = "Description Not Available";
        public string long_description { get; set; }
        public string author_url { get; set; } = "";    
        public List<string> prerequisites { get; set; }
        /// <summary>
        /// Whole seconds since 1970-01-01 UTC, taken when the object is constructed; the cast to
        /// int drops the fraction, so 1700000000.9 seconds is stored as 1700000000.
        /// </summary>
        public int timeStamp { get; set; } = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        public bool update { get; set; } = false;
    }
}
