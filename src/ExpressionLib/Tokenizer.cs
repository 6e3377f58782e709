/*
 * Splits text into tokens with one regex whose named alternatives give each token its Pattern;
 * Settings selects the regex and defaults to CSharp.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ExpressionLib
{
    public class Tokenizer
    {
        private readonly string code;

        public Tokenizer(string code)
        {
            this.code = code;
        }

        public TokenizerInfo Settings { get; set; } = TokenizerInfo.CSharp;

        public IEnumerable<Token> Tokenize()
        {
            // Under ExplicitCapture only named groups capture, so after skipping the whole-match
            // group the first successful group names the pattern.
            return Settings.Patterns.Matches(code).Select(m => new Token(m.Value, m.Groups.Values.Skip(1).First(g => g.Success).Name));
        }

        public class TokenizerInfo
        {
            /// <summary>
            /// Alternatives are tried in order, so Comment precedes Symbol and // is not read as
            /// division; Symbol takes any other single character and WhiteSpace takes newlines, so
            /// no text is skipped.
            /// </summary>
            public static readonly TokenizerInfo CSharp = new TokenizerInfo(
                @"(?<WhiteSpace>\s+)|(?<Comment>//.*|/\*[\s\S]*?\*/)|(?<Identifier>[A-Za-z_]\w*)|(?<Number>\d*\.?\d+([eE][-+]?\d+)?)|(?<Symbol>.)");

            public TokenizerInfo(string patterns)
            {
                Patterns = new Regex(patterns, RegexOptions.ExplicitCapture);
            }

            public Regex Patterns { get; }
        }
    }
}
