/*
 * Names of the daily times, Sunset included, in their daily order.
 */
using System.IO.IsolatedStorage;

namespace Mecca.Models
{
	public enum PrayTimeName { Fajr, Shuroq, Dhuhr, Asr, Sunset, Maghrib, Isha }
}
