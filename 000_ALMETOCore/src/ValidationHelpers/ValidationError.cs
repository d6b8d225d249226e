/*
 * Pairs a message with its level, both set only by the constructor. ToString returns the message,
 * so anything that displays the object shows that text.
 */
namespace ValidationHelpers
{
    /// <summary>A validation message with its level.</summary>
    public class ValidationError
    {
        public ValidationError(string message, ErrorLevel level)
        {
            Message = message;
            Level = level;
        }

        public string Message { get; private set; }

        public ErrorLevel Level { get; private set; }

        public override string ToString()
        {
            return Message;
        }
    }
}
