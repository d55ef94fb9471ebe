// Stand-in for the site server's query engine (namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine):
// WQL only as far as the server parts' own queries need: SELECT * or a property list FROM one class, or
// classes joined with JOIN ... ON a = b; WHERE with =, <>, !=, <, >, <=, >=, LIKE, NOT LIKE, AND, OR and parentheses.
// Names are case-insensitive; a class the site has no objects of returns no rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    internal sealed class WqlQueryProcessor : QueryProcessorBase
    {
        private readonly WqlConnectionManager connection;

        internal WqlQueryProcessor(WqlConnectionManager connection)
        {
            this.connection = connection;
        }

        public override IResultObject ExecuteQuery(string query)
        {
            return connection.Site.Query(connection, query);
        }
    }

    internal sealed class WqlQuery
    {
        private static readonly Regex TokenPattern = new Regex(@"'(?:\\.|[^'\\])*'|""(?:\\.|[^""\\])*""|<>|!=|<=|>=|[=(),*<>]|[\w.$]+");
        private readonly List<string> tokens;
        private int position;
        private readonly List<string> selected = new List<string>();
        private readonly List<string> classes = new List<string>();
        private readonly List<string[]> joins = new List<string[]>();
        private readonly Func<Func<string, object>, bool> where = row => true;

        internal WqlQuery(string text)
        {
            tokens = TokenPattern.Matches(text ?? "").Cast<Match>().Select(m => m.Value).ToList();
            Expect("SELECT");
            do
            {
                selected.Add(Next());
            }
            while (Accept(","));
            Expect("FROM");
            classes.Add(Next());
            while (Accept("INNER") || Peek("JOIN"))
            {
                Expect("JOIN");
                classes.Add(Next());
                Expect("ON");
                string left = Next();
                Expect("=");
                joins.Add(new[] { left, Next() });
            }
            if (Accept("WHERE"))
            {
                where = ParseOr();
            }
            if (position < tokens.Count)
            {
                throw new SmsException("Unexpected '" + tokens[position] + "' in query: " + text);
            }
        }

        internal IResultObject Run(Site site, WqlConnectionManager connection)
        {
            List<WqlResultObject[]> rows = site.All(classes[0]).Select(i => new[] { i }).ToList();
            for (int j = 1; j < classes.Count; j++)
            {
                List<WqlResultObject> joined = site.All(classes[j]);
                string[] on = joins[j - 1];
                rows = rows.SelectMany(row => joined.Select(i => row.Concat(new[] { i }).ToArray()))
                           .Where(row => Compare(Lookup(row, on[0]), Lookup(row, on[1])) == 0).ToList();
            }
            List<IResultObject> results = new List<IResultObject>();
            foreach (WqlResultObject[] row in rows.Where(r => where(name => Lookup(r, name))))
            {
                results.Add(classes.Count == 1 ? Site.Bind(row[0], connection) : Joined(row, connection));
            }
            return new WqlQueryResultsObject(connection, results);
        }

        /// <summary>A joined row: its parts in GenericsArray, ordered as the select list first names their classes, and their properties on the row.</summary>
        private WqlResultObject Joined(WqlResultObject[] row, WqlConnectionManager connection)
        {
            WqlResultObject joined = new WqlResultObject(connection, "__GENERIC");
            foreach (int i in Enumerable.Range(0, row.Length).OrderBy(i => FirstMention(classes[i])))
            {
                WqlResultObject part = Site.Bind(row[i], connection);
                joined.parts.Add(part);
                foreach (KeyValuePair<string, object> property in part.properties)
                {
                    if (!joined.properties.ContainsKey(property.Key))
                    {
                        joined.properties[property.Key] = property.Value;
                    }
                    joined.properties[classes[i] + "." + property.Key] = property.Value;
                }
            }
            return joined;
        }

        private int FirstMention(string className)
        {
            int index = selected.FindIndex(s => s.StartsWith(className + ".", StringComparison.OrdinalIgnoreCase));
            return index < 0 ? int.MaxValue : index;
        }

        private object Lookup(WqlResultObject[] row, string name)
        {
            int dot = name.LastIndexOf('.');
            for (int i = 0; i < row.Length; i++)
            {
                if (dot > 0 && !classes[i].Equals(name.Substring(0, dot), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                object value;
                if (row[i].properties.TryGetValue(name.Substring(dot + 1), out value))
                {
                    return value;
                }
            }
            return null;
        }

        private Func<Func<string, object>, bool> ParseOr()
        {
            Func<Func<string, object>, bool> left = ParseAnd();
            while (Accept("OR"))
            {
                Func<Func<string, object>, bool> first = left, second = ParseAnd();
                left = row => first(row) || second(row);
            }
            return left;
        }

        private Func<Func<string, object>, bool> ParseAnd()
        {
            Func<Func<string, object>, bool> left = ParseCondition();
            while (Accept("AND"))
            {
                Func<Func<string, object>, bool> first = left, second = ParseCondition();
                left = row => first(row) && second(row);
            }
            return left;
        }

        private Func<Func<string, object>, bool> ParseCondition()
        {
            if (Accept("("))
            {
                Func<Func<string, object>, bool> inner = ParseOr();
                Expect(")");
                return inner;
            }
            Func<Func<string, object>, object> left = ParseOperand();
            bool negated = Accept("NOT");
            string op = Next().ToUpperInvariant();
            Func<Func<string, object>, object> right = ParseOperand();
            return row => Test(left(row), op, right(row)) != negated;
        }

        private Func<Func<string, object>, object> ParseOperand()
        {
            string token = Next();
            double number;
            if (token[0] == '\'' || token[0] == '"')
            {
                string text = Unescape(token.Substring(1, token.Length - 2));
                return row => text;
            }
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return row => number;
            }
            switch (token.ToUpperInvariant())
            {
                case "TRUE": return row => true;
                case "FALSE": return row => false;
                case "NULL": return row => null;
                default: return row => row(token);
            }
        }

        private static bool Test(object left, string op, object right)
        {
            if (op == "LIKE")
            {
                string pattern = "^" + Regex.Escape(ResultObjectProperty.Text(right) ?? "").Replace("%", ".*").Replace("_", ".") + "$";
                return left != null && Regex.IsMatch(ResultObjectProperty.Text(left), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            int? order = Compare(left, right);
            switch (op)
            {
                case "=": return order == 0;
                case "<>":
                case "!=": return order != 0;
                case "<": return order < 0;
                case ">": return order > 0;
                case "<=": return order <= 0;
                case ">=": return order >= 0;
                default: throw new SmsException("Unknown operator '" + op + "' in query");
            }
        }

        /// <summary>Orders two values as WQL does here: numbers (and booleans as 1/0) by value, others as text ignoring case; null only equals null.</summary>
        internal static int? Compare(object left, object right)
        {
            if (left == null || right == null)
            {
                return left == right ? 0 : (int?)null;
            }
            double x, y;
            if (TryNumber(left, out x) && TryNumber(right, out y))
            {
                return x.CompareTo(y);
            }
            return string.Compare(ResultObjectProperty.Text(left), ResultObjectProperty.Text(right), StringComparison.OrdinalIgnoreCase);
        }

        private static bool TryNumber(object value, out double number)
        {
            if (value is bool)
            {
                number = (bool)value ? 1 : 0;
                return true;
            }
            if (value is string)
            {
                return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            }
            bool numeric = value is IConvertible && !(value is DateTime) && !(value is char);
            number = numeric ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0;
            return numeric;
        }

        internal static string Unescape(string text)
        {
            return Regex.Replace(text, @"\\(.)", "$1");
        }

        private string Next()
        {
            if (position >= tokens.Count)
            {
                throw new SmsException("Query ends too early");
            }
            return tokens[position++];
        }

        private bool Peek(string keyword)
        {
            return position < tokens.Count && tokens[position].Equals(keyword, StringComparison.OrdinalIgnoreCase);
        }

        private bool Accept(string keyword)
        {
            if (!Peek(keyword))
            {
                return false;
            }
            position++;
            return true;
        }

        private void Expect(string keyword)
        {
            if (!Accept(keyword))
            {
                throw new SmsException("Expected " + keyword + " in query");
            }
        }
    }
}
