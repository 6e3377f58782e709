/*
 * Tests ExpressionCompiler directly, and tests the Main of two console programs loaded by assembly
 * name through Run. Run swaps the process-wide Console input and output for strings. Each Main
 * then reads the given lines, and its prompts and answers are captured with \n line ends.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using ExpressionLib;
using Xunit;

namespace Tests
{
    public class ExpressionTests
    {
        /// <summary>
        /// Its parameter names x and y become the names usable in compiled expressions.
        /// </summary>
        public delegate double Function(double x, double y);

        [Theory]
        [InlineData("ExpressionSolver")]
        [InlineData("EquationSolver")]
        public void MainSolvesLinesUntilQuitOrEndOfInput(string program)
        {
            Assert.Equal("Expression>2\nExpression>", Run(program, "1+1\n"));
            // The expected output shows an error message printed for the bad line, and nothing
            // handled after EXIT: the final 1 yields no prompt or result.
            Assert.Equal("Expression>7\nExpression>Expected ')'\nExpression>", Run(program, "1+2*3\n(1\nEXIT\n1\n"));
        }

        [Fact]
        public void SolveFollowsTheLanguage()
        {
            var compiler = new ExpressionCompiler();
            Assert.Equal(7, compiler.Solve("1+2*3"));
            Assert.Equal(5, compiler.Solve("10-2-3"));
            Assert.Equal(2, compiler.Solve("8/2/2"));
            Assert.Equal(9, compiler.Solve("(1+2)*3"));
            Assert.Equal(512, compiler.Solve("2^3^2"));
            Assert.Equal(-4, compiler.Solve("-2^2"));
            Assert.Equal(5, compiler.Solve("MAX(2, 5)"));
            Assert.Equal(Math.PI, compiler.Solve("pi"));
            // Both comment styles are dropped before parsing, leaving 2e3 + .5.
            Assert.Equal(2000.5, compiler.Solve("2e3 /* two thousand */ + .5 // half"));
        }

        [Theory]
        [InlineData("", "Unexpected end of expression")]
        [InlineData("(1", "Expected ')'")]
        [InlineData("x", "Unknown name 'x'")]
        [InlineData("foo(1)", "Unknown function 'foo' of 1 arguments")]
        [InlineData("1 2", "Unexpected '2'")]
        [InlineData("*1", "Unexpected '*'")]
        public void SolveRejectsBadInput(string expression, string message)
        {
            Assert.Equal(message, Assert.Throws<FormatException>(() => new ExpressionCompiler().Solve(expression)).Message);
        }

        [Fact]
        public void CompileBindsParameters()
        {
            // With x = 3 and y = 1, 3^2 + 1 = 10.
            Assert.Equal(10, new ExpressionCompiler().Compile<Function>("x^2 + y")(3, 1));
        }

        private static string Run(string program, string input)
        {
            MethodInfo main = Assembly.Load(program).GetType(program + ".Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var output = new StringWriter { NewLine = "\n" };
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            // Main gets an empty args array when it declares one, and the test fails if it runs
            // longer than ten seconds.
            Assert.True(Task.Run(() => main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { new string[0] })).Wait(10000));
            return output.ToString();
        }
    }
}
