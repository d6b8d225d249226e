namespace ALMETO.Infrastructure.ViewModels
{
    /// <summary>
    /// What SetValueCommand applies: a value, or a prompt pre-filled with it when OpenDialog is set.
    /// </summary>
    public class SetValueCommandParameter
    {
        public SetValueCommandParameter(bool openDialog)
        {
            OpenDialog = openDialog;
        }

        public bool OpenDialog { get; set; }

        public decimal? Value { get; set; }
    }
}
