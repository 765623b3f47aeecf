/*
 * Checks MeccaAlarmManager against a fake calendar that hands out given next prayer times in
 * order. One test expects a prayer half an hour off to count as near and one two hours off not to;
 * the other expects a time already past to be replaced by the next one.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using Mecca.Models;
using Xunit;

namespace Mecca.Tests
{
    public class AlarmManagerTests
    {
        /// <summary>Gives the next prayer times it was handed, one a call.</summary>
        private sealed class GivenTimes : IPrayCalendar
        {
            private readonly Queue<DateTime> _times;

            public GivenTimes(params DateTime[] times)
            {
                _times = new Queue<DateTime>(times);
            }

            public GeoCoordinate Location { get; set; }

            public PrayTime GetNextTime(DateTime refDate)
            {
                // Each call takes the next queued time, so a manager asking more often than times
                // were given gets InvalidOperationException from the empty queue; the name is
                // always Asr.
                return new PrayTime(PrayTimeName.Asr, _times.Dequeue());
            }

            public IEnumerable<PrayTime> AllTimes(DateTime refDate)
            {
                throw new NotSupportedException();
            }

            public PraySchedule GetNextSchedule(DateTime refDate)
            {
                throw new NotSupportedException();
            }

            public IEnumerable<PraySchedule> AllSchedules(DateTime refDate)
            {
                throw new NotSupportedException();
            }
        }

        [Fact]
        public void NearOnlyWithinTheHourOfTheNextPrayer()
        {
            var inTwoHours = DateTime.Now.AddHours(2);
            var far = new MeccaAlarmManager(new GivenTimes(inTwoHours));
            var near = new MeccaAlarmManager(new GivenTimes(DateTime.Now.AddMinutes(30)));
            far.Start();
            near.Start();
            Phone.Pump(2, () => near.IsNearNextPrayTime);
            Assert.Equal(inTwoHours, far.NextPrayTime.Time);
            Assert.False(far.IsNearNextPrayTime);
            Assert.True(near.IsNearNextPrayTime);
            // Thirty minutes is 1800 seconds; the lower bound leaves up to ten seconds for the
            // time passing between building the manager and reading it.
            Assert.InRange(near.SecondsUntilNextPrayTime, 1790, 1800);
        }

        [Fact]
        public void NextPrayerIsTakenOnceTheTimeHasPassed()
        {
            var later = DateTime.Now.AddMinutes(30);
            // The first time lies a second in the past, so the test expects the manager to ask
            // again and settle on the second.
            var alarms = new MeccaAlarmManager(new GivenTimes(DateTime.Now.AddSeconds(-1), later));
            alarms.Start();
            Phone.Pump(2, () => alarms.NextPrayTime.Time == later);
            Assert.Equal(later, alarms.NextPrayTime.Time);
        }
    }
}
