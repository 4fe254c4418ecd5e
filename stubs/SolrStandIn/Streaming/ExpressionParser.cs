// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolrStandIn.Streaming
{
    /// <summary>
    /// One function call of an expression: name(arg, name=value, ...).
    /// </summary>
    internal sealed class ExprNode
    {
        /// <summary>
        /// Function name as written.
        /// </summary>
        public string Name;

        /// <summary>
        /// Arguments in the order written.
        /// </summary>
        public List<ExprArg> Args = new List<ExprArg>();

        /// <summary>
        /// Source text of the whole call, trimmed.
        /// </summary>
        public string Text;

        /// <summary>
        /// True when the name equals <paramref name="name"/>, ignoring case.
        /// </summary>
        public bool Is(string name)
        {
            return string.Equals(Name, name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Value of the last named parameter <paramref name="name"/> (as written, quotes removed), or null.
        /// </summary>
        public string Param(string name)
        {
            ExprArg arg = Args.LastOrDefault(a => string.Equals(a.ParamName, name, StringComparison.OrdinalIgnoreCase));
            return arg?.Value;
        }

        /// <summary>
        /// Values of every named parameter <paramref name="name"/>, in order (for repeated fq).
        /// </summary>
        public List<string> Params(string name)
        {
            return Args.Where(a => string.Equals(a.ParamName, name, StringComparison.OrdinalIgnoreCase)).Select(a => a.Value).ToList();
        }

        /// <summary>
        /// Positional arguments (no name=), in order.
        /// </summary>
        public IEnumerable<ExprArg> Positional
        {
            get { return Args.Where(a => a.ParamName == null); }
        }
    }

    /// <summary>
    /// One argument: positional or named, holding a function call, a quoted text or a bare text.
    /// </summary>
    internal sealed class ExprArg
    {
        /// <summary>
        /// Parameter name of name=value, null for a positional argument.
        /// </summary>
        public string ParamName;

        /// <summary>
        /// The function call when the value is one, else null.
        /// </summary>
        public ExprNode Call;

        /// <summary>
        /// The text: quoted content as written (backslash escapes kept), bare text trimmed, or a call's source text.
        /// </summary>
        public string Value;

        /// <summary>
        /// True when the value was written in double quotes.
        /// </summary>
        public bool Quoted;

        /// <summary>
        /// The value with \" turned into " (for names and literals; queries keep their escapes).
        /// </summary>
        public string Unescaped
        {
            get { return Quoted ? Value.Replace("\\\"", "\"") : Value; }
        }
    }

    /// <summary>
    /// Parses streaming-expression text. Whitespace and newlines are allowed anywhere between tokens.
    /// A quoted value may hold unescaped quotes (a form-decoded query such as q="f:"a b""): it ends at the first
    /// quote that is followed by ',', ')' or the end and leaves balanced quotes and brackets inside.
    /// </summary>
    internal sealed class ExpressionParser
    {
        private readonly string _text;
        private int _pos;

        private ExpressionParser(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Parses one top-level function call; throws FormatException on malformed text.
        /// </summary>
        public static ExprNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new FormatException("Empty streaming expression");
            }
            ExpressionParser parser = new ExpressionParser(text);
            parser.SkipSpace();
            int start = parser._pos;
            string name = parser.ReadUntil(c => c == '(' || c == ')' || c == ',' || c == '=' || c == '"').Trim();
            ExprNode node = parser.ParseCall(name, start);
            parser.SkipSpace();
            if (parser._pos < text.Length)
            {
                throw new FormatException("Unexpected text after the expression at position " + parser._pos);
            }
            return node;
        }

        private ExprNode ParseCall(string name, int start)
        {
            if (name.Length == 0 || _pos >= _text.Length || _text[_pos] != '(')
            {
                throw new FormatException("Expected a function call at position " + start);
            }
            _pos++;
            ExprNode node = new ExprNode { Name = name };
            while (true)
            {
                SkipSpace();
                if (_pos >= _text.Length)
                {
                    throw new FormatException("Missing ')' for " + name);
                }
                if (_text[_pos] == ')')
                {
                    _pos++;
                    break;
                }
                if (_text[_pos] == ',')
                {
                    // An empty argument slot is skipped.
                    _pos++;
                    continue;
                }
                node.Args.Add(ParseArg());
                SkipSpace();
                if (_pos < _text.Length && _text[_pos] == ',')
                {
                    _pos++;
                }
                else if (_pos >= _text.Length || _text[_pos] != ')')
                {
                    throw new FormatException("Expected ',' or ')' at position " + _pos + " in " + name);
                }
            }
            node.Text = _text.Substring(start, _pos - start).Trim();
            return node;
        }

        private ExprArg ParseArg()
        {
            if (_text[_pos] == '"')
            {
                return new ExprArg { Value = ReadQuoted(), Quoted = true };
            }
            int start = _pos;
            string token = ReadUntil(c => c == '(' || c == ')' || c == ',' || c == '=' || c == '"');
            if (_pos < _text.Length && _text[_pos] == '(')
            {
                ExprNode call = ParseCall(token.Trim(), start);
                return new ExprArg { Call = call, Value = call.Text };
            }
            if (_pos < _text.Length && _text[_pos] == '=')
            {
                _pos++;
                ExprArg arg = ParseValue();
                arg.ParamName = token.Trim();
                return arg;
            }
            return new ExprArg { Value = token.Trim() };
        }

        /// <summary>
        /// The value after name=: quoted text, a call, or bare text up to the next top-level ',' or ')'.
        /// </summary>
        private ExprArg ParseValue()
        {
            SkipSpace();
            if (_pos < _text.Length && _text[_pos] == '"')
            {
                return new ExprArg { Value = ReadQuoted(), Quoted = true };
            }
            int start = _pos;
            int depth = 0;
            while (_pos < _text.Length)
            {
                char c = _text[_pos];
                if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    if (depth == 0)
                    {
                        break;
                    }
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    break;
                }
                _pos++;
            }
            string raw = _text.Substring(start, _pos - start).Trim();
            int bracket = raw.IndexOf('(');
            if (bracket > 0 && raw.EndsWith(")") && raw.Substring(0, bracket).Trim().All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
            {
                ExprNode call = Parse(raw);
                return new ExprArg { Call = call, Value = raw };
            }
            return new ExprArg { Value = raw };
        }

        /// <summary>
        /// Reads a quoted value starting at the opening quote and returns its content.
        /// </summary>
        private string ReadQuoted()
        {
            int contentStart = _pos + 1;
            int quotes = 0;
            int depth = 0;
            bool inner = false;
            int firstCandidate = -1;
            int firstEvenCandidate = -1;
            for (int i = contentStart; i < _text.Length; i++)
            {
                char c = _text[i];
                if (c == '\\')
                {
                    i++;
                    continue;
                }
                if (c == '"')
                {
                    int next = i + 1;
                    while (next < _text.Length && char.IsWhiteSpace(_text[next]))
                    {
                        next++;
                    }
                    if (next >= _text.Length || _text[next] == ',' || _text[next] == ')')
                    {
                        if (quotes % 2 == 0 && depth == 0)
                        {
                            return EndQuoted(contentStart, i);
                        }
                        firstCandidate = firstCandidate < 0 ? i : firstCandidate;
                        firstEvenCandidate = firstEvenCandidate < 0 && quotes % 2 == 0 ? i : firstEvenCandidate;
                    }
                    quotes++;
                    inner = !inner;
                }
                else if (!inner && c == '(')
                {
                    depth++;
                }
                else if (!inner && c == ')')
                {
                    depth--;
                }
            }
            int end = firstEvenCandidate >= 0 ? firstEvenCandidate : firstCandidate;
            if (end < 0)
            {
                throw new FormatException("Unterminated quoted value at position " + _pos);
            }
            return EndQuoted(contentStart, end);
        }

        private string EndQuoted(int contentStart, int closingQuote)
        {
            _pos = closingQuote + 1;
            return _text.Substring(contentStart, closingQuote - contentStart);
        }

        private string ReadUntil(Func<char, bool> stop)
        {
            int start = _pos;
            while (_pos < _text.Length && !stop(_text[_pos]))
            {
                _pos++;
            }
            return _text.Substring(start, _pos - start);
        }

        private void SkipSpace()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
            {
                _pos++;
            }
        }
    }
}
