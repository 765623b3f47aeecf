/*
 * Tracks the next prayer time from the calendar and publishes a countdown for data binding. Reset
 * asks the calendar for the next time after now and rearms a thread-pool timer. Ticks are posted
 * to the UI dispatcher, where each one either resets again once the time has passed or updates the
 * seconds left and whether under an hour remains. Start guards Reset so it runs only once, while
 * Reset itself may be called again at any moment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;
using System.Device.Location;

namespace Mecca.Models
{        
    /// <summary>
    /// Pairs a prayer name with its time; equality compares both fields, and the hash XORs both
    /// hashes so it stays consistent with that equality.
    /// </summary>
    public struct PrayTime
    {
        public PrayTimeName Name { get; private set; }        
        public DateTime Time { get; private set; }
        
        public PrayTime(PrayTimeName name, DateTime time)
            : this()
        {
            this.Name = name;
            this.Time = time;
        }

        public override string ToString()
        {
            return Name.ToString() + " : " + Time.TimeOfDay;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode() ^ Time.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is PrayTime)) return false;

            var another = (PrayTime)obj;
            return this.Name == another.Name && this.Time == another.Time;
        }
    }
        
    // UIThread-dependent (needs Dispatcher)
    public class MeccaAlarmManager : IAlarmManager, INotifyPropertyChanged
    {
        public const int NearSecondsThreshold = 3600;
        public const int UpdateInterval = 60000;

        bool _isNear;
        int _secondsLeft;
                        
        IPrayCalendar _calendar;
        PrayTime _next;                                
        Dispatcher _dispatcher;
        Timer _timer;

        bool _started;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises change notifications for both NextPrayTime and NextPrayTimeName.
        /// </summary>
        public PrayTime NextPrayTime
        {
            get { return _next; }
            private set
            {
                _next = value;
                notifyPropertyChanged("NextPrayTime");
                notifyPropertyChanged("NextPrayTimeName");
            }
        }

        public bool IsNearNextPrayTime
        {
            get { return _isNear; }
            private set
            {
                _isNear = value;
                notifyPropertyChanged("IsNearNextPrayTime");
            }
        }

        public int SecondsUntilNextPrayTime
        {
            get { return _secondsLeft; }
            private set
            {
                _secondsLeft = value;
                notifyPropertyChanged("SecondsUntilNextPrayTime");
            }
        }

        public bool HasStarted
        {
            get { return _started; }
            set
            {
                _started = value;
                notifyPropertyChanged("HasStarted");
            }
        }

        public MeccaAlarmManager(IPrayCalendar calendar)
        {
            this._calendar = Helpers.Check.NotNull(calendar);
            // Timer callbacks run on thread-pool threads, so ticks are posted through this
            // dispatcher to update bindable properties on the UI thread.
            this._dispatcher = Deployment.Current.Dispatcher;
            
            this._isNear = false; 
            // Int32.MaxValue stands for no countdown computed yet.
            this._secondsLeft = Int32.MaxValue;
            _started = false;
        }

        public void Start()
        {
            if (HasStarted) return;
            HasStarted = true;
            this.Reset();
        }

        public void Reset()
        {
            // Clears the countdown so bindings show no value until the timer's first tick
            // recomputes it.
            IsNearNextPrayTime = false;
            SecondsUntilNextPrayTime = Int32.MaxValue;
            NextPrayTime = _calendar.GetNextTime(DateTime.Now);
            
            resetTimer();
        }

        void resetTimer()
        {
            // DueTime arg of System.Threading.Timer
            // http://stackoverflow.com/questions/3561935/how-to-dispose-timer

            if (_timer != null) _timer.Dispose();

            // The previous timer is disposed first so only one keeps ticking. diff is the seconds
            // until the next time: under an hour, ticks start at once and repeat every minute;
            // otherwise the first tick waits until one hour before. Example: 5400 seconds away
            // gives (5400 - 3600) * 1000 = 1,800,000 ms of delay.
            var diff = (_next.Time - DateTime.Now).TotalSeconds;

            if (diff < NearSecondsThreshold)
            {
                _timer = new Timer(timerTick, null, 0, UpdateInterval);
            }
            else
            {
                diff -= NearSecondsThreshold;
                diff *= 1000;
                _timer = new Timer(timerTick, null, (int)diff, UpdateInterval);
            }            
        }

        void timerTick(object state)
        {
            _dispatcher.BeginInvoke(timerTickCore);            
        }

        void timerTickCore()
        {
            DateTime now = DateTime.Now;

            // Once the time has passed, Reset fetches the following time and rearms the timer, so
            // the countdown rolls over by itself.
            if (now > _next.Time)
            {
                // time up.
                this.Reset();
                return;
            }

            // not time up yet.
            int secondsToGo = (int)(_next.Time - now).TotalSeconds;
            
            // The remaining time is truncated to whole seconds; at 3599 seconds left,
            // IsNearNextPrayTime becomes true.
            SecondsUntilNextPrayTime = secondsToGo; // "now" is earlier
            IsNearNextPrayTime = secondsToGo < NearSecondsThreshold;
        }

        void notifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
