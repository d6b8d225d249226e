namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
    /// <summary>
    /// Represents the zoom options.
    /// </summary>
    public enum ZoomMode
    {
        /// <summary>
        /// Both equals 3, which is Horizontal | Vertical, so HasFlag checks on either axis hold for
        /// Both.
        /// </summary>
        None = 0,
        Horizontal,
        Vertical,
        Both
    }
}
