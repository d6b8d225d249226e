/*
 * Mutable, change-notifying decimal interval used as the graph's visible window. A new Range
 * defaults to Start 0 and End 1.
 */
using System;
using Almeto.Mvvm;

namespace Almeto.Wpf.Graph
{
    public class Range : PropertyNotificationObject
    {
        public Range()
        {
        }

        public Range(decimal start, decimal end)
        {
            Start = start;
            End = end;
        }

        decimal _start;
        public decimal Start
        {
            get
            {
                return _start;
            }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _start, value);
            }
        }

        decimal _end = 1.0M;
        public decimal End
        {
            get
            {
                return _end;
            }
            set
            {
                PropertyNotifier.SetAndRaiseIfNecessary(ref _end, value);
            }
        }

        public Range TranslatedCopy(decimal t)
        {
            // Subtracts t from both ends, so a positive t moves the interval left: 2 to 5 with t =
            // 1 gives 1 to 4. The original Range is left unchanged.
            return new Range(Start - t, End - t);
        }

        public decimal Center ()
        {
            // The midpoint: 2 to 5 gives 3.5.
            return (Start + End) / 2;
        }
    }
}
