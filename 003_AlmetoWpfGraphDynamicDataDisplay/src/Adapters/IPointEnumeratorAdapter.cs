/*
 * Base point enumerator over a canal's ISensorData sequence. X comes from each sample's Instante,
 * and subclasses supply Y through GetCurrentYValue.
 */
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Almeto.Wpf.Graph.DynamicDataDisplay.Adapters
{
    public abstract class IPointEnumeratorAdapter : IPointEnumerator, IDisposable
    {
        private readonly ICanal _canal;

        public IPointEnumeratorAdapter(ICanal canal)
        {
            this._canal = canal;

            // The underlying enumerator is taken once, so each adapter instance makes a single
            // pass over the canal.
            this.BaseEnumerator = canal.GetEnumerator();
        }

        protected IEnumerator<ISensorData> BaseEnumerator { get; set; }

        protected abstract double GetCurrentYValue();

        #region IPointEnumerator Implementation

        public void ApplyMappings(DependencyObject target)
        {
        }
        
        /// <summary>
        /// Reads BaseEnumerator.Current, so the point is only meaningful after MoveNext has
        /// returned true.
        /// </summary>
        public void GetCurrent(ref Point p)
        {
            p.X = BaseEnumerator.Current.Instante;
            p.Y = GetCurrentYValue();
        }
        
        public bool MoveNext()
        {
            return this.BaseEnumerator.MoveNext();
        }

        #endregion
        
        #region IDisposable Implementation

        public void Dispose()
        {
            this.BaseEnumerator.Dispose();
        }

        #endregion
    }
}
