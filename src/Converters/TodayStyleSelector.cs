/*
 * Picks the ArabianActive resource style for dates on today's local date, and ArabianInactive for
 * any other date.
 */
using System;
using System.Windows;

namespace Mecca.Converters
{
    public class TodayStyleSelector : ConverterBase<DateTime,Style>
    {
        protected override Style ConvertCore(DateTime value)
        {
            var styleKey = value.Date == DateTime.Now.Date ? "ArabianActive" : "ArabianInactive";
            return (Style)App.Current.Resources[styleKey];
        }
    }
}
