namespace ALMETO.Infrastructure.ViewModels
{
    /// <summary>
    /// An item a grid can select.
    /// </summary>
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
