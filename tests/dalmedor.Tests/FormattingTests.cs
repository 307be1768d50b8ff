/*
 * Checks the strings the app shows for clock times, paces and speeds, ISO weeks, distances and
 * race times, and the values the page converters return. Each test calls the utility methods, the
 * Race model or a converter directly with fixed inputs and compares the exact text or value.
 */
using System;
using System.Globalization;
using dalmedor.Converters;
using dalmedor.Models;
using dalmedor.Utils;
using Xunit;

namespace dalmedor.Tests
{
    public class FormattingTests
    {
        [Theory]
        [InlineData(59, "0:59")]
        [InlineData(3725, "1:02:05")]
        [InlineData(61.5f, "1:01,50")]
        public void SecondsBecomeClockTime(float seconds, string expected)
        {
            // Worked cases: 3725 s is 1 h 2 min 5 s, giving "1:02:05"; under an hour there is no
            // hour field; 61.5 s keeps its fraction as two decimals, giving "1:01,50".
            Assert.Equal(expected, TimeUtils.SecondsToTimeString(seconds));
        }

        [Fact]
        public void SpeedFollowsTheSport()
        {
            // Running (sport 1): pace per km; swimming (3): per 100 m; cycling (2): km/h.
            Assert.Equal("5:00/km", TimeUtils.DisplaySpeedBySportId(5000, 1500, 1));
            // 1500 s over 1000 m is 150 s per 100 m, which shows as 2:30.
            Assert.Equal("2:30/100 m", TimeUtils.DisplaySpeedBySportId(1000, 1500, 3));
            // 10000 m in 1000 s is 10 m/s, or 36 km/h; the expected text is built with
            // string.Format, so its decimal mark follows the current culture.
            Assert.Equal(string.Format("{0:N1} km/h", 36.0f), TimeUtils.DisplaySpeedBySportId(10000, 1000, 2));
            // A zero distance gives an empty string instead of a pace.
            Assert.Equal(string.Empty, TimeUtils.DisplaySpeedBySportId(0, 1000, 1));
        }

        [Fact]
        public void IsoWeeksAtTheTurnOfTheYear()
        {
            // 30 Dec 2024 is a Monday in ISO week 1 of 2025, and 3 Jan 2021 is a Sunday in week 53
            // of 2020.
            Assert.Equal(1, TimeUtils.DateToIsoWeek(new DateTime(2024, 12, 30)));
            Assert.Equal(53, TimeUtils.DateToIsoWeek(new DateTime(2021, 1, 3)));
            // 14 Dec 2026 is a Monday, so Monday counts as day 0.
            Assert.Equal(0, TimeUtils.IsoDayOfWeek(new DateTime(2026, 12, 14)));
        }

        [Fact]
        public void DistancesInMetersAndKilometers()
        {
            // 999.9 m is expected as "999 m", cut rather than rounded up to 1000; whole kilometres
            // drop the decimals.
            Assert.Equal("999 m", DistanceUtils.MetersToKm(999.9));
            Assert.Equal("1,23 km", DistanceUtils.MetersToKm(1234.7));
            Assert.Equal("2 km", DistanceUtils.MetersToKm(2000));
        }

        [Fact]
        public void RaceTimesUseTheTwentyFourHourClock()
        {
            Assert.EndsWith(" 18:30", new Race { Date = new DateTime(2026, 6, 1, 18, 30, 0) }.VirtualRaceDates);
            var window = new Race { VirtualStartAt = new DateTime(2026, 6, 1, 14, 0, 0), VirtualEndAt = new DateTime(2026, 6, 1, 16, 0, 0) };
            Assert.EndsWith(" kl. 14:00–16:00", window.VirtualRaceDates);
        }

        [Fact]
        public void ConvertersThePagesBind()
        {
            // The converters get the invariant culture, yet the expected texts use a comma, so
            // their decimal mark is not taken from this argument.
            var c = CultureInfo.InvariantCulture;
            Assert.Equal("5,50 km", new MetersToKmConverter().Convert(5500.0, typeof(string), null, c));
            // Input that is not a number gives an empty string.
            Assert.Equal(string.Empty, new MetersToKmConverter().Convert("x", typeof(string), null, c));
            Assert.Equal("1:00:00", new SecondsToTimeString().Convert(3600, typeof(string), null, c));
            Assert.Equal("é & ö", new HtmlToUnicode().Convert("&#233; &amp; &ouml;", typeof(string), null, c));
            // Any nonzero int gives true; with Invert set, 0 gives true.
            Assert.Equal(true, new IntToBoolConverter().Convert(2, typeof(bool), null, c));
            Assert.Equal(true, new IntToBoolConverter { Invert = true }.Convert(0, typeof(bool), null, c));
            Assert.Equal(false, new NotBoolConverter().Convert(true, typeof(bool), null, c));
        }
    }
}
