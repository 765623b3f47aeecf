/*
 * Fakes a detector with two thread-pool timers. The first fires once after 2 seconds to publish a
 * fixed position and mark it available. The second starts after 1 second and adds 45 degrees to
 * MeccaAngle every second. Both callbacks go through the dispatcher captured in the constructor,
 * so every event is raised on the UI thread.
 */
namespace Mecca.Models
{
    using System;
    using System.Device.Location;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    public class MockDetector : DetectorBase, IDisposable
    {
        public const int GpsWaitTime = 2000;
        public const int CompassWaitTime = 1000;
        public const int CompassUpdateInterval = 1000;

        private Timer _gpsTimer;
        private Timer _compassTimer;
        private Dispatcher _dispatcher;

        public MockDetector()
        {
            this._dispatcher = Deployment.Current.Dispatcher;

            this.PositionAvailable = false;
            this.Position = null;
            this.MeccaAngle = 45;
            this.NorthAngle = 0;
        }

        protected override void StartCore()
        {
            this._gpsTimer = new Timer(this.gpsTimerTick, null, GpsWaitTime, Timeout.Infinite);
            this._compassTimer = new Timer(this.compassTimerTick, null, CompassWaitTime, CompassUpdateInterval);
        }

        private void gpsTimerTick(object state)
        {
            this._dispatcher.BeginInvoke(() =>
                {
                    this.Position = new GeoCoordinate(13, 100);
                    this.PositionAvailable = true;
                });
        }

        private void compassTimerTick(object state)
        {
            this._dispatcher.BeginInvoke(() =>
                {
                    // Steps through 45, 90, … 315, 0 and repeats; while NorthAngle stays 0, only
                    // the 0 step is targeted, one tick in eight.
                    this.MeccaAngle = (this.MeccaAngle + 45) % 360;
                });
        }

        public void Dispose()
        {
            // The null checks cover Dispose being called before Start has created the timers.
            if (this._gpsTimer != null)
                this._gpsTimer.Dispose();
            if (this._compassTimer != null)
                this._compassTimer.Dispose();
        }
    }
}
