/*
 * Runs a console loop that reads an expression, solves it with ExpressionCompiler and prints the
 * result or the error message, until end of input or a quit word. ShortenScript separately
 * tokenizes C# source and rebuilds it without whitespace or comments, keeping a single space only
 * where two kept tokens would otherwise run together.
 */
using System;
using System.Linq;
using System.Text;
using ExpressionLib;

namespace EquationSolver
{
    internal class Program
    {
        public delegate double FunctionDelegate(double x);

        private static void Main(string[] args)
        {
            ExpressionCompiler ExpCompiler = new ExpressionCompiler();
            var test = ExpCompiler.Compile<FunctionDelegate>("sin(x)");
            while (true)
            {
                Console.Write("Expression>");
                // ReadLine returns null at end of input, which ends the session like a quit word.
                string input = Console.ReadLine();
                if (input == null || input.Equals("exit", StringComparison.InvariantCultureIgnoreCase) || input.Equals("quit", StringComparison.InvariantCultureIgnoreCase) || input.Equals("bye", StringComparison.InvariantCultureIgnoreCase))
                    break;
                // A failing expression prints only its message and the loop goes on to the next
                // prompt.
                try
                {
                    Console.WriteLine(ExpCompiler.Solve(input).ToString());
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        private static string ShortenScript(string code)
        {
            int i;
            var tokenizer = new Tokenizer(code);
            tokenizer.Settings = Tokenizer.TokenizerInfo.CSharp;

            Token[] toks = tokenizer.Tokenize().ToArray();

            Token last = null;
            StringBuilder sb = new StringBuilder();
            for (i = 0; i < toks.Length; i++)
            {
                Token token = toks[i];
                if (token.IsWhiteSpace() || token.IsComment())
                {
                    // Whitespace or comments before the first kept token are dropped outright.
                    if (i > 0 && last != null)
                    {
                        int offset = 0;
                        Token next = null;
                        // Scans forward past the whole run of whitespace and comments to the next
                        // kept token; if the run reaches the end, next stays null and nothing is
                        // appended.
                        for (int x = 1; i + x < toks.Length; x++)
                        {
                            if (!(toks[i + x].IsComment() || toks[i + x].IsWhiteSpace()))
                            {
                                offset = x;
                                next = toks[i + x];
                                break;
                            }
                        }
                        // A space is kept only when the tokens on both sides match the same
                        // pattern, since joining them would merge them into one token.
                        if (next != null && last.Pattern == next.Pattern)
                        {
                            sb.Append(" ");
                            // Skips the run so the loop's increment lands on next: for "int",
                            // space, comment, space, "x" at i=1, offset is 3, i becomes 3, then 4.
                            i += offset - 1;
                        }
                    }
                }
                else
                {
                    sb.Append(token.Value);
                    last = token;
                }
            }

            return sb.ToString();
        }
    }
}
