/*
 * Turns a DateTime into header text with a short weekday, unpadded day, abbreviated month and
 * four-digit year, using current-culture names.
 */
using System;
using System.Windows;
using System.Device.Location;
using Mecca.Helpers;

namespace Mecca.Converters
{
    public class RefDateHeaderConverter : ConverterBase<DateTime, String>
    {        
        public const string DateFormat = "ddd, d MMM yyyy";

        protected override string ConvertCore(DateTime value)
        {
            return value.ToString(DateFormat);
        }
    }
}
