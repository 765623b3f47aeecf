// Stand-in for the Windows Phone 7 platform: System.Device.Location, the phone's GPS. The host
// (or a test) reports fixes and switches location off; started watchers raise the events that a
// phone's watcher raises.
namespace System.Device.Location
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;

    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }

    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate(double.NaN, double.NaN);

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T position)
        {
            Location = position;
        }

        public T Location { get; set; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status)
        {
            Status = status;
        }

        public GeoPositionStatus Status { get; private set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoCoordinateWatcher
    {
        private static readonly List<GeoCoordinateWatcher> _started = new List<GeoCoordinateWatcher>();
        private static GeoPosition<GeoCoordinate> _lastFix = new GeoPosition<GeoCoordinate>(GeoCoordinate.Unknown);
        private static bool _switchedOff;

        public GeoCoordinateWatcher()
        {
            Status = GeoPositionStatus.NoData;
            Position = new GeoPosition<GeoCoordinate>(GeoCoordinate.Unknown);
        }

        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public GeoPositionStatus Status { get; private set; }

        /// <summary>Unknown until a fix comes; the phone's last fix once location is off.</summary>
        public GeoPosition<GeoCoordinate> Position { get; private set; }

        /// <summary>The GPS answers a moment later, on the UI thread.</summary>
        public void Start()
        {
            _started.Add(this);
            Task.Delay(50).ContinueWith(_ => Deployment.Current.Dispatcher.BeginInvoke(
                () => setStatus(_switchedOff ? GeoPositionStatus.Disabled : GeoPositionStatus.Initializing)));
        }

        /// <summary>A GPS fix: location is on, the status turns Ready, then the position changes.</summary>
        internal static void ReportFix(double latitude, double longitude)
        {
            _switchedOff = false;
            _lastFix = new GeoPosition<GeoCoordinate>(new GeoCoordinate(latitude, longitude));
            foreach (var watcher in _started)
            {
                watcher.Position = _lastFix;
                // StatusChanged with Ready is raised on every fix, even when the status is already
                // Ready, while the phone's watcher raises StatusChanged only when the status
                // changes.
                watcher.setStatus(GeoPositionStatus.Ready);
                if (watcher.PositionChanged != null) watcher.PositionChanged(watcher, new GeoPositionChangedEventArgs<GeoCoordinate>(_lastFix));
            }
        }

        internal static void SwitchOff()
        {
            _switchedOff = true;
            foreach (var watcher in _started)
            {
                watcher.setStatus(GeoPositionStatus.Disabled);
            }
        }

        private void setStatus(GeoPositionStatus status)
        {
            if (status == GeoPositionStatus.Disabled) Position = _lastFix;
            Status = status;
            if (StatusChanged != null) StatusChanged(this, new GeoPositionStatusChangedEventArgs(status));
        }
    }
}
