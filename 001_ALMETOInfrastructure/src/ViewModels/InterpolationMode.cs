namespace ALMETO.Infrastructure.ViewModels
{
    /// <summary>
    /// How a map selection is interpolated: across rows and columns, along a row, or down a column.
    /// </summary>
    public enum InterpolationMode
    {
        None,
        Bidimensional,
        UnidimensionalHorizontal,
        UnidimensionalVertical
    }
}
