/*
 * Wraps an ICanal as a DynamicDataDisplay point source. It re-raises the canal's collection
 * changes as DataChanged and lets subclasses decide how samples become points by supplying the
 * enumerator.
 */
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.Specialized;
using System.Windows;

namespace Almeto.Wpf.Graph.DynamicDataDisplay.Adapters
{
    public abstract class ICanalToIPointDataSourceAdapter : IPointDataSource
    {
        private readonly ICanal _adaptee;

        public ICanalToIPointDataSourceAdapter(ICanal adaptee)
        {
            _adaptee = adaptee;
            // This subscription is made once and lasts for the adapter's lifetime. A null adaptee
            // throws here.
            this._adaptee.CollectionChanged += this.OnAdapteeCollectionChanged;
        }

        protected abstract IPointEnumeratorAdapter CreateIPointEnumerator(ICanal canal);

        #region IPointDataSource Implementation

        public event EventHandler DataChanged;

        /// <summary>
        /// The context is not used. Each call builds a new, independent enumerator over the same
        /// canal.
        /// </summary>
        public IPointEnumerator GetEnumerator(DependencyObject context)
        {
            return this.CreateIPointEnumerator(this._adaptee);
        }

        #endregion

        #region Event Handlers

        protected void RaiseDataChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Private Methods

        private void OnAdapteeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RaiseDataChanged();
        }

        #endregion
    }
}
