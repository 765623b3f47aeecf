using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Runtime.CompilerServices;
using Mecca.Helpers;

namespace Mecca.Models
{
    /// <summary>Implements pray times' calendar.</summary>
    public class MeccaPrayCalendar : IPrayCalendar
    {
        /// <summary>
        /// Each row holds seven values. Index 0 is the Fajr angle. Index 1 picks the Maghrib mode:
        /// 0 means index 2 is an angle, 1 means index 2 is minutes after sunset. Index 3 picks the
        /// Isha mode: 0 means index 4 is an angle, 1 means index 4 is minutes after Maghrib. Index
        /// 5 holds minutes added to Dhuhr and index 6 minutes added to Fajr.
        /// </summary>
        private static readonly IDictionary<CalculationMethod, double[]> _methodParamsLookup;
        private double _timeZone;
        private double _latitude;
        private double _longitude;
        private double _julianDate;
        private double[] _methodParams;
        private double _dhuhrMinutes;
        private double _minFromFajr;
        private int _asrStep;
        private HighLatsCorrection _highLatsCorrection;
        private GeoCoordinate _location;

        /// <summary>Initializes static members of the MeccaPrayCalendar class.</summary>
        static MeccaPrayCalendar()
        {
            var lookup = new Dictionary<CalculationMethod, double[]>();

            // Ithna-Ashari
            lookup.Add(
                CalculationMethod.SIA,
                new[] { 16d, 0d, 4d, 0d, 14d, 0d, 0d });

            // Karachi
            lookup.Add(
                CalculationMethod.KUIS,
                new[] { 18d, 1d, 0d, 0d, 18d, 0d, 0d });

            // North America
            lookup.Add(
                CalculationMethod.ISNA,
                new[] { 15d, 1d, 0d, 0d, 15d, 0d, 0d });

            // Muslim World League
            lookup.Add(
                CalculationMethod.MWL,
                new[] { 18d, 1d, 0d, 0d, 17d, 0d, 0d });

            // Umm al-Qura
            lookup.Add(
                CalculationMethod.MUQ,
                new[] { 18.5, 1d, 0d, 1d, 90d, 0d, 0d });

            // Egypt Authority of Surveys
            lookup.Add(
                CalculationMethod.EGAS,
                new[] { 19.5, 1d, 0d, 0d, 17.5, 0d, 0d });

            // CICOT (France)
            lookup.Add(
                CalculationMethod.CICOT,
                new[] { 18d, 1d, 0d, 0d, 18d, 0d, -7d });

            // These arrays are shared by every calendar instance through _methodParams, so nothing
            // may write into them.
            _methodParamsLookup = lookup;
        }

        /// <summary>Gets or sets the location.</summary>
        public GeoCoordinate Location
        {
            get
            {
                return _location;
            }

            set
            {
                _location = checkLocation(value);
            }
        }

        /// <summary>Gets the prayer settings.</summary>
        public MeccaSettings Settings { get; private set; }
        
        /// <summary>Initializes a new instance of the MeccaPrayCalendar class.</summary>
        /// <param name="settings">The MECCA settings.</param>
        public MeccaPrayCalendar(MeccaSettings settings)
        {
            Settings = Check.NotNull(settings);
            // Any settings change re-reads every parameter, not just the one that changed. The
            // handler keeps this calendar alive as long as the settings object is.
            Settings.PropertyChanged += (sender, e) => prayTimeInit(Settings);
            // Must run before any time is computed, because the calculation reads _methodParams
            // and _asrStep.
            prayTimeInit(settings);
        }

        /// <summary>Gets the pray time that is nearby to the given date.</summary>
        /// <param name="refDate">The reference date.</param>
        /// <returns>A PrayTime that represents the correlated pray time.</returns>
        public PrayTime GetNextTime(DateTime refDate)
        {
            // Strictly later, so a prayer falling exactly at refDate is skipped. The sequence is
            // endless, so First only stops on a match.
            return AllTimes(refDate).First(t => t.Time > refDate);
        }

