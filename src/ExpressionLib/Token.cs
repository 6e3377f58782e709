/*
 * Pairs matched text with the name of its matching regex group.
 */
namespace ExpressionLib
{
    public record Token(string Value, string Pattern)
    {
        public bool IsWhiteSpace() => Pattern == "WhiteSpace";

        public bool IsComment() => Pattern == "Comment";
    }
}
