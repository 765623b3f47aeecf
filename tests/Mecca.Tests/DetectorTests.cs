/*
 * Checks the direction detectors: whether the mock detector, whose Mecca angle is 45, counts as
 * facing Mecca, and where the real detector's position comes from, whether a live GPS fix, the
 * last fix or the Bangkok fallback. The GPS watcher is driven through static test hooks, and
 * detector timers and events run only while Phone.Pump empties the UI queue.
 */
using System;
using System.Device.Location;
using Mecca.Models;
using Xunit;

namespace Mecca.Tests
{
    public class DetectorTests
    {
        [Fact]
        public void FacingMeccaIsWithinTenDegreesEitherSideAcrossFullTurns()
        {
            var detector = new MockDetector(); // Mecca's angle: 45 degrees
            // Facing holds within 10 degrees of 45 after folding full turns. 405 folds to 45 and
            // -320 to 40, so both face. 56 and 34 are 11 off and 225 is opposite, so none of them
            // face.
            foreach (var (north, facing) in new[] { (50d, true), (36d, true), (56d, false), (34d, false), (405d, true), (-320d, true), (225d, false) })
            {
                detector.NorthAngle = north;
                Assert.Equal(facing, detector.IsMeccaTargeted);
            }
        }

        /// <summary>London to the Kaaba: an initial great-circle bearing of 118.99 degrees east of north.</summary>
        [Fact]
        public void FirstFixGivesThePositionAndMeccasAngleAndTheFallbackStaysAway()
        {
            var detector = new MeccaDetector(new MeccaSettings { GpsWaitTimeout = 1 });
            detector.Start();
            Phone.Pump(0.3);
            // The fix comes after the detector has started. The 2.5 s pump that follows outlasts
            // the 1 s timeout, so a fallback would have had time to replace the fix.
            GeoCoordinateWatcher.ReportFix(51.5074, -0.1278);
            Phone.Pump(2.5);
            Assert.Equal(51.5074, detector.Position.Latitude);
            // The bearing of 118.99 degrees east of north is held as a negative angle.
            Assert.Equal(-118.99, detector.MeccaAngle, 1);
        }

        /// <summary>With location off the last fix serves only when UseLastGps is set; else Bangkok after the timeout.</summary>
        [Theory]
        [InlineData(true, 10)]
        [InlineData(false, DetectorBase.BangkokLatitude)]
        public void LocationOffUsesTheLastFixOrFallsBackToBangkok(bool useLastGps, double latitude)
        {
            // A fix is reported before location is switched off, so a last known position at
            // latitude 10 exists.
            GeoCoordinateWatcher.ReportFix(10, 20);
            GeoCoordinateWatcher.SwitchOff();
            var detector = new MeccaDetector(new MeccaSettings { GpsWaitTimeout = 1, UseLastGps = useLastGps });
            detector.Start();
            Phone.Pump(3, () => detector.PositionAvailable);
            // After the first position arrives, pumping runs past the 1 s timeout again, so a
            // later fallback would show up.
            Phone.Pump(1.5);
            Assert.Equal(latitude, detector.Position.Latitude);
        }
    }
}