        /// <summary>Gets all pray times starting at the given date.</summary>
        /// <param name="refDate">The reference date.</param>
        /// <returns>A sequence of PrayTime that represents the correlated pray time.</returns>
        public IEnumerable<PrayTime> AllTimes(DateTime refDate)
        {
            // The body is an iterator, so this check runs only when enumeration starts, not when
            // AllTimes is called.
            ensureLocation();
            DateTime date = refDate.Date;
            // Endless sequence: callers must bound it, for example with First or Take.
            for (;; date = date.AddDays(1).Date)
            {
                // Indexes are 0 Fajr, 1 Sunrise, 2 Dhuhr, 3 Asr, 4 Sunset, 5 Maghrib, 6 Isha, in
                // hours of the day.
                var times = getDatePrayerTimes(date.Year, date.Month, date.Day, Location.Latitude, Location.Longitude);
                for (int i = 0; i < 7; i++)
                {
                    // 1/60/2 hours is 30 seconds. fixHour keeps the result in [0, 24).
                    times[i] = fixHour(times[i] + (1 / 60d / 2)); // add 30 sec (approximation)
                }

                var timeSpans = new TimeSpan[times.Length];
                for (int i = 0; i < 7; i++)
                {
                    timeSpans[i] = TimeSpan.FromHours(times[i]);
                }

                yield return new PrayTime(PrayTimeName.Fajr, date + timeSpans[0]);
                yield return new PrayTime(PrayTimeName.Shuroq, date + timeSpans[1]);
                yield return new PrayTime(PrayTimeName.Dhuhr, date + timeSpans[2]);
                yield return new PrayTime(PrayTimeName.Asr, date + timeSpans[3]);
                // Index 4 (sunset) is never yielded. Every date yields exactly six times in this
                // order, which AllSchedules relies on.
                yield return new PrayTime(PrayTimeName.Maghrib, date + timeSpans[5]);
                yield return new PrayTime(PrayTimeName.Isha, date + timeSpans[6]);
            }
        }

        /// <summary>Gets the pray schedule that is nearby to the given date.</summary>
        /// <param name="refDate">The reference date.</param>
        /// <returns>A PraySchedule.</returns>
        public PraySchedule GetNextSchedule(DateTime refDate)
        {
            return AllSchedules(refDate).First();
        }

        /// <summary>Gets all pray schedules with the reference date as the first date.</summary>
        /// <param name="refDate">The reference date.</param>
        /// <returns>A sequence of PraySchedule.</returns>
        public IEnumerable<PraySchedule> AllSchedules(DateTime refDate)
        {
            // n % 6 is the position within the day, valid only because AllTimes yields six times
            // per date in fixed order.
            return AllTimes(refDate)
                .Select((t, n) => new { Date = t.Time.Date, Index = n % 6, Pray = t })
                .TakeEvery(6)
                .Select(g =>
                {
                    var times = g.OrderBy(gi => gi.Index).Select(gi => gi.Pray).ToArray();
                    // The schedule's date comes from Fajr, which is always on the loop date
                    // because times lie in [0, 24).
                    return new PraySchedule(times[0].Time.Date, times);
                });
        }

        private GeoCoordinate checkLocation(GeoCoordinate loc)
        {
            var checkedLoc = Check.NotNull(loc);
            // GeoCoordinate.Unknown has NaN coordinates, so it is rejected here.
            bool cond = !double.IsNaN(loc.Latitude) && !double.IsNaN(loc.Longitude);
            return Check.Satisfy(checkedLoc, cond, () => new ArgumentException("Invalid location."));
        }

        private void ensureLocation()
        {
            Check.Satisfy(
                Location,
                Location != null && !double.IsNaN(Location.Latitude) && !double.IsNaN(Location.Longitude),
                () => new InvalidOperationException("No location set."));
        }

        private void prayTimeInit(MeccaSettings settings)
        {
            _methodParams = _methodParamsLookup[settings.CalculationMethod];

            // The shadow-length factor for Asr: the shadow equals step times the object's height
            // plus the noon shadow.
            _asrStep = (settings.JuristicMethod == JuristicMethod.Shafii) ? 1 : 2;
            _highLatsCorrection = settings.HighLatsCorrection;

            _dhuhrMinutes = _methodParams[5];
            _minFromFajr = _methodParams[6];
        }

        private double[] getDatePrayerTimes(int year, int month, int day, double latitude, double longitude)
        {
            // sets some variables to be more convinient for the calculation methods below
            _latitude = latitude;
            _longitude = longitude;
            // Uses the phone's UTC offset at noon of the date computed, so a date past a
            // daylight-saving change gets its own offset.
            _timeZone = effectiveTimeZone(new DateTime(year, month, day, 12, 0, 0));
            // longitude / 360 days shifts the date by local solar time. For example, 45°E gives
            // 0.125 days, which is 3 hours.
            _julianDate = julianDate(year, month, day) - longitude / (24d * 15);

            return computeDayTimes();
        }

        private double[] computeDayTimes()
        {
            // Initial guesses in hours. One pass of computeTimes evaluates the sun at these
            // fractions of the day.
            double[] schedule = new double[] { 5, 6, 12, 13, 18, 18, 18 }; // init times
            schedule = computeTimes(schedule);
            schedule = adjustTimes(schedule);
            return schedule;
        }

