/*
 * Turns a past local DateTime into a translated relative phrase, with DateTime.MinValue meaning
 * never.
 */
using System;

namespace AppCore
{
	public static class DateTimeExtension
	{
		public static string ToPastTimeString(this DateTime dateTime)
		{
			if (dateTime == DateTime.MinValue)
			{
				return Translate.never;
			}

			var elapsed = DateTime.Now - dateTime;
			// Each unit is rounded on its own. Example: 50 minutes elapsed gives minutes 50 but
			// hours Math.Round(0.83) = 1, so the result is "one hour ago" rather than "50 minutes
			// ago".
			int minutes = (int)Math.Round(elapsed.TotalMinutes);
			int hours = (int)Math.Round(elapsed.TotalHours);
			int days = (int)Math.Round(elapsed.TotalDays);

			if (minutes < 1)
			{
				return Translate.justNow;
			}

			if (minutes == 1)
			{
				return Translate.oneMinuteAgo;
			}

			if (hours < 1)
			{
				return string.Format(Translate.xMinutesAgo, minutes);
			}

			if (hours == 1)
			{
				return Translate.oneHourAgo;
			}

			if (days < 1)
			{
				return string.Format(Translate.xHoursAgo, hours);
			}

			if (days == 1)
			{
				return Translate.oneDayAgo;
			}

			// x days ago
			return string.Format(Translate.xDaysAgo, days);
		}
	}
}
