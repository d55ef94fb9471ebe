// The hosts' command line: one command a line, words split at spaces, double quotes grouping a word.
using System.Collections.Generic;
using System.Text;

namespace Examples
{
    internal static class Words
    {
        /// <summary>Words split at spaces; double quotes group a word (and "" gives an empty one).</summary>
        public static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = null;
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    word = word ?? new StringBuilder();
                }
                else if (c == ' ' && !quoted)
                {
                    if (word != null)
                    {
                        words.Add(word.ToString());
                    }
                    word = null;
                }
                else
                {
                    word = (word ?? new StringBuilder()).Append(c);
                }
            }
            if (word != null)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}
