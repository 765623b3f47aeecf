/*
 * Generic base for one-way value converters: Convert checks the source and target types, then
 * hands the typed value to a ConvertCore that subclasses override. Converting back always throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Mecca.Converters
{
    public abstract class ConverterBase<TSrc, TConv> : IValueConverter
    {
        protected abstract TConv ConvertCore(TSrc value);
        
        protected virtual TConv ConvertCore(TSrc value, object param)
        {
            return ConvertCore(value);
        }
        
        protected virtual TSrc ConvertBackCore(TConv value)
        {
            throw new NotSupportedException();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, a value that isn't a TSrc, or a target type other than exactly TConv
            // yields null rather than an exception.
            if (!(value is TSrc) || (targetType != typeof(TConv)))
            {
                return null;
            }

            // A non-null parameter goes to the two-argument overload, which by default drops it.
            return (parameter == null) ? ConvertCore((TSrc)value) : ConvertCore((TSrc)value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
