namespace Mecca.Converters
{
    public class AlarmGaugeWidthConverter : ConverterBase<int, double>
    {
        protected override double ConvertCore(int value)
        {
            double MAX_ANGLE = 3600d;
            double SCREEN_WIDTH = 480d;
            double valueDbl = value;
            // Linear from 480 at 0 down to 0 at 3600. For example, 1800 gives 240. Values above
            // 3600 give 0.
            return valueDbl > MAX_ANGLE ? 0 : (int)((MAX_ANGLE - valueDbl) * SCREEN_WIDTH / MAX_ANGLE);
        }
    }
}
