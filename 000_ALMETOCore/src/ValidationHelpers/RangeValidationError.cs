/*
 * Builds an error for a decimal outside its limits, or near the maximum, and keeps the value and
 * the limits readable after the message is fixed.
 */
namespace ValidationHelpers
{
    /// <summary>A value outside its limits, or near the maximum when the level is Warning.</summary>
    public class RangeValidationError : ValidationError
    {
        public RangeValidationError(decimal value, decimal minValue, decimal maxValue, ErrorLevel level)
            : base(BuildMessage(value, minValue, maxValue), level)
        {
            Value = value;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public decimal Value { get; private set; }

        public decimal MinValue { get; private set; }

        public decimal MaxValue { get; private set; }

        private static string BuildMessage(decimal value, decimal minValue, decimal maxValue)
        {
            // Both limits are inclusive: a value of 50 with limits 0..50 is inside and gets the
            // near-maximum text. The level plays no part in the wording.
            if (value < minValue || value > maxValue)
                return string.Format("The value {0} is outside {1}..{2}", value, minValue, maxValue);
            return string.Format("The value {0} is close to the maximum {1}", value, maxValue);
        }
    }
}
