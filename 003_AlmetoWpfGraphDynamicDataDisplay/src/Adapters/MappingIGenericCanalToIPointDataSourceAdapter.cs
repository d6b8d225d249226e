/*
 * Point source that stores a Y-mapping function and passes it, with the canal, to a new mapping
 * enumerator each time one is requested.
 */
using System;

namespace Almeto.Wpf.Graph.DynamicDataDisplay.Adapters
{
    public class MappingIGenericCanalToIPointDataSourceAdapter<TSensorData> : ICanalToIPointDataSourceAdapter
    {
        Func<TSensorData, double> _yValueMapping;

        public MappingIGenericCanalToIPointDataSourceAdapter(ICanal canal, Func<TSensorData, double> yValueMapping)
            : base(canal)
        {
            _yValueMapping = yValueMapping;
        }

        protected override IPointEnumeratorAdapter CreateIPointEnumerator(ICanal canal)
        {
            return this.CreateMappingIPointEnumerator(canal, this._yValueMapping);
        }

        /// <summary>
        /// This is virtual so a subclass can return a different enumerator while reusing the stored
        /// mapping. The scaled source overrides it this way.
        /// </summary>
        protected virtual IPointEnumeratorAdapter CreateMappingIPointEnumerator(ICanal canal, Func<TSensorData, double> yValueMapping)
        {
            return new MappingGenericCanalToIPointEnumeratorAdapter<TSensorData>(canal, yValueMapping);
        }
    }
}
