/*
 * Drives the whole app end to end through the PhoneHost process. Each test sends typed commands
 * such as tap, gps, drag, set, menu, link, back and show, then reads back everything the host
 * printed. Each show prints the current screen, and shows splits the output into one string per
 * show. A run gets a fresh store unless an earlier store is passed again, which is how licence
 * acceptance and saved settings carry from one run to the next. The last test instead runs the
 * mock detector in this process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mecca.Converters;
using Mecca.Models;
using Xunit;

namespace Mecca.Tests
{
    /// <summary>One test a job of JOBS.md, the app started by the host and used as on the phone.</summary>
    public class JobTests
    {
        /// <summary>
        /// A command that feeds the host a GPS fix at these coordinates.
        /// </summary>
        private const string London = "gps 51.5074 -0.1278";

        private static int count(string text, string part)
        {
            // The part is escaped so that characters such as #, : or " match literally rather than
            // as pattern syntax.
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        /// <summary>What each show printed, in order.</summary>
        private static string[] shows(string output)
        {
            // Text before the first show is dropped, so element i is what show number i+1 printed.
            // A command that ends the app leaves fewer entries.
            return output.Split("> show").Skip(1).ToArray();
        }

        [Fact]
        public void LicenceShowsUntilAcceptedAndDeclineLeavesTheApp()
        {
            var store = Phone.NewStore();
            // Declining ends the app, so the second show never runs and only one screen is
            // printed.
            var declined = Phone.Run(store, "show", "tap DeclineButton", "show");
            Assert.Contains("License agreement", declined);
            Assert.Contains("The app ends", declined);
            Assert.Single(shows(declined));

            // The same store is reused. After acceptance the agreement is gone from the next show
            // and from a whole new run.
            var accepted = Phone.Run(store, "show", "tap AcceptButton", "show");
            Assert.Contains("License agreement", shows(accepted)[0]);
            Assert.DoesNotContain("License agreement", shows(accepted)[1]);
            Assert.DoesNotContain("License agreement", Phone.Run(store, "show"));
        }

        [Fact]
        public void PositionComesFromTheGpsFixAfterTheWaitingPopup()
        {
            // Before any fix the screen shows the waiting popup. After the gps command it shows
            // the coordinates in the LatLngBox instead.
            var screens = shows(Phone.Run(Phone.NewStore(), "tap AcceptButton", "show", London, "show"));
            Assert.Contains("Waiting for your position", screens[0]);
            Assert.Contains("LatLngBox \"51.5074,-0.1278\"", screens[1]);
            Assert.DoesNotContain("Waiting for your position", screens[1]);
        }

        [Fact]
        public void ScheduleShowsFiveDaysOfSixTimesWithTheNextColoured()
        {
            var screen = shows(Phone.Run(Phone.NewStore(), "tap AcceptButton", London, "show"))[0];
            for (int day = 0; day < MainPage.ScheduleDays; day++)
            {
                // Headers start at today's UTC date (the host runs with TZ=UTC) and use the
                // converter's fixed date format. Only today's header has the accent foreground.
                var header = DateTime.UtcNow.Date.AddDays(day).ToString(RefDateHeaderConverter.DateFormat, CultureInfo.InvariantCulture);
                Assert.Contains("\"" + header + "\" foreground=" + (day == 0 ? "#FF1BA1E2" : "#FFFFFFFF"), screen);
            }

            // There are 30 times in hh:mm form, which is five days of six prayers.
            Assert.Equal(30, Regex.Matches(screen, "\"\\d\\d:\\d\\d\" foreground").Count);
            // Exactly one of those times has the next prayer's colour.
            Assert.Equal(1, count(screen, "foreground=#FF8D0000"));
        }

        [Fact]
        public void GaugeShowsWithinTheHourBeforeThePrayer()
        {
            // A zone where it is now between 10 and 11 in the morning, and a longitude on the
            // equator whose noon, Dhuhr, comes about half an hour from now.
            var utc = DateTime.UtcNow;
            // This is the whole-hour offset that makes the local hour 10. The double modulo keeps
            // it within 0..23 even when utc.Hour is past 10, and offsets over 14 become negative
            // so they stay within real zones, -10..+14. Example: at 22:xx UTC, (10-22)%24 is -12,
            // adding 24 gives 12, and 12 is kept.
            var offset = ((10 - utc.Hour) % 24 + 24) % 24;
            offset = offset > 14 ? offset - 24 : offset;
            var local = utc.AddHours(offset);
            // Local solar noon on the equator falls near 12 + offset - longitude/15 hours,
            // ignoring the equation of time. Putting this longitude in gives the current local
            // time plus 0.5 hours. Example: offset 0 at 10:20 gives 15 × 1.1667 = 17.5 degrees and
            // noon at 10:50.
            var longitude = 15 * (offset + 11.5 - local.TimeOfDay.TotalHours);
            longitude = longitude > 180 ? longitude - 360 : longitude;
            // Etc/GMT zone names carry the opposite sign to the UTC offset, so UTC+3 is Etc/GMT-3.
            var zone = offset == 0 ? "Etc/GMT" : "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset);

            var screen = shows(Phone.RunIn(zone, Phone.NewStore(), "tap AcceptButton",
                "gps 0 " + longitude.ToString(CultureInfo.InvariantCulture), "show"))[0];
            // With Dhuhr less than an hour away, the gauge must be showing.
            Assert.DoesNotContain("PrayerTimeGauge collapsed", screen);
            var dhuhr = TimeSpan.Parse(Regex.Match(screen, "\"Dhuhr : (\\d\\d:\\d\\d:\\d\\d)").Groups[1].Value);
            var seconds = (dhuhr - local.TimeOfDay).TotalSeconds;
            // The expected width is worked out from the Dhuhr time that the screen prints. With s
            // seconds left it is (3600 - s) × 480 / 3600, so 1800 s left gives 240, within 3.
            var width = double.Parse(Regex.Match(screen, "FillImage .* width=([\\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
            Assert.InRange(width, (3600 - seconds) * 480 / 3600 - 3, (3600 - seconds) * 480 / 3600 + 3);
        }

        [Fact]
        public void FacingMeccaLightsTheBackgroundsAndVibratesOnce()
        {
            // London's Mecca angle is -119 degrees: the pointer is turned from 0 to -119, then -110.
            var output = Phone.Run(Phone.NewStore(), "tap AcceptButton", London, "tap ViewSwitchArea", "show",
                "drag HitArea 190 100 56.4 21.3 69.2 15.4", "show", "tap ViewSwitchArea", "show");
            var screens = shows(output);
            // Before the drag the compass background is plain. Afterwards the compass and its hole
            // use the lit images, and the main page keeps its lit background after going back.
            Assert.Contains("background=/Mecca;component/Images/bg_compass.jpg", screens[0]);
            Assert.Contains("background=/Mecca;component/Images/bg_compass_lit.jpg", screens[1]);
            Assert.Contains("CompassHoleImage source=/Mecca;component/Images/bg_compass_hole_lit.jpg", screens[1]);
            Assert.Contains("background=/Mecca;component/Images/bg_main_lit.jpg", screens[2]);
            // The count covers the whole output, so there is a single vibration across the drag
            // and the return to the main page.
            Assert.Equal(1, count(output, "VibrateController: the phone vibrates"));
        }

        [Fact]
        public void CompassPageTurnsWithTheDraggedPointerAndGoesBack()
        {
            var screens = shows(Phone.Run(Phone.NewStore(), "tap AcceptButton", London, "tap ViewSwitchArea",
                "drag HitArea 190 100 100 190", "show", "tap ViewSwitchArea", "show"));
            Assert.Contains("page CompassPage", screens[0]);
            // Dragging from (190,100) to (100,190) turns the canvas and the dial by 90 degrees.
            // The hand's 209 is 90 more than London's 119-degree Mecca bearing.
            Assert.Contains("Canvas angle=90", screens[0]);
            Assert.Contains("compass.png width=400 angle=90", screens[0]);
            Assert.Contains("compass_hand.png width=400 angle=209", screens[0]);
            Assert.Contains("page MainPage", screens[1]);
        }

        [Fact]
        public void SettingsPageShowsTheSettingsAndLeavingItSavesThem()
        {
            // After the first visit to the settings page, Hanafi, middle of the night and the
            // 12-hour form are picked and the slider is set to 20.4. Back then leaves the page,
            // which saves them.
            var screens = shows(Phone.Run(Phone.NewStore(), "tap AcceptButton", London, "show", "menu Settings", "show",
                "tap Hanafi", "tap Middle of the night", "tap 12 hours", "set GpsTimeoutSlider 20.4", "back", "show",
                "menu Settings", "show"));
            // The first visit shows the defaults: CICOT, Shafii, angle based, last known position,
            // a GPS timeout of 10, the 24-hour form and an alarm of 10.
            foreach (var shown in new[] { "\"CICOT\" checked", "\"Shafii\" checked", "\"Angle based\" checked",
                "\"Use last known position\" checked", "GpsTimeoutSlider value=10", "\"24 hours\" checked", "AlarmSlider value=10" })
            {
                Assert.Contains(shown, screens[1]);
            }

            // Asr is read from the TextBlock line that follows its label.
            var asr = new Regex("\"Asr\"\\n *TextBlock \"(\\d\\d:\\d\\d)\"");
            var shafii = TimeSpan.Parse(asr.Match(screens[0]).Groups[1].Value);
            var hanafi = TimeSpan.Parse(asr.Match(screens[2]).Groups[1].Value);
            // In 12-hour form the Hanafi Asr reads as an hour from 1 to 11. Adding 12 hours has to
            // put it after the 24-hour Shafii Asr, since the longer shadow comes later.
            Assert.InRange(hanafi.Hours, 1, 11);
            Assert.True(hanafi.Add(TimeSpan.FromHours(12)) > shafii);
            foreach (var shown in new[] { "\"Hanafi\" checked", "\"Middle of the night\" checked", "\"12 hours\" checked", "GpsTimeoutSlider value=20" })
            {
                // The slider value of 20.4 is shown as 20.
                Assert.Contains(shown, screens[3]);
            }
        }

        [Fact]
        public void AboutPageShowsItsPageAndOpensWebLinksInThePhonesBrowser()
        {
            var output = Phone.Run(Phone.NewStore(), "tap AcceptButton", London, "menu About", "show",
                "link http://www.example.com/mecca", "link mailto:mecca@example.com", "show");
            // The About page's text is printed after "page:".
            Assert.Contains("page: Mecca Mecca finds where you are", shows(output)[0]);
            // Only the web link starts the browser task. The mailto link shows up instead as the
            // address on the next screen.
            Assert.Contains("WebBrowserTask: the phone's browser opens http://www.example.com/mecca", output);
            Assert.Equal(1, count(output, "WebBrowserTask"));
            Assert.Contains("address=mailto:mecca@example.com", shows(output)[1]);
        }

        [Fact]
        public void ClosingKeepsTheSettingsForTheNextStart()
        {
            var store = Phone.NewStore();
            // The last back leaves the app, which writes the settings file into the store. The
            // north angle of 90 set by the drag is saved as LastNorthAngle.
            Phone.Run(store, "tap AcceptButton", London, "tap ViewSwitchArea", "drag HitArea 190 100 100 190", "back",
                "menu Settings", "tap 12 hours", "back", "back");
            Assert.Contains("\"LastNorthAngle\":90", File.ReadAllText(Directory.GetFiles(store, App.SettingsFilename, SearchOption.AllDirectories).Single()));

            // A second run with the same store skips the licence, restores the compass at 90
            // degrees and keeps the 12-hour choice.
            var screens = shows(Phone.Run(store, "show", London, "tap ViewSwitchArea", "show", "back", "menu Settings", "show"));
            Assert.DoesNotContain("License agreement", screens[0]);
            Assert.Contains("Canvas angle=90", screens[1]);
            Assert.Contains("\"12 hours\" checked", screens[2]);
        }

        [Fact]
        public void MockDetectorGivesAFixedPositionAndTurnsMeccasAngle()
        {
            var angles = new List<double>();
            var detector = new MockDetector();
            detector.MeccaAngleUpdated += (sender, e) => angles.Add(detector.MeccaAngle);
            detector.Start();
            // This runs in-process, so the mock's timer and events fire only while Pump empties
            // the UI queue. No position exists after 1.5 s.
            Phone.Pump(1.5);
            Assert.False(detector.PositionAvailable);
            Phone.Pump(5, () => detector.PositionAvailable && angles.Count >= 2);
            detector.Dispose();
            Assert.Equal(13, detector.Position.Latitude);
            Assert.Equal(100, detector.Position.Longitude);
            // The mock's position is fixed at 13, 100, and its first two Mecca angles step from 90
            // to 135.
            Assert.Equal(new[] { 90d, 135d }, angles.Take(2));
        }
    }
}
