/*
 * Holds one day's pray times as offsets from midnight of the reference date, plus an alarm flag
 * for each prayer.
 */
using System;
using System.Linq;

namespace Mecca.Models
{
	public class PraySchedule
	{
		public DateTime RefDate { get; set; }

		public TimeSpan Fajr { get; set; }
		public TimeSpan Shuroq { get; set; }
		public TimeSpan Dhuhr { get; set; }
		public TimeSpan Asr { get; set; }
		public TimeSpan Sunset { get; set; }
		public TimeSpan Maghrib { get; set; }
		public TimeSpan Isha { get; set; }

        public bool FajrAlarmSet { get; set; }
        public bool ShuroqAlarmSet { get; set; }
        public bool DhuhrAlarmSet { get; set; }
        public bool AsrAlarmSet { get; set; }
        public bool MaghribAlarmSet { get; set; }
        public bool IshaAlarmSet { get; set; }

		public PraySchedule(DateTime refDate, PrayTime[] times)
		{
			refDate = refDate.Date;
			this.RefDate = refDate;

			// Each time becomes an offset from that midnight; e.g. 05:12 on the reference day
			// gives 05:12, while a time on the next day exceeds 24 hours.
			var set = 
				times
				.Select(t => t.Time - refDate)
				.ToArray();

			// Needs at least six times in the order Fajr, Shuroq, Dhuhr, Asr, Maghrib, Isha; fewer
			// throws. Sunset is not filled and stays zero.
			this.Fajr = set[0];
			this.Shuroq = set[1];
			this.Dhuhr = set[2];
			this.Asr = set[3];
			this.Maghrib = set[4];
			this.Isha = set[5];
		}
	}


}
