/*
 * Picks a brush for one prayer cell in a schedule. The cell is dark red when the prayer named by
 * the converter parameter, on the schedule's date, is the app's next prayer time, and white
 * otherwise.
 */
using System.Windows.Media;
using Mecca.Models;

namespace Mecca.Converters
{
    public class NextPrayTimeColorConverter : ConverterBase<PraySchedule, Brush>
    {
        protected override Brush ConvertCore(PraySchedule value)
        {
            return ConvertCore(value, null);
        }

        protected override Brush ConvertCore(PraySchedule value, object param)
        {
            // The parameter is a prayer name string matched ignoring case, so "fajr" gives
            // PrayTimeName.Fajr.
            var prayTimeName = (PrayTimeName)System.Enum.Parse(typeof(PrayTimeName), (string)param, true);
            var nextTime = App.Current.Alarms.NextPrayTime;
            bool isNextPray = (nextTime.Time.Date == value.RefDate) && (nextTime.Name == prayTimeName);
            if (!isNextPray)
            {
                return new SolidColorBrush(Colors.White);
            }
            else
            {
                return new SolidColorBrush(Color.FromArgb(0xFF, 0x8D, 0, 0));
            }
        }
    }
}
