/*
 * Formats TimeSpans and numbers for the UI. ToUiString prints at most two unit slots starting at
 * the largest nonzero unit, each with a localized label, and prints more when detailed;
 * ToTimerString and ToUIString_Ago build on it. NumberForNotDetailedUiString returns a similarly
 * rounded count of seconds. The number helpers group thousands with spaces, using a lazily cached
 * copy of the invariant format.
 */
using System;
using System.Globalization;
using System.Text;

namespace Unity.Localization
{
    public static class TimeUtils
    {
        private static NumberFormatInfo _nfi;

        public static string ToUiStringMinSec(this TimeSpan ts)
        {
            // Days are dropped and hours are folded into minutes, so 1h 5m 7s gives "65:07"; zero
            // or negative spans give "0:00".
            return ts <= TimeSpan.Zero
                ? "0:00"
                : string.Format("{0}:{1,0:D2}", ts.Minutes + ts.Hours*60, ts.Seconds);
        }

        public static NumberFormatInfo NumberFormatWithSpaces
        {
            get
            {
                if (_nfi == null)
                {
                    _nfi = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
                    _nfi.NumberGroupSeparator = " ";
                }
                return _nfi;
            }
        }
		public static string ToStringWithSpaces(this int n) { return ToStringWithSpaces(n, false); }
		/// <summary>
		/// The zero section is needed because #,# prints nothing for 0; 1234567 gives "1 234 567".
		/// </summary>
		public static string ToStringWithSpaces(this int n, bool withSign) { return withSign ? n.ToString("+#,#;-#,#;0", NumberFormatWithSpaces) : n.ToString("#,#;;0", NumberFormatWithSpaces); }
		public static string ToStringWithSpaces(this float f) { return ToStringWithSpaces(f, false); }
		public static string ToStringWithSpaces(this float f, bool withSign) { return withSign ? f.ToString("+#,#.00;-#,#.00;0.00", NumberFormatWithSpaces) : f.ToString("#,#.00;;0.00", NumberFormatWithSpaces); }

		public static int NumberForNotDetailedUiString(this TimeSpan ts)
		{
			int res = 0;
			// Keeps only whole days from 21 days up, days plus hours from 1 to 20 days, and hours,
			// minutes and seconds under a day. For example, 2d 5h 30m gives 190800 and 3h 4m 5s
			// gives 11045.
			int daysCount = (int)ts.TotalDays;
			int totalCount = 0;
			if (daysCount > 0)
			{
				res += daysCount * 3600 * 24;
				totalCount += 1;
			}
			if (daysCount < 21)
			{
				var hours = ts.Hours;
				if (hours > 0)
				{
					res += hours * 3600;
				}
				if (totalCount > 0) totalCount += 1;
				if (totalCount < 2)
				{
					var minutes = ts.Minutes;
					if (minutes > 0 || totalCount == 0)
					{
						res += minutes * 60;
					}
					totalCount += 1;

					if (totalCount < 2)
					{
						var seconds = ts.Seconds;
						if (seconds > 0 || res == 0)
						{
							res += seconds;
						}
					}
				}
			}
			return res;
		}

        public static string ToTimerString(this TimeSpan ts)
        {
            // Under an hour the result is zero-padded minutes and seconds, so 5m 3s gives "05:03".
            return ts.TotalMinutes >= 60.0
                ? ToUiString(ts, null, false)
                : string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
        }

		public static string ToUiString(this TimeSpan ts, string suffix, bool detailed, bool showZeroSeconds = true)
		{
			var sb = new StringBuilder();
			var days = ts.Days;
			int totalCount = 0;
			// totalCount counts unit slots from the first printed unit on, zero units included,
			// and only two slots print unless detailed. So 1 day 0 hours 5 minutes prints only
			// days, and from 21 days up only days print.
			if (days > 0)
			{
				sb.Append(days).Append(LangUtils.Lang("Time.Days")).Append(' ');
				totalCount += 1;
			}
			if (days < 21 || detailed)
			{
				var hours = ts.Hours;
				if (hours > 0)
				{
					sb.Append(hours).Append(LangUtils.Lang("Time.Hours")).Append(' ');
					totalCount += 1;
				}
				else if (totalCount > 0) 
					totalCount += 1;
				if (totalCount < 2 || detailed)
				{
					var minutes = ts.Minutes;
					if ((detailed && totalCount > 0) || minutes > 0)
					{
						sb.Append(minutes).Append(LangUtils.Lang("Time.Minutes")).Append(' ');
						totalCount += 1;
					}
					else if (totalCount > 0)
						totalCount += 1;
					if (totalCount < 2 || detailed)
					{
						var seconds = ts.Seconds;
						// Seconds are forced when nothing else printed, so the builder always
						// holds at least one part ending in a space for the trim below to remove.
						if (detailed || seconds > 0 || showZeroSeconds || sb.Length == 0)
						{
							if (seconds < 10 && totalCount > 0) sb.Append("0");
							sb.Append(seconds).Append(LangUtils.Lang("Time.Seconds")).Append(' ');
						}
					}
				}
			}

			if (string.IsNullOrEmpty(suffix))
				sb.Remove(sb.Length - 1, 1);
			else
				sb.Append(suffix);
			return sb.ToString();
		}
		static public string ToUIString_Ago(this TimeSpan ts)
		{
			// Zero seconds are dropped here unless nothing else would print.
			return ToUiString(ts, LangUtils.Lang("Time.Ago"), false, false);
		}
	}
}
