/*
 * Holds a detector's state (position, whether it is available, and the two angles MeccaAngle and
 * NorthAngle) and publishes every change. Each setter stores its value, raises PropertyChanged,
 * then raises its own plain event. Setting either angle also recomputes IsMeccaTargeted, which
 * raises MeccaTargeted or MeccaMissed. Derived classes supply StartCore and feed the protected
 * setters, and can use CalculateQibla to turn a position into a bearing.
 */
namespace Mecca.Models
{
    using System;
    using System.ComponentModel;
    using System.Device.Location;
    using Mecca.Helpers;

    public abstract class DetectorBase : IMeccaDetector, INotifyPropertyChanged
    {
        // 10 degree error is allowed above or below Mecca's angle to North.
        public const double AngleErrorThreshold = 10;

        // The Masjid Ul-Haram's latitude and longitude.
        public const double MeccaLatitude = 21.4225;
        public const double MeccaLongitude = 39.8261;

        // Bangkok, Siam's latitude and longitue.
        public const double BangkokLatitude = 13.916667;
        public const double BangkokLongitude = 100.616667;

        /// <summary>
        /// Explicit delegate fields back the events so that notify can be handed whichever handler
        /// the IsMeccaTargeted setter picks at run time.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedEvent;
        private EventHandler meccaTargetedEvent;
        private EventHandler meccaMissedEvent;
        private EventHandler meccaAngleUpdatedEvent;
        private EventHandler positionChangedEvent;
        private EventHandler positionAvailabilityChangedEvent;

        private bool _isMeccaTargeted;
        private double _meccaAngle;
        private double _northAngle;
        private GeoCoordinate _position;
        private bool _positionAvailable;
        private bool _started;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChangedEvent += value; }
            remove { this.propertyChangedEvent -= value; }
        }

        public event EventHandler MeccaTargeted
        {
            add { this.meccaTargetedEvent += value; }
            remove { this.meccaTargetedEvent -= value; }
        }

        public event EventHandler MeccaMissed
        {
            add { this.meccaMissedEvent += value; }
            remove { this.meccaMissedEvent -= value; }
        }

        public event EventHandler MeccaAngleUpdated
        {
            add { this.meccaAngleUpdatedEvent += value; }
            remove { this.meccaAngleUpdatedEvent -= value; }
        }

        public event EventHandler PositionChanged
        {
            add { this.positionChangedEvent += value; }
            remove { this.positionChangedEvent -= value; }
        }

        public event EventHandler PositionAvailabilityChanged
        {
            add { this.positionAvailabilityChangedEvent += value; }
            remove { this.positionAvailabilityChangedEvent -= value; }
        }

        public bool IsMeccaTargeted
        {
            get { return this._isMeccaTargeted; }
            // Runs on every recomputation, not only on a change, so MeccaTargeted fires again on
            // each angle update while the angles stay in range, and MeccaMissed likewise while
            // they stay out.
            private set
            {
                this._isMeccaTargeted = value;
                this.notifyPropertyChanged("IsMeccaTargeted");
                this.notify(value ? this.meccaTargetedEvent : this.meccaMissedEvent);
            }
        }

        public double MeccaAngle
        {
            get { return this._meccaAngle; }
            // PropertyChanged and MeccaAngleUpdated fire before IsMeccaTargeted is recomputed, so
            // their handlers still read the previous IsMeccaTargeted.
            protected set
            {
                this._meccaAngle = value;
                this.notifyPropertyChanged("MeccaAngle");
                this.notify(this.meccaAngleUpdatedEvent);
                this.updateMeccaTargeted();
            }
        }

        public double NorthAngle
        {
            get { return this._northAngle; }
            set
            {
                this._northAngle = value;
                this.notifyPropertyChanged("NorthAngle");
                // The comparison takes the difference modulo 360, so both must be in degrees. For
                // example, 355 and 5 are 10 apart, and 241 and -119 point the same way.
                this.updateMeccaTargeted();
            }
        }

        public GeoCoordinate Position
        {
            get { return this._position; }
            protected set
            {
                this._position = value;
                this.notifyPropertyChanged("Position");
                this.notify(this.positionChangedEvent);
            }
        }

        public bool PositionAvailable
        {
            get { return this._positionAvailable; }
            protected set
            {
                this._positionAvailable = value;
                this.notifyPropertyChanged("PositionAvailable");
                this.notify(this.positionAvailabilityChangedEvent);
            }
        }

        public bool HasStarted
        {
            get { return this._started; }
            set
            {
                this._started = value;
                this.notifyPropertyChanged("HasStarted");
            }
        }

        /// <summary>
        /// HasStarted is set only after StartCore returns, so an exception from StartCore leaves it
        /// false.
        /// </summary>
        public void Start()
        {
            this.StartCore();
            this.HasStarted = true;
        }

        protected abstract void StartCore();

        /// <summary>
        /// Calculates the Qiblat angle relative to North using the given latitude and longitude.
        /// </summary>
        /// <param name="latitude">Distance North or South of the Equator in degrees.</param>
        /// <param name="longitude">Distance East or West of the Prime Meridian in degrees.</param>
        /// <returns>Angle to North in radians.</returns>
        protected double CalculateQibla(double latitude, double longitude)
        {
            // Computes atan2(sin Δλ, cos φ1·tan φ2 − sin φ1·cos Δλ), with Δλ the given longitude
            // minus Mecca's, φ1 the given latitude and φ2 Mecca's latitude.
            double longDif = Util.ToRadian(longitude - MeccaLongitude);
            double lat1 = Util.ToRadian(latitude);
            double lat2 = Util.ToRadian(MeccaLatitude);

            var y = Math.Sin(longDif);
            var x = (Math.Cos(lat1) * Math.Tan(lat2)) - (Math.Sin(lat1) * Math.Cos(longDif));

            // The result lies in -π..π radians, so a caller must convert it to degrees before
            // storing it in MeccaAngle. For latitude 0 at Mecca's longitude, y is 0 and x is
            // tan(21.4225°) > 0, giving 0, which is due north.
            return Math.Atan2(y, x);
        }

        private void updateMeccaTargeted()
        {
            // Math.Abs before % keeps the value in 0..360 whatever the signs, and the window is
            // the 10 degrees either side of zero on the circle. For example, 358 and 3 give 355,
            // above 350, so the result is targeted; 45 and 0 give 45, so it is missed.
            var difference = Math.Abs(this.MeccaAngle - this.NorthAngle) % 360;
            this.IsMeccaTargeted = difference < AngleErrorThreshold || difference > 360 - AngleErrorThreshold;
        }

        private void notifyPropertyChanged(string prop)
        {
            if (this.propertyChangedEvent != null)
                this.propertyChangedEvent(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Because the delegate comes in as a parameter, the null check and the call use the same
        /// instance; a null handler has no subscribers and is skipped.
        /// </summary>
        private void notify(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
