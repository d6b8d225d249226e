namespace ValidationHelpers
{
    /// <summary>How serious a validation error is.</summary>
    public enum ErrorLevel
    {
        Warning,
        Error
    }
}
