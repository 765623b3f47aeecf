/*
 * Turns true into Visible and false into Collapsed, which also takes the element out of layout.
 */
namespace Mecca.Converters
{
    using System.Windows;

    public class BooleanVisibilityConverter : ConverterBase<bool, Visibility>
    {
        protected override Visibility ConvertCore(bool value)
        {
            return value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
