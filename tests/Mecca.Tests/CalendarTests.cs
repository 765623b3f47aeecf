using System;
using System.Device.Location;
using System.Linq;
using Mecca.Models;
using Xunit;

namespace Mecca.Tests
{
    /// <summary>
    /// The prayer times, against values worked out apart from the code: solar noon from the
    /// equation of time, and the sun's path on the equator at the equinox (15 degrees an hour,
    /// straight up and down).
    /// </summary>
    public class CalendarTests
    {
        private static readonly DateTime Equinox = new DateTime(2026, 3, 20);

        private static MeccaPrayCalendar calendar(double latitude, double longitude,
            CalculationMethod method = CalculationMethod.MWL,
            JuristicMethod juristic = JuristicMethod.Shafii,
            HighLatsCorrection correction = HighLatsCorrection.None)
        {
            var settings = new MeccaSettings { CalculationMethod = method, JuristicMethod = juristic, HighLatsCorrection = correction };
            return new MeccaPrayCalendar(settings) { Location = new GeoCoordinate(latitude, longitude) };
        }

        private static double minutes(TimeSpan from, TimeSpan to)
        {
            return (to - from).TotalMinutes;
        }

        /// <summary>
        /// On 11 Feb 2026 the equation of time is -14.2 minutes, and Delhi lies 5.29 degrees west of
        /// its zone's meridian (82.5 degrees, UTC+05:30): solar noon there is at 12:35:22.
        /// </summary>
        [Fact]
        public void DhuhrIsAtSolarNoonInAHalfHourZone()
        {
            Phone.UseTimeZone("Asia/Kolkata");
            try
            {
                var schedule = calendar(28.6139, 77.2090).GetNextSchedule(new DateTime(2026, 2, 11));
                Assert.InRange(minutes(new TimeSpan(12, 35, 22), schedule.Dhuhr), -1, 1);
            }
            finally
            {
                Phone.UseTimeZone("UTC");
            }
        }

        /// <summary>London moves its clocks an hour on from 29 Mar 2026; solar noon moves less than a minute a day.</summary>
        [Fact]
        public void EachDateTakesItsOwnOffsetAcrossADaylightSavingChange()
        {
            Phone.UseTimeZone("Europe/London");
            try
            {
                var days = calendar(51.5074, -0.1278).AllSchedules(new DateTime(2026, 3, 28)).Take(2).ToList();
                Assert.InRange(minutes(days[0].Dhuhr, days[1].Dhuhr), 59, 60);
            }
            finally
            {
                Phone.UseTimeZone("UTC");
            }
        }

        [Fact]
        public void MaghribByAngleComesAfterSunsetByTheSunsDescent()
        {
            // SIA: 4 degrees below the horizon; MWL: sunset, 0.833 degrees below.
            var byAngle = calendar(0, 0, CalculationMethod.SIA).GetNextSchedule(Equinox);
            var atSunset = calendar(0, 0, CalculationMethod.MWL).GetNextSchedule(Equinox);
            Assert.InRange(minutes(atSunset.Maghrib, byAngle.Maghrib), (4 - 0.833) * 4 - 0.3, (4 - 0.833) * 4 + 0.3);
        }

        [Fact]
        public void UmmAlQurasIshaIsNinetyMinutesAfterMaghrib()
        {
            var schedule = calendar(21.4225, 39.8261, CalculationMethod.MUQ).GetNextSchedule(Equinox);
            Assert.Equal(90, minutes(schedule.Maghrib, schedule.Isha), 3);
        }

        /// <summary>Asr when a shadow is once (Shafii) or twice (Hanafi) its object's height: the sun at 45 or 26.57 degrees.</summary>
        [Theory]
        [InlineData(JuristicMethod.Shafii, 180)]
        [InlineData(JuristicMethod.Hanafi, 253.7)]
        public void AsrFollowsTheJuristicShadowLength(JuristicMethod juristic, double minutesAfterNoon)
        {
            var schedule = calendar(0, 0, juristic: juristic).GetNextSchedule(Equinox);
            Assert.InRange(minutes(schedule.Dhuhr, schedule.Asr), minutesAfterNoon - 2, minutesAfterNoon + 2);
        }

        [Fact]
        public void CicotsFajrIsSevenMinutesBeforeTheEighteenDegreeDawn()
        {
            var cicot = calendar(48.8566, 2.3522, CalculationMethod.CICOT).GetNextSchedule(Equinox);
            var mwl = calendar(48.8566, 2.3522, CalculationMethod.MWL).GetNextSchedule(Equinox);
            Assert.Equal(-7, minutes(mwl.Fajr, cicot.Fajr), 3);
        }

        /// <summary>
        /// At midsummer in London the sun never sinks 18 degrees: Fajr is taken as a portion of the
        /// night, or with no correction at the darkest moment, twelve hours before solar noon.
        /// </summary>
        [Theory]
        [InlineData(HighLatsCorrection.MiddleNight, 1 / 2d)]
        [InlineData(HighLatsCorrection.OneSeventhNight, 1 / 7d)]
        [InlineData(HighLatsCorrection.AngleBased, 18 / 60d)]
        [InlineData(HighLatsCorrection.None, double.NaN)]
        public void HighLatitudeFajrIsAPortionOfTheNight(HighLatsCorrection correction, double portion)
        {
            var london = calendar(51.5074, -0.1278, correction: correction);
            if (double.IsNaN(portion))
            {
                var plain = london.GetNextSchedule(new DateTime(2026, 6, 21));
                Assert.InRange(minutes(plain.Fajr, plain.Dhuhr), 12 * 60 - 1, 12 * 60 + 1);
                return;
            }

            var schedule = london.GetNextSchedule(new DateTime(2026, 6, 21));
            var night = TimeSpan.FromDays(1) - (schedule.Maghrib - schedule.Shuroq);
            Assert.Equal(portion * night.TotalMinutes, minutes(schedule.Fajr, schedule.Shuroq), 1);
        }

        [Fact]
        public void NextTimeIsStrictlyLaterAndCrossesMidnight()
        {
            var london = calendar(51.5074, -0.1278);
            var schedule = london.GetNextSchedule(new DateTime(2026, 2, 11));
            Assert.Equal(PrayTimeName.Asr, london.GetNextTime(schedule.RefDate + schedule.Dhuhr).Name);

            var next = london.GetNextTime(new DateTime(2026, 2, 11, 23, 59, 0));
            Assert.Equal(PrayTimeName.Fajr, next.Name);
            Assert.Equal(new DateTime(2026, 2, 12), next.Time.Date);
        }

        [Fact]
        public void SchedulesKeepEachDaysSixTimesInOrder()
        {
            var schedules = calendar(51.5074, -0.1278).AllSchedules(new DateTime(2026, 2, 11, 15, 0, 0)).Take(5).ToList();
            Assert.Equal(Enumerable.Range(11, 5).Select(day => new DateTime(2026, 2, day)), schedules.Select(s => s.RefDate));
            foreach (var s in schedules)
            {
                var times = new[] { s.Fajr, s.Shuroq, s.Dhuhr, s.Asr, s.Maghrib, s.Isha };
                Assert.Equal(times.OrderBy(t => t), times);
            }
        }

        [Fact]
        public void NoLocationSetIsRefused()
        {
            var calendar = new MeccaPrayCalendar(new MeccaSettings());
            var error = Assert.Throws<InvalidOperationException>(() => calendar.AllSchedules(DateTime.Now).First());
            Assert.Equal("No location set.", error.Message);
        }
    }
}
