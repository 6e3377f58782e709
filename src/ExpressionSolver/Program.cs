using System;
using System.Linq;
using ExpressionLib;

namespace ExpressionSolver {
    class Program {
        public delegate double FunctionDelegate(double x);
        // Known strings to quit a program
        static readonly string[] quitCommands = { "quit", "exit", "bye" };
        /// <summary>
        /// A quit command or the end of input ends the session. Input is lowercased first, so "EXIT" matches, but
        /// it is not trimmed, so " quit" goes to the solver as an expression.
        /// </summary>
        static void Main() {
            // One compiler instance is created once and reused for every expression entered in the
            // session.
            var compiler = new ExpressionCompiler();
            // Loop until the user quits
            while (true) {
                // Prompt the user
                Console.Write("Expression>");
                // Read a line from console
                var expr = Console.ReadLine();
                // Check if user entered a quit command
                if (expr == null || quitCommands.Contains(expr.ToLower()))
                    // If so, return from method
                    return;
                // Catching every exception keeps one invalid expression from ending the session.
                try {
                    // Try to solve the expression and write to console
                    Console.WriteLine(compiler.Solve(expr).ToString());
                }
                catch (Exception e) {
                    // If there was an error, write the error message
                    Console.WriteLine(e.Message);
                }
            }
        }
    }
}