        private double[] computeTimes(double[] sched)
        {
            // dayPortion divides the array in place by 24.
            double[] t = dayPortion(sched);
            var r = new
            {
                Fajr = computeTime(180 - _methodParams[0], t[0]),
                Sunrise = computeTime(180 - 0.833, t[1]),
                Dhuhr = computeMidday(t[2]),
                Asr = computeAsr(_asrStep, t[3]),
                Sunset = computeTime(0.833, t[4]),
                Maghrib = computeTime(_methodParams[2], t[5]),
                Isha = computeTime(_methodParams[4], t[6])
            };

            return new double[] { r.Fajr, r.Sunrise, r.Dhuhr, r.Asr, r.Sunset, r.Maghrib, r.Isha };
        }

        // math compution
        private double computeTime(double G, double t)
        {
            double d  = sunDeclination(_julianDate + t);
            double z = computeMidday(t);
            // cos H = (-sin G - sin d·sin lat) / (cos d·cos lat). When the ratio lies outside [-1,
            // 1], the sun never reaches G that day, and the ratio is clamped so that the time falls
            // where the sun comes nearest to G, at solar midnight or noon.
            double beg = -dSin(G) - dSin(d) * dSin(_latitude);
            double mid = dCos(d) * dCos(_latitude);
            double v  = (1d / 15d) * dArccos(Math.Max(-1, Math.Min(1, beg / mid)));
            // Morning events (G > 90) lie v hours before solar noon, and evening ones v hours
            // after.
            return z + ((G > 90) ? -v : v);
        }

        // compute the time of Dhuhr
        private double computeMidday(double t)
        {
            double T  = equationOfTime(_julianDate + t);
            // Solar noon in local mean time, before the longitude and time-zone shift in
            // adjustTimes.
            return fixHour(12 - T);
        }

        // compute Asr time
        private double computeAsr(int step, double t)
        {
            double D  = sunDeclination(_julianDate + t);
            // G is the negated sun altitude at Asr. For example, with latitude equal to the
            // declination and step 1, arccot(1) gives 45°.
            double G  = -dArccot(step + dTan(Math.Abs(_latitude - D)));
            return computeTime(G, t);
        }

        private double[] adjustTimes(double[] times)
        {
            for (int i = 0; i < 7; i++)
            {
                // Converts local solar time to clock time. For example, time zone 2 at longitude
                // 30 adds 2 - 2 = 0 hours.
                times[i] += _timeZone - (_longitude / 15);
            }

            // CICOT's -7 moves Fajr 7 minutes earlier.
            times[0] += (_minFromFajr / 60); // Fajr cutoff
            times[2] += (_dhuhrMinutes / 60); // Dhuhr cutoff

            if (_methodParams[1] == 1) // Maghrib
            {
                // Mode 1: Maghrib is a fixed number of minutes after sunset rather than a solar
                // angle.
                times[5] = times[4] + (_methodParams[2] / 60);
            }

            if (_methodParams[3] == 1) // Isha
            {
                // Mode 1: Isha counts minutes from Maghrib, so this must follow the Maghrib step.
                // Umm al-Qura's 90 gives Maghrib + 1.5 h.
                times[6] = times[5] + (_methodParams[4] / 60);
            }

            // With no correction, times for unreachable angles stay at the sun's nearest approach.
            if (_highLatsCorrection != HighLatsCorrection.None)
            {
                times = adjustHighLatTimes(times);
            }

            return times;
        }

        // for high latitude locations, e.g. > 48N
        private double[] adjustHighLatTimes(double[] times)
        {
            // fixHour wraps past midnight. For example, sunset 21 and sunrise 4 gives 7 hours.
            double nightTime = timeDiff(times[4], times[1]); // sunset to sunrise

            // Adjust fajr angle
            double fajrDiff = nightPortion(_methodParams[0]) * nightTime;
            // Replaces Fajr when it is NaN or falls earlier than sunrise minus the allowed portion
            // of the night.
            if (double.IsNaN(times[0]) || timeDiff(times[0], times[1]) > fajrDiff)
            {
                times[0] = times[1] - fajrDiff;
            }

            // Adjust Isha angle
            double ishaAngle = (_methodParams[3] == 0) ? _methodParams[4] : 18;
            double ishaDiff = nightPortion(ishaAngle) * nightTime;
            if (double.IsNaN(times[6]) || timeDiff(times[4], times[6]) > ishaDiff)
            {
                times[6] = times[4] + ishaDiff;
            }

            // Adjust Maghrib angle
            double maghribAngle = (_methodParams[1] == 0) ? _methodParams[2] : 4;
            double maghribDiff = nightPortion(maghribAngle) * nightTime;
            if (double.IsNaN(times[5]) || timeDiff(times[4], times[5]) > maghribDiff)
            {
                times[5] = times[4] + maghribDiff;
            }
            
            return times;
        }

