/*
 * Turns any bound value into its own ToString text.
 */
namespace Mecca.Converters
{
    public class ToStringConverter : ConverterBase<object, string>
    {
        protected override string ConvertCore(object value)
        {
            return value.ToString();
        }
    }
}
