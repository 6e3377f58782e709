/*
 * Compiles arithmetic text into a delegate of type T by recursive descent over tokens from
 * Tokenizer, with whitespace and comments dropped. Compile fills the shared fields tokens,
 * position and parameters. ParseSum, ParseProduct, ParseUnary and ParsePrimary then call down in
 * order of rising precedence, each advancing position through Accept and Expect. Together they
 * build an expression tree that is compiled into a lambda.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ExpressionLib
{
    public class ExpressionCompiler
    {
        private Token[] tokens;
        private int position;
        /// <summary>
        /// One double parameter per parameter of T's Invoke, with the same name; bare identifiers
        /// match these names case-sensitively.
        /// </summary>
        private ParameterExpression[] parameters;

        public double Solve(string expression)
        {
            return Compile<Func<double>>(expression)();
        }

        public T Compile<T>(string expression)
        {
            // Every delegate parameter becomes a double, whatever type T declares for it.
            parameters = typeof(T).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(typeof(double), p.Name)).ToArray();
            tokens = new Tokenizer(expression).Tokenize().Where(t => !t.IsWhiteSpace() && !t.IsComment()).ToArray();
            position = 0;
            Expression body = ParseSum();
            // Tokens left over after a full sum, as in "1 2", are rejected rather than ignored.
            if (position < tokens.Length)
                throw new FormatException($"Unexpected '{tokens[position].Value}'");
            return Expression.Lambda<T>(body, parameters).Compile();
        }

        private Expression ParseSum()
        {
            Expression left = ParseProduct();
            // Looping instead of recursing keeps + and - left-associative: 10-2-3 builds (10-2)-3
            // = 5.
            while (Accept("+", "-") is string op)
                left = Expression.MakeBinary(op == "+" ? ExpressionType.Add : ExpressionType.Subtract, left, ParseProduct());
            return left;
        }

        private Expression ParseProduct()
        {
            Expression left = ParseUnary();
            while (Accept("*", "/") is string op)
                left = Expression.MakeBinary(op == "*" ? ExpressionType.Multiply : ExpressionType.Divide, left, ParseUnary());
            return left;
        }

        private Expression ParseUnary()
        {
            // A leading minus negates a whole unary, so -2^2 is -(2^2) = -4.
            if (Accept("-") != null)
                return Expression.Negate(ParseUnary());
            Expression operand = ParsePrimary();
            // The exponent is parsed by ParseUnary again, which makes ^ right-associative and
            // allows a signed exponent: 2^3^2 is 2^9 = 512.
            return Accept("^") != null ? Expression.Power(operand, ParseUnary()) : operand;
        }

        private Expression ParsePrimary()
        {
            if (position == tokens.Length)
                throw new FormatException("Unexpected end of expression");
            Token token = tokens[position++];
            if (token.Pattern == "Number")
                return Expression.Constant(double.Parse(token.Value, CultureInfo.InvariantCulture));
            if (token.Value == "(")
                return Expect(")", ParseSum());
            if (token.Pattern != "Identifier")
                throw new FormatException($"Unexpected '{token.Value}'");
            // A bare name is a delegate parameter, or else a public static Math field matched
            // ignoring case (pi gives Math.PI); a parameter wins when both exist.
            if (Accept("(") == null)
            {
                FieldInfo constant = typeof(Math).GetField(token.Value, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                Expression parameter = parameters.FirstOrDefault(p => p.Name == token.Value);
                if (parameter == null && constant == null)
                    throw new FormatException($"Unknown name '{token.Value}'");
                return parameter ?? Expression.Constant(constant.GetValue(null));
            }
            var arguments = new List<Expression>();
            // The do-while demands at least one argument, so an empty call such as f() fails with
            // Unexpected ')'.
            do
                arguments.Add(ParseSum());
            while (Accept(",") != null);
            // Takes the first Math method whose name matches ignoring case and whose parameters
            // are all double and equal in number to the arguments; Convert turns results such as
            // int into double.
            MethodInfo method = typeof(Math).GetMethods().FirstOrDefault(m => m.Name.Equals(token.Value, StringComparison.OrdinalIgnoreCase)
                && m.GetParameters().Length == arguments.Count && m.GetParameters().All(p => p.ParameterType == typeof(double)))
                ?? throw new FormatException($"Unknown function '{token.Value}' of {arguments.Count} arguments");
            return Expect(")", Expression.Convert(Expression.Call(method, arguments), typeof(double)));
        }

        private string Accept(params string[] values)
        {
            // Returns and consumes the next token's text if it is one of values, else returns null
            // without moving, including at end of input.
            return position < tokens.Length && values.Contains(tokens[position].Value) ? tokens[position++].Value : null;
        }

        private Expression Expect(string value, Expression parsed)
        {
            // The parsed argument is evaluated before this runs, so the closing token is checked
            // after its contents.
            return Accept(value) != null ? parsed : throw new FormatException($"Expected '{value}'");
        }
    }
}
