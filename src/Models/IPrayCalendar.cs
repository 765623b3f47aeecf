/*
 * Contract for pray times and daily schedules at a settable location, either the next one after a
 * reference date or a sequence of them.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;

namespace Mecca.Models
{
	public interface IPrayCalendar
	{
		GeoCoordinate Location { get; set; }
		PrayTime GetNextTime(DateTime refDate);
		IEnumerable<PrayTime> AllTimes(DateTime refDate);
		PraySchedule GetNextSchedule(DateTime refDate);
		IEnumerable<PraySchedule> AllSchedules(DateTime refDate);
	}
}
