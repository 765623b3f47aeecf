/*
 * Formats a time of day as zero-padded hours and minutes, folding hours above 12 unless settings
 * ask for 24 hours; e.g. 13:05 gives 01:05, while 12:30 stays 12:30.
 */
using System;
using System.Device.Location;

namespace Mecca.Converters
{
    public class TimeSpanPrayTimeConverter : ConverterBase<TimeSpan,string>
    {
        Models.MeccaSettings _settings;

        protected override string ConvertCore(TimeSpan value)
        {
            _settings = _settings ?? App.Current.Settings;

            var hour = !_settings.Use24HoursFormat && value.Hours > 12 ? value.Hours % 12 : value.Hours;
            return string.Format("{0}:{1}", hour.ToString().PadLeft(2, '0'), value.Minutes.ToString().PadLeft(2, '0'));
        }
    }
}