        private double sunDeclination(double jd)
        {
            return sunPosition(jd)[0];
        }

        private double equationOfTime(double jd)
        {
            return sunPosition(jd)[1];
        }

        // The calculation is taken from
        // http://www.stargazing.net/kepler/sunpos.html
        // with some minor modifications
        private double[] sunPosition(double jd)
        {
            // Days since J2000.0, whose Julian date is 2451545.0.
            double D = jd - 2451545.0;
            double g = fixAngle(357.529 + 0.98560028 * D);
            double q = fixAngle(280.459 + 0.98564736 * D);
            double L = fixAngle(q + 1.915 * dSin(g) + 0.020 * dSin(2 * g));

            // Obliquity of the ecliptic in degrees, slowly decreasing with D.
            double e = 23.439 - 0.00000036 * D;
            double d = dArcsin(dSin(e) * dSin(L));
            double ra = dArctan2(dCos(e) * dSin(L), dCos(L)) / 15;
            ra = fixHour(ra);
            // Equation of time in hours: mean longitude minus right ascension, both in hours.
            double eq = q / 15 - ra;
            return new double[] { d, eq };
        }
        
        // Calculation methods
        private double[] dayPortion(double[] sched)
        {
            for (int i = 0; i < 7; i++)
            {
                sched[i] /= 24.0;
            }

            return sched;
        }

        private double nightPortion(double angle)
        {
            switch (_highLatsCorrection)
            {
                case HighLatsCorrection.AngleBased:
                    // For example, 18° gives 0.3 of the night.
                    return angle / 60.0;
                case HighLatsCorrection.MiddleNight:
                    return 1 / 2d;
                case HighLatsCorrection.OneSeventhNight:
                    return 1 / 7d;
                default:
                    // Unreachable while adjustTimes skips HighLatsCorrection.None.
                    throw new InvalidOperationException();
            }
        }

        private double effectiveTimeZone(DateTime date)
        {
            return (date - date.ToUniversalTime()).TotalHours;
        }

        // compute the difference between two times
        private double timeDiff(double time1, double time2)
        {
            // Forward distance from time1 to time2 within a day. For example, timeDiff(23, 1) is
            // 2.
            return fixHour(time2 - time1);
        }

        // Pad a number to two digits
        private string twoDigitsFormat(double num)
        {
            return num.ToString().PadLeft(2, '0');
        }

        // compute julian date
        private double julianDate(int year, int month, int day)
        {
            // January and February count as months 13 and 14 of the previous year. For example,
            // 2000-01-01 gives 2451544.5, the midnight that starts that day.
            if (month <= 2)
            {
                year -= 1;
                month += 12;
            }

            double A = Math.Floor((double)year / 100);
            // Gregorian calendar correction. For 1999, A is 19 and B is -13.
            double B = 2 - A + Math.Floor(A / 4);
            return Math.Floor(365.25 * (year + 4716)) + Math.Floor(30.6001 * (month + 1)) + day + B - 1524.5;
        }

        private double dSin(double d)
        {
            return Math.Sin(dtr(d));
        }

        private double dCos(double d)
        {
            return Math.Cos(dtr(d));
        }

        private double dTan(double d)
        {
            return Math.Tan(dtr(d));
        }

        private double dArcsin(double x)
        {
            return rtd(Math.Asin(x));
        }

        private double dArccos(double x)
        {
            return rtd(Math.Acos(x));
        }

        private double dArctan(double x)
        {
            return rtd(Math.Atan(x));
        }

        private double dArctan2(double y, double x)
        {
            return rtd(Math.Atan2(y, x));
        }

        private double dArccot(double x)
        {
            // x = 0 gives Atan(Infinity), which is 90°. computeAsr always passes x ≥ 1.
            return rtd(Math.Atan(1 / x));
        }

        private double dtr(double d)
        {
            return d * Math.PI / 180.0;
        }

        private double rtd(double r)
        {
            return r * 180.0 / Math.PI;
        }

        // Math Auxiliary
        private double fixAngle(double a)
        {
            // Reduces into [0, 360). For example, -30 becomes 330.
            a -= 360.0 * Math.Floor(a / 360.0);
            a = a < 0 ? a + 360.0 : a;
            return a;
        }

        private double fixHour(double a)
        {
            // Reduces into [0, 24). For example, -1 becomes 23 and 25 becomes 1.
            a -= 24.0 * Math.Floor(a / 24.0);
            a = a < 0 ? a + 24.0 : a;
            return a;
        }
    }
}
