/*
 * Turns a count of seconds into a bar width out of 480: zero seconds gives 480, the near threshold
 * or more gives 0.
 */
namespace Mecca.Converters
{
    using Mecca.Models;

    public class AlarmGaugeWidthConverter : ConverterBase<int, double>
    {
        protected override double ConvertCore(int value)
        {
            double MAX_SECONDS = MeccaAlarmManager.NearSecondsThreshold;
            double SCREEN_WIDTH = 480d;
            return value > MAX_SECONDS ? 0 : (int)((MAX_SECONDS - value) * SCREEN_WIDTH / MAX_SECONDS);
        }
    }
}
