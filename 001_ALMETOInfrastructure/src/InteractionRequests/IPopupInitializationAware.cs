namespace ALMETO.Infrastructure.InteractionRequests
{
    /// <summary>
    /// A notification that may decline to open, and is told when its window opens and closes.
    /// </summary>
    public interface IPopupInitializationAware
    {
        bool ShouldInitialize(bool isModal);

        void OnInitialized();

        void OnFinished();
    }
}
