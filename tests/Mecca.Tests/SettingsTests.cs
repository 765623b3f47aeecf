/*
 * Checks settings persistence and the settings page's radio buttons. The first test saves a
 * settings object with non-default values to a stream, reads it back and compares every public
 * property by reflection. The second test walks the page's logical tree and checks that each radio
 * group's tags list the names of its enum in declaration order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Mecca.Models;
using Xunit;

namespace Mecca.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsReadBackWhatWasSaved()
        {
            var saved = new MeccaSettings
            {
                IsFirstRun = false, UseLastGps = false, GpsWaitTimeout = 42, Use24HoursFormat = false, AlarmMinutes = 7,
                CalculationMethod = CalculationMethod.EGAS, JuristicMethod = JuristicMethod.Hanafi,
                HighLatsCorrection = HighLatsCorrection.OneSeventhNight, LastNorthAngle = 241.5
            };
            var stream = new MemoryStream();
            saved.SaveTo(stream);
            // The stream is rewound before loading, because writing leaves the position after the
            // saved data.
            stream.Position = 0;
            var loaded = MeccaSettings.LoadFrom(stream);
            foreach (var property in typeof(MeccaSettings).GetProperties())
            {
                Assert.Equal(property.GetValue(saved), property.GetValue(loaded));
            }
        }

        [Fact]
        public void EveryRadioButtonTagNamesItsEnumValue()
        {
            // Reading Phone.App creates and launches the in-process app, once, before the page is
            // built.
            Assert.NotNull(Phone.App);
            var tags = descendants(new SettingsPage()).OfType<RadioButton>()
                .ToLookup(r => r.GroupName, r => (string)r.Tag);
            Assert.Equal(Enum.GetNames(typeof(CalculationMethod)), tags["CalcMethod"]);
            Assert.Equal(Enum.GetNames(typeof(JuristicMethod)), tags["JuristicMethod"]);
            Assert.Equal(Enum.GetNames(typeof(HighLatsCorrection)), tags["HighLatMethod"]);
        }

        private static IEnumerable<FrameworkElement> descendants(FrameworkElement element)
        {
            // The walk is depth-first, each element before its children, and follows only
            // LogicalChildren that are FrameworkElements.
            return new[] { element }.Concat(element.LogicalChildren.OfType<FrameworkElement>().SelectMany(descendants));
        }
    }
}
