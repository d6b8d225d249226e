using ALMETO.Infrastructure.InteractionRequests;

namespace ALMETO.Infrastructure.ViewModels
{
    /// <summary>
    /// Pop-up that asks for a number; a cancel clears Value, so nothing is applied.
    /// </summary>
    public class NumberInputViewModel : ConfirmationPopupWindowNotication
    {
        private decimal? _value;

        public decimal? Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                    return;
                _value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        protected override void OnCancel()
        {
            base.OnCancel();
            Value = null;
        }
    }
}
