/*
 * View model holding sample values for date, time-span, number and currency inputs, seeded in the
 * constructor. Setting Start may also move End one day past Start, and it raises change
 * notifications for both.
 */
using System;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;

namespace MOT.ViewModel.Test
{
    /// <summary>
    /// Mo Control Test VM.
    /// </summary>
    public class LoMobiscrollTestVm : XViewModel
    {
        private DateTime? _toDayBegin;
        private DateTime _start;
        private DateTime _end;
        private TimeSpan? _timeSpan;
        private double _decimal;
        private int _timespanMin;
        private string _currency;


        /// <summary>
        /// Constructor.
        /// </summary>
        public LoMobiscrollTestVm()
        {
            ToDayBegin = DateTime.Now.RoundToBeginOfDay();
            TimespanMin = 20;
            // End is not assigned before this line, so any initial End value comes from Start's
            // setter below when Start.Before(End) is false.
            Start = DateTime.Now;
            Decimal = 1.23;
            // Currency is kept as a string, not a number, so "0.00" is stored as text.
            Currency = "0.00";
        }

        /// <summary>
        /// Today begin date.
        /// </summary>
        public DateTime? ToDayBegin { get => _toDayBegin; set => SetProperty(ref _toDayBegin, value); }
        /// <summary>
        /// Start date.
        /// </summary>
        public DateTime Start { 
            get => _start;
            set
            { 
                _start = value;
                // If Start.Before(End) is false, End is pushed to one day after the new Start. For
                // example, a Start of 10:00 gives an End of 10:00 the next day.
                if (!_start.Before(End))
                {
                    End = Start.AddDays(1);
                    OnPropertyChanged(nameof(End));
                }
                OnPropertyChanged();
            } 
        }

        /// <summary>
        /// End date.
        /// </summary>
        public DateTime End { get => _end; set {
                // Setting End directly does not compare it with Start, so only Start's setter
                // moves End.
                _end = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Timespan.
        /// </summary>
        public TimeSpan? Timespan { get => _timeSpan; set => SetProperty(ref _timeSpan, value); }
        /// <summary>
        /// Decimal.
        /// </summary>
        public double Decimal { get => _decimal; set => SetProperty(ref _decimal, value); }
        /// <summary>
        /// Timspan minutes count;
        /// </summary>
        public int TimespanMin { get => _timespanMin; set => SetProperty(ref _timespanMin, value); }
        /// <summary>
        /// Currency
        /// </summary>
        public string Currency { get => _currency; set => SetProperty(ref _currency, value); }
    }
}
