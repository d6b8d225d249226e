namespace ALMETO.Core
{
    /// <summary>
    /// How an injection time is shown: milliseconds, share of the engine cycle, or crank degrees.
    /// </summary>
    public enum TempoInjecaoViewModeOptions
    {
        Time,
        DutyCycle,
        Window
    }
}
