/*
 * Holds an engine speed that raises a change notification when set to a new value, and offers the
 * step sizes and limits that map editors use. The limits run from 0 to 65535, the range of ushort.
 */
using System;

namespace ALMETO.Core
{
    /// <summary>
    /// Engine speed, in rpm: the row axis of the injection maps.
    /// </summary>
    [Serializable]
    public class RPM : ModelBase, IOperable, IEquatable<RPM>
    {
        private decimal _value;

        public decimal Value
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

        public decimal Step { get { return 1; } }

        public decimal MediumStep { get { return 10; } }

        public decimal HighStep { get { return 100; } }

        public decimal Maximo { get { return ushort.MaxValue; } }

        public decimal Minimo { get { return 0; } }

        public bool Equals(RPM other)
        {
            // A null other gives false, because a null decimal? never equals Value.
            return other?.Value == Value;
        }
    }
}
