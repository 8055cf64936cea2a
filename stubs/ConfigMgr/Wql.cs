// Stand-in for the SMS provider's WQL engine: the subset the code emits.
//   SELECT * | a, b.c FROM Class [[AS] alias] {[INNER] JOIN Class2 [[AS] alias] ON x.p = y.q} [WHERE condition] [ORDER BY …]
//   condition: comparisons (=, <>, !=, <, >, <=, >=), LIKE / NOT LIKE ('%', '_', '[…]'), IS [NOT] NULL, AND, OR, NOT, ( ).
// Strings take '…' or "…" with backslash escapes (and doubled quotes); names are case-insensitive, string comparison too.
// The rows of a query are objects of its first class. Object paths: Class.Key='v'[,Key2=n].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    /// <summary>A parsed query.</summary>
    internal sealed class WqlQuery
    {
        public readonly List<KeyValuePair<string, string>> Sources = new List<KeyValuePair<string, string>>(); // alias → class
        public readonly List<Func<Dictionary<string, SiteInstance>, bool>> JoinConditions = new List<Func<Dictionary<string, SiteInstance>, bool>>();
        public Func<Dictionary<string, SiteInstance>, bool> Where;

        public IEnumerable<string> Classes
        {
            get { return Sources.Select(s => s.Value); }
        }

        /// <summary>Objects of the first class that satisfy the joins and the condition.</summary>
        public IEnumerable<SiteInstance> Run(SiteStore site)
        {
            List<Dictionary<string, SiteInstance>> rows = new List<Dictionary<string, SiteInstance>>();
            foreach (SiteInstance first in site.InstancesOf(Sources[0].Value))
            {
                rows.Add(new Dictionary<string, SiteInstance>(StringComparer.OrdinalIgnoreCase) { { Sources[0].Key, first } });
            }
            for (int i = 1; i < Sources.Count; i++)
            {
                List<SiteInstance> others = site.InstancesOf(Sources[i].Value).ToList();
                List<Dictionary<string, SiteInstance>> joined = new List<Dictionary<string, SiteInstance>>();
                foreach (Dictionary<string, SiteInstance> row in rows)
                {
                    foreach (SiteInstance other in others)
                    {
                        Dictionary<string, SiteInstance> candidate = new Dictionary<string, SiteInstance>(row, StringComparer.OrdinalIgnoreCase);
                        candidate[Sources[i].Key] = other;
                        if (JoinConditions[i - 1](candidate))
                        {
                            joined.Add(candidate);
                        }
                    }
                }
                rows = joined;
            }
            List<SiteInstance> result = new List<SiteInstance>();
            foreach (Dictionary<string, SiteInstance> row in rows)
            {
                SiteInstance instance = row[Sources[0].Key];
                // Each object of the first class is kept once however many joined rows match it,
                // whereas the SMS provider returns one result per matching combination of objects.
                if ((Where == null || Where(row)) && !result.Contains(instance))
                {
                    result.Add(instance);
                }
            }
            return result;
        }
    }

    /// <summary>Parser and comparison rules of the WQL subset.</summary>
    internal static class Wql
    {
        private sealed class Token
        {
            public char Kind; // 'i' identifier, 's' string, 'n' number, 'o' operator/punctuation, 'e' end
            public string Text;
        }

        private sealed class Parser
        {
            private readonly List<Token> tokens;
            private readonly string query;
            private int position;
            public WqlQuery Query = new WqlQuery();

            public Parser(string query)
            {
                this.query = query;
                tokens = Tokenize(query);
            }

            private Token Peek
            {
                get { return tokens[position]; }
            }

            private Token Next()
            {
                return tokens[position++];
            }

            private bool IsWord(string word)
            {
                return Peek.Kind == 'i' && string.Equals(Peek.Text, word, StringComparison.OrdinalIgnoreCase);
            }

            private bool Accept(string word)
            {
                if (IsWord(word) || (Peek.Kind == 'o' && Peek.Text == word))
                {
                    position++;
                    return true;
                }
                return false;
            }

            private void Expect(string word)
            {
                if (!Accept(word))
                {
                    throw Invalid("expected " + word);
                }
            }

            private string Identifier()
            {
                if (Peek.Kind != 'i')
                {
                    throw Invalid("expected a name");
                }
                return Next().Text;
            }

            public SmsQueryException Invalid(string why)
            {
                return new SmsQueryException("Invalid query", ManagementStatus.InvalidQuery, 0, "Invalid query (" + why + "): " + query);
            }

            public WqlQuery ParseSelect()
            {
                Expect("SELECT");
                // The select list is skipped, so every returned object carries all of its
                // properties, whereas WMI gives objects holding only the properties a query
                // selects.
                while (!IsWord("FROM"))
                {
                    if (Peek.Kind == 'e')
                    {
                        throw Invalid("no FROM");
                    }
                    Next();
                }
                Expect("FROM");
                AddSource();
                while (IsWord("INNER") || IsWord("JOIN"))
                {
                    Accept("INNER");
                    Expect("JOIN");
                    AddSource();
                    Expect("ON");
                    Query.JoinConditions.Add(Condition());
                }
                if (Accept("WHERE"))
                {
                    Query.Where = Condition();
                }
                if (Accept("ORDER"))
                {
                    Expect("BY");
                    // Everything after ORDER BY is skipped unchecked, so results keep the order in
                    // which the site lists its objects, unlike the SMS provider, which sorts them.
                    while (Peek.Kind != 'e')
                    {
                        Next();
                    }
                }
                if (Peek.Kind != 'e')
                {
                    throw Invalid("unexpected " + Peek.Text);
                }
                return Query;
            }

            private void AddSource()
            {
                string className = Identifier();
                string alias = className;
                if (Accept("AS"))
                {
                    alias = Identifier();
                }
                else if (Peek.Kind == 'i' && !IsWord("INNER") && !IsWord("JOIN") && !IsWord("WHERE") && !IsWord("ON") && !IsWord("ORDER"))
                {
                    alias = Identifier();
                }
                Query.Sources.Add(new KeyValuePair<string, string>(alias, className));
            }

            private Func<Dictionary<string, SiteInstance>, bool> Condition()
            {
                Func<Dictionary<string, SiteInstance>, bool> left = AndCondition();
                while (Accept("OR"))
                {
                    Func<Dictionary<string, SiteInstance>, bool> l = left, r = AndCondition();
                    left = row => l(row) || r(row);
                }
                return left;
            }

            private Func<Dictionary<string, SiteInstance>, bool> AndCondition()
            {
                Func<Dictionary<string, SiteInstance>, bool> left = NotCondition();
                while (Accept("AND"))
                {
                    Func<Dictionary<string, SiteInstance>, bool> l = left, r = NotCondition();
                    left = row => l(row) && r(row);
                }
                return left;
            }

            private Func<Dictionary<string, SiteInstance>, bool> NotCondition()
            {
                if (Accept("NOT"))
                {
                    Func<Dictionary<string, SiteInstance>, bool> inner = NotCondition();
                    return row => !inner(row);
                }
                if (Accept("("))
                {
                    Func<Dictionary<string, SiteInstance>, bool> inner = Condition();
                    Expect(")");
                    return inner;
                }
                return Comparison();
            }

            private Func<Dictionary<string, SiteInstance>, bool> Comparison()
            {
                Func<Dictionary<string, SiteInstance>, object> left = Operand();
                if (Accept("IS"))
                {
                    bool negate = Accept("NOT");
                    Expect("NULL");
                    return row => (left(row) == null) != negate;
                }
                bool notLike = false;
                if (IsWord("NOT"))
                {
                    Next();
                    notLike = true;
                }
                if (Accept("LIKE"))
                {
                    Func<Dictionary<string, SiteInstance>, object> pattern = Operand();
                    return row => Like(left(row), SiteValues.ToStringValue(pattern(row))) != notLike;
                }
                if (notLike)
                {
                    throw Invalid("expected LIKE");
                }
                Token op = Next();
                if (op.Kind != 'o' || !new[] { "=", "<>", "!=", "<", ">", "<=", ">=" }.Contains(op.Text))
                {
                    throw Invalid("expected a comparison");
                }
                Func<Dictionary<string, SiteInstance>, object> right = Operand();
                string opText = op.Text;
                return row => Compare(left(row), right(row), opText);
            }

            private Func<Dictionary<string, SiteInstance>, object> Operand()
            {
                Token token = Next();
                switch (token.Kind)
                {
                    case 's':
                        {
                            string text = token.Text;
                            return row => text;
                        }
                    case 'n':
                        {
                            long number = long.Parse(token.Text, CultureInfo.InvariantCulture);
                            return row => number;
                        }
                    case 'i':
                        {
                            if (string.Equals(token.Text, "TRUE", StringComparison.OrdinalIgnoreCase) || string.Equals(token.Text, "FALSE", StringComparison.OrdinalIgnoreCase))
                            {
                                bool value = string.Equals(token.Text, "TRUE", StringComparison.OrdinalIgnoreCase);
                                return row => value;
                            }
                            if (string.Equals(token.Text, "NULL", StringComparison.OrdinalIgnoreCase))
                            {
                                return row => null;
                            }
                            string alias = null;
                            string property = token.Text;
                            if (Accept("."))
                            {
                                alias = token.Text;
                                property = Identifier();
                            }
                            return row =>
                            {
                                SiteInstance instance;
                                if (alias == null)
                                {
                                    instance = row.Values.First();
                                }
                                else if (!row.TryGetValue(alias, out instance))
                                {
                                    return null;
                                }
                                return instance[property];
                            };
                        }
                    default:
                        throw Invalid("unexpected " + token.Text);
                }
            }
        }

        public static WqlQuery Parse(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                throw new SmsQueryException("Invalid query", ManagementStatus.InvalidQuery, 0, "Empty query");
            }
            return new Parser(query).ParseSelect();
        }

        private static List<Token> Tokenize(string text)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '\'' || c == '"')
                {
                    StringBuilder value = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= text.Length)
                        {
                            throw new SmsQueryException("Invalid query", ManagementStatus.InvalidQuery, 0, "Unterminated string: " + text);
                        }
                        if (text[i] == '\\' && i + 1 < text.Length)
                        {
                            value.Append(text[i + 1]);
                            i += 2;
                        }
                        else if (text[i] == c && i + 1 < text.Length && text[i + 1] == c)
                        {
                            value.Append(c);
                            i += 2;
                        }
                        else if (text[i] == c)
                        {
                            i++;
                            break;
                        }
                        else
                        {
                            value.Append(text[i++]);
                        }
                    }
                    tokens.Add(new Token { Kind = 's', Text = value.ToString() });
                }
                else if (char.IsDigit(c) || (c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    int start = i++;
                    // Only digits are read, so a number such as 1.5 splits into 1, '.' and 5 and
                    // the parser then rejects the '.', while WQL accepts real numbers.
                    while (i < text.Length && char.IsDigit(text[i]))
                    {
                        i++;
                    }
                    tokens.Add(new Token { Kind = 'n', Text = text.Substring(start, i - start) });
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                    {
                        i++;
                    }
                    tokens.Add(new Token { Kind = 'i', Text = text.Substring(start, i - start) });
                }
                else
                {
                    string two = i + 1 < text.Length ? text.Substring(i, 2) : null;
                    if (two == "<>" || two == "!=" || two == "<=" || two == ">=")
                    {
                        tokens.Add(new Token { Kind = 'o', Text = two });
                        i += 2;
                    }
                    else if ("=<>(),.*".IndexOf(c) >= 0)
                    {
                        tokens.Add(new Token { Kind = 'o', Text = c.ToString() });
                        i++;
                    }
                    else
                    {
                        throw new SmsQueryException("Invalid query", ManagementStatus.InvalidQuery, 0, "Unexpected character '" + c + "': " + text);
                    }
                }
            }
            tokens.Add(new Token { Kind = 'e', Text = "end of query" });
            return tokens;
        }

        /// <summary>Equality as WQL compares: numbers as numbers, the rest as case-insensitive text.</summary>
        public static bool ValuesEqual(object left, object right)
        {
            return Compare(left, right, "=");
        }

        private static bool Compare(object left, object right, string op)
        {
            if (left is List<object>)
            {
                return ((List<object>)left).Any(v => Compare(v, right, op));
            }
            if (left == null || right == null)
            {
                bool bothNull = left == null && right == null;
                return op == "=" ? bothNull : (op == "<>" || op == "!=") && !bothNull;
            }
            int order;
            long leftNumber, rightNumber;
            if ((left is bool || right is bool))
            {
                order = SiteValues.ToBool(left).CompareTo(SiteValues.ToBool(right));
            }
            else if ((left is long || right is long)
                     && long.TryParse(SiteValues.ToStringValue(left), NumberStyles.Integer, CultureInfo.InvariantCulture, out leftNumber)
                     && long.TryParse(SiteValues.ToStringValue(right), NumberStyles.Integer, CultureInfo.InvariantCulture, out rightNumber))
            {
                order = leftNumber.CompareTo(rightNumber);
            }
            else
            {
                order = string.Compare(SiteValues.ToStringValue(left), SiteValues.ToStringValue(right), StringComparison.OrdinalIgnoreCase);
            }
            switch (op)
            {
                case "=": return order == 0;
                case "<>":
                case "!=": return order != 0;
                case "<": return order < 0;
                case ">": return order > 0;
                case "<=": return order <= 0;
                default: return order >= 0;
            }
        }

        private static bool Like(object value, string pattern)
        {
            if (value is List<object>)
            {
                return ((List<object>)value).Any(v => Like(v, pattern));
            }
            if (value == null || pattern == null)
            {
                return false;
            }
            StringBuilder regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '%')
                {
                    regex.Append(".*");
                }
                else if (c == '_')
                {
                    regex.Append('.');
                }
                else if (c == '[')
                {
                    int end = pattern.IndexOf(']', i + 1);
                    if (end < 0)
                    {
                        regex.Append("\\[");
                        continue;
                    }
                    string set = pattern.Substring(i + 1, end - i - 1);
                    regex.Append('[').Append(set.StartsWith("^") ? "^" + Regex.Escape(set.Substring(1)) : Regex.Escape(set)).Append(']');
                    i = end;
                }
                else
                {
                    regex.Append(Regex.Escape(c.ToString()));
                }
            }
            regex.Append('$');
            return Regex.IsMatch(SiteValues.ToStringValue(value), regex.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>Splits an object path <c>Class.Key='v',Key2=n</c> into its class and key values.</summary>
        public static Dictionary<string, string> ParseObjectPath(string path, out string className)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            List<Token> tokens;
            try
            {
                tokens = Tokenize(path ?? string.Empty);
            }
            catch (SmsQueryException)
            {
                tokens = new List<Token>();
            }
            int i = 0;
            if (tokens.Count < 2 || tokens[0].Kind != 'i')
            {
                throw new SmsQueryException("Invalid object path", ManagementStatus.InvalidObjectPath, 0, "Invalid object path: " + path);
            }
            className = tokens[i++].Text;
            if (tokens[i].Kind == 'o' && tokens[i].Text == ".")
            {
                i++;
                while (tokens[i].Kind == 'i')
                {
                    string key = tokens[i++].Text;
                    if (tokens[i].Text != "=" || (tokens[i + 1].Kind != 's' && tokens[i + 1].Kind != 'n'))
                    {
                        throw new SmsQueryException("Invalid object path", ManagementStatus.InvalidObjectPath, 0, "Invalid object path: " + path);
                    }
                    keys[key] = tokens[i + 1].Text;
                    i += 2;
                    if (tokens[i].Text == ",")
                    {
                        i++;
                    }
                }
            }
            if (tokens[i].Kind != 'e')
            {
                throw new SmsQueryException("Invalid object path", ManagementStatus.InvalidObjectPath, 0, "Invalid object path: " + path);
            }
            return keys;
        }
    }
}
