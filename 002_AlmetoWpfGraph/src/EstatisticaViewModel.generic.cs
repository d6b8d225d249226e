using System;

namespace Almeto.Wpf.Graph
{
    /// <summary>
    /// View Model que expõe Estatísticas do Canal e gerencia as Updates
    /// </summary>
    /// <typeparam name="TEstatType">Tipo da Estatística</typeparam>
    public abstract class EstatisticaViewModel<TEstatType> : EstatisticaViewModel
    {
        public new TEstatType Value
        {
            get
            {
                // A stored value of another type, or null, reads as default(TEstatType).
                return base.Value is TEstatType ? (TEstatType)base.Value : default(TEstatType);
            }
            set
            {
                base.Value = value;
            }
        }


        /// <summary>
        /// Any exception from the calculation turns into a null Value, so an empty or invalid
        /// channel shows nothing instead of throwing.
        /// </summary>
        protected override object Calculate()
        {
            try
            {
                return this.CalculateGeneric();
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected abstract TEstatType CalculateGeneric();
    }
}
