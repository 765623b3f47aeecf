/*
 * Observable settings object persisted as JSON. Every property setter stores its value and raises
 * PropertyChanged with the property's name, even when the value is unchanged; MainPage refreshes
 * on each such event. The constructor supplies first-run defaults. LoadFrom and SaveTo run
 * DataContractJsonSerializer over a stream that the caller opens and closes.
 */
using System.IO;
using System.ComponentModel;
using System.Runtime.Serialization.Json;
using Mecca.Helpers;

namespace Mecca.Models
{
    // Settings object corresponds to settings.json
    public class MeccaSettings: INotifyPropertyChanged
    {
        bool _isFirstRun;
        bool _useLastGps;
        int _gpsWaitTimeout;
        bool _use24HoursFormat;
        int _alarmMinutes;

        CalculationMethod _calcMethod;
        JuristicMethod _juristicMethod;
        HighLatsCorrection _highLatsCorrection;
        
        /// <summary>
        /// Heading copied from the detector when the app stops and restored into the detector on
        /// start.
        /// </summary>
        double _lastNorthAngle;
        
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsFirstRun
        {
            get { return _isFirstRun; }
            set
            {
                _isFirstRun = value;
                notifyPropertyChanged("IsFirstRun");
            }
        }

        public bool UseLastGps
        {
            get { return _useLastGps; }
            set
            {
                _useLastGps = value;
                notifyPropertyChanged("UseLastGps");
            }
        }

        public int GpsWaitTimeout
        {
            get { return _gpsWaitTimeout; }
            set
            {
                _gpsWaitTimeout = value;
                notifyPropertyChanged("GpsWaitTimeout");
            }
        }

        public bool Use24HoursFormat
        {
            get { return _use24HoursFormat; }
            set
            {
                _use24HoursFormat = value;
                notifyPropertyChanged("Use24HoursFormat");
            }
        }

        public int AlarmMinutes
        {
            get { return _alarmMinutes; }
            set
            {
                _alarmMinutes = value;
                notifyPropertyChanged("AlarmMinutes");
            }
        }

        public CalculationMethod CalculationMethod
        {
            get { return _calcMethod; }
            set
            {
                _calcMethod = value;
                notifyPropertyChanged("CalculationMethod");
            }
        }

        public JuristicMethod JuristicMethod
        {
            get { return _juristicMethod; }
            set
            {
                _juristicMethod = value;
                notifyPropertyChanged("JuristicMethod");
            }
        }

        public HighLatsCorrection HighLatsCorrection
        {
            get { return _highLatsCorrection; }
            set
            {
                _highLatsCorrection = value;
                notifyPropertyChanged("HighLatsCorrection");
            }
        }

        public double LastNorthAngle
        {
            get { return _lastNorthAngle; }
            set
            {
                _lastNorthAngle = value;
                notifyPropertyChanged("LastNorthAngle");
            }
        }

        /// <summary>
        /// Defaults used when no settings file exists: first run flagged, last GPS reused,
        /// GpsWaitTimeout 10, 24-hour clock, AlarmMinutes 10, CICOT calculation, Shafii juristic
        /// method, angle-based high-latitude correction and a north angle of zero.
        /// </summary>
        public MeccaSettings()
        {
            this._isFirstRun = true;
            this._useLastGps = true;
            this._gpsWaitTimeout = 10;
            this._use24HoursFormat = true;
            this._alarmMinutes = 10;
            this._calcMethod = CalculationMethod.CICOT;
            this._juristicMethod = JuristicMethod.Shafii;
            this._highLatsCorrection = HighLatsCorrection.AngleBased;
            this._lastNorthAngle = 0.0;
        }

        /// <summary>
        /// DataContractJsonSerializer creates the object without running the constructor, so
        /// members missing from the JSON keep type defaults, not the constructor's defaults.
        /// </summary>
        public static MeccaSettings LoadFrom(Stream s)
        {
            var json = new DataContractJsonSerializer(typeof(MeccaSettings));
            return (MeccaSettings) json.ReadObject(s);
        }

        /// <summary>
        /// Writes the public read/write properties as JSON at the stream's current position; App
        /// passes a freshly truncated file.
        /// </summary>
        public void SaveTo(Stream s)
        {
            var json = new DataContractJsonSerializer(typeof(MeccaSettings));
            json.WriteObject(s, this);
        }

        /// <summary>
        /// Only handlers attached to this instance are notified, and a freshly loaded object starts
        /// with none.
        /// </summary>
        void notifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
