/*
 * Checks FormatHelper's text for sizes, bitrates, sampling rates and durations against fixed
 * strings.
 */
using System;
using Talvenex.MediaCataloger;
using Xunit;

namespace MediaCataloger.Tests
{
    public class FormatHelperTests
    {
        [Fact]
        public void SizesBitratesAndSamplingRates()
        {
            Assert.Equal("500 bytes", FormatHelper.FormatSize(500, false));
            // 1536 bytes is 1.5 times 1024, shown with two decimals when the flag is true.
            Assert.Equal("1.50 KB", FormatHelper.FormatSize(1536, true));
            Assert.Equal("700 MB", FormatHelper.FormatSize(700L << 20, false));
            Assert.Equal("2.00 GB", FormatHelper.FormatSize(2L << 30, true));
            // 128500 bits per second is expected as 128 kbps, with the fraction dropped.
            Assert.Equal("128 kbps", FormatHelper.FormatBitrate(128500));
            Assert.Equal("44.1 KHz", FormatHelper.FormatSamplingRate(44100));
        }

        [Fact]
        public void DurationsIncludeEveryUnitBelowTheLargest()
        {
            Assert.Equal("1 days,2 h 05 min 07 sec", FormatHelper.FormatDuration(new TimeSpan(1, 2, 5, 7), true));
            Assert.Equal("1 h 00 min", FormatHelper.FormatDuration(TimeSpan.FromHours(1), false));
            // A zero span still shows its seconds unit.
            Assert.Equal("00 sec", FormatHelper.FormatDuration(TimeSpan.Zero, true));
        }
    }
}
