/*
 * Checks the value converters that the pages bind to by calling Convert directly on the single
 * in-process app from Phone.App, so each answer depends on that app's settings, alarms and
 * resources. The settings changed here are not restored: the time-format test ends with the
 * 24-hour form switched on.
 */
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Media;
using Mecca.Converters;
using Mecca.Models;
using Xunit;

namespace Mecca.Tests
{
    /// <summary>The converters read the running app's settings, alarms and resources.</summary>
    public class ConverterTests
    {
        [Fact]
        public void TimesShowInTwelveOrTwentyFourHourForm()
        {
            var converter = new TimeSpanPrayTimeConverter();
            // In 12-hour form 13:05 shows as 01:05, with a leading zero and no AM/PM mark, while
            // noon stays 12:30 rather than 00:30.
            Phone.App.Settings.Use24HoursFormat = false;
            Assert.Equal("01:05", converter.Convert(new TimeSpan(13, 5, 0), typeof(string), null, null));
            Assert.Equal("12:30", converter.Convert(new TimeSpan(12, 30, 0), typeof(string), null, null));
            Phone.App.Settings.Use24HoursFormat = true;
            Assert.Equal("13:05", converter.Convert(new TimeSpan(13, 5, 0), typeof(string), null, null));
        }

        [Fact]
        public void OnlyTheNextPrayersTimeIsColoured()
        {
            var app = Phone.App;
            // The location is set before the alarms are reset and read, because the next prayer
            // time comes from this calendar's schedule.
            app.Calendar.Location = new GeoCoordinate(51.5074, -0.1278);
            app.Alarms.Reset();
            var next = app.Alarms.NextPrayTime;
            var schedule = app.Calendar.GetNextSchedule(next.Time.Date);
            var converter = new NextPrayTimeColorConverter();
            // The comparison prayer has to differ from the next one, so it is Isha unless Isha is
            // next, and then Fajr.
            var other = next.Name == PrayTimeName.Isha ? "Fajr" : "Isha";
            // The converter gets the day's schedule as the value and a prayer name as the
            // parameter string, and only the next prayer gets the coloured brush.
            Assert.Equal(Color.FromArgb(0xFF, 0x8D, 0, 0), ((SolidColorBrush)converter.Convert(schedule, typeof(Brush), next.Name.ToString(), null)).Color);
            Assert.Equal(Colors.White, ((SolidColorBrush)converter.Convert(schedule, typeof(Brush), other, null)).Color);
        }

        [Fact]
        public void TodaysHeaderHasItsOwnStyle()
        {
            var converter = new TodayStyleSelector();
            // Only a date falling today gets the active style. Assert.Same checks that the very
            // resource objects are returned, not copies.
            Assert.Same(Phone.App.Resources["ArabianActive"], converter.Convert(DateTime.Now, typeof(Style), null, null));
            Assert.Same(Phone.App.Resources["ArabianInactive"], converter.Convert(DateTime.Now.AddDays(1), typeof(Style), null, null));
        }

        [Fact]
        public void GaugeIsFullAtThePrayerAndEmptyAnHourOrMoreBefore()
        {
            var converter = new AlarmGaugeWidthConverter();
            // The value is the number of seconds left before the prayer. 0 gives the full width of
            // 480, and 3600 (an hour) or more gives 0, including int.MaxValue. Asking for any
            // target type other than double gives null.
            Assert.Equal(480d, converter.Convert(0, typeof(double), null, null));
            Assert.Equal(0d, converter.Convert(3600, typeof(double), null, null));
            Assert.Equal(0d, converter.Convert(int.MaxValue, typeof(double), null, null));
            Assert.Null(converter.Convert(0, typeof(int), null, null));
        }
    }
}
