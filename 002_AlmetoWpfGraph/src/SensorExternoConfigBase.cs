/*
 * Base for external sensor configurations. It fixes the unit given at construction and leaves the
 * conversion from a raw unsigned reading to a value to each subclass. Subclasses call
 * RaiseInvalidateNeeded when their conversion settings change, so holders of converted data know
 * to recompute it.
 */
using Almeto.Mvvm;
using System;

namespace Almeto.Wpf.Graph
{
    public abstract class SensorExternoConfigBase : ISensorExternoConfig
    {
        #region Controle

        public SensorExternoConfigBase(string unidade)
        {
            this.Unidade = unidade;
        }

        

        #endregion

        #region Unidade

        public string Unidade { get; private set; }
        #endregion

        #region InvalidateNeeded

        public event EventHandler InvalidateNeeded;

        protected void RaiseInvalidateNeeded()
        {
            // Skips raising when no handler is attached.
            if (this.InvalidateNeeded != null)
            {
                this.InvalidateNeeded(this, EventArgs.Empty);
            }
        }
        #endregion


        /// <summary>
        /// Each sensor type defines its own scale, e.g. tenths or hundredths of a unit per count.
        /// </summary>
        public abstract double ConvertValue(ushort value);
    }
}
