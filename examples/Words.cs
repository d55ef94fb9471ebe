// The hosts' command line: one command a line, words split at spaces, double quotes grouping a word; and the
// thread a window opened by a command runs on.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Examples
{
    internal static class Words
    {
        /// <summary>Runs one command a line from standard input (a line starting with # is none) and prints what run returns, or the exception.</summary>
        public static void ReadCommands(Func<List<string>, string> run)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                List<string> words = Split(line);
                if (words.Count == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                try
                {
                    Console.WriteLine(run(words));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.GetType().Name + ": " + ex.Message);
                }
            }
        }

        /// <summary>What show returns, run on a thread of its own in a single-threaded apartment as a window needs;
        /// where it fails (where WPF does not run), failure and the innermost exception.</summary>
        public static string OnStaThread(Func<string> show, string failure)
        {
            string result = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    result = show();
                }
                catch (Exception ex)
                {
                    result = failure + ex.GetBaseException().GetType().Name + ": " + ex.GetBaseException().Message;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            return result;
        }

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
