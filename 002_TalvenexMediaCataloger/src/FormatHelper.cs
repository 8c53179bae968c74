/*
 * Static helpers that turn raw byte counts, bitrates, sampling rates and durations into short
 * display strings. Each method stands alone and no state is shared.
 */
namespace Talvenex.MediaCataloger
{
    using System;
    using System.Text;

    class FormatHelper
    {
        private const long Kilobyte = 1024;
        private const long Megabyte = 1024 * Kilobyte;
        private const long Gigabyte = 1024 * Megabyte;

        /// <summary>
        /// Picks the largest binary unit that is not above size. For example, 1280 becomes
        /// 1280/1024 = 1.25, giving "1.25 KB". Zero and negative sizes fall into the bytes branch.
        /// </summary>
        public static string FormatSize(long size, bool decimals)
        {
            long units = 1;
            string unit;
            if (size < Kilobyte)
                unit = "bytes";
            else if (size < Megabyte)
            {
                unit = "KB";
                units = Kilobyte;
            }
            else if (size < Gigabyte)
            {
                unit = "MB";
                units = Megabyte;
            }
            else
            {
                unit = "GB";
                units = Gigabyte;
            }
            return string.Format((decimals ? "{0:0.00} " : "{0:0} ") + unit, size / (double)units);
        }

        public static string FormatBitrate(double bitrate)
        {
            // Takes bits per second. For example, 128000 gives "128 kbps".
            return string.Format("{0} kbps", Math.Round(bitrate/1000));
        }

        public static string FormatSamplingRate(int samplingrate)
        {
            // For example, 44100 gives "44.1 KHz".
            return string.Format("{0:0.0} KHz", samplingrate/1000.0);
        }

        public static string FormatDuration(TimeSpan duration, bool showSeconds)
        {
            var s = new StringBuilder();
            bool hoursIncluded = false, daysIncluded = false;

            if (duration.Days > 0)
            {
                s.Append(duration.Days);
                s.Append(" days,");
                daysIncluded = true;
            }

            // Once a larger unit is printed, each smaller one is printed even if zero. For
            // example, two hours gives "2 h 00 min".
            if (duration.Hours > 0 || daysIncluded)
            {
                s.Append(duration.Hours);
                s.Append(" h ");
                hoursIncluded = true;
            }

            if (duration.Minutes > 0 || hoursIncluded)
            {
                s.Append(duration.Minutes.ToString("00"));
                s.Append(" min ");
            }

            if (showSeconds)
            {
                s.Append(duration.Seconds.ToString("00"));
                s.Append(" sec");
            }

            // Drops the trailing separator left when seconds are hidden. Under a minute with
            // showSeconds false, this yields an empty string.
            return s.ToString().TrimEnd(' ', ',');
        }
    }
}
