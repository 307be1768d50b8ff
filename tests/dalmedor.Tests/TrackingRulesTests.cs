/*
 * Tests the tracking rules without a server or UI. A run of fixes fed to ActivityService.Process
 * must drop a GPS jump but keep the track going. After three rejections in a row, the next fix
 * must be let through. GetResult must cap a finished race at its target and scale the time to
 * match, and it must keep an unfinished race's whole meters and its own time.
 * SpeechSettings.ShouldSpeak must keep announcing splits after one fix passes two marks.
 */
using System;
using dalmedor.Models;
using dalmedor.Models.Speech;
using dalmedor.Models.Tracking;
using dalmedor.Services;
using Xunit;

namespace dalmedor.Tests
{
    public class TrackingRulesTests
    {
        /// <summary>
        /// A fixed UTC start, so every fix time is an exact offset and the tests do not depend on
        /// the clock.
        /// </summary>
        static readonly DateTimeOffset T0 = new DateTimeOffset(2026, 5, 1, 10, 0, 0, TimeSpan.Zero);

        // About 30 m north per step of 0.00027 degrees.
        static T3Location Fix(double northSteps, int seconds) =>
            new T3Location(60.0 + northSteps * 0.00027, 15.0, T0.AddSeconds(seconds));

        [Fact]
        public void GpsJumpIsRejectedAndTheTrackGoesOn()
        {
            var service = new ActivityService();

            // Every call in these tests passes 0 as Process's second argument.
            Assert.True(service.Process(Fix(0, 0), 0));
            Assert.True(service.Process(Fix(1, 10), 0));
            Assert.True(service.Process(Fix(2, 20), 0));
            // 1 km in 10 s is 100 m/s: a GPS jump.
            Assert.False(service.Process(Fix(35, 30), 0));
            // Taken because it is measured from the last accepted fix: 30 m in 10 s, about 3 m/s.
            Assert.True(service.Process(Fix(3, 30), 0));

            // Four trackpoints, not five: the rejected fix is not stored.
            Assert.Equal(4, service.Activity.CurrentLap.Trackpoints.Count);
            // Three steps of about 30 m each give about 90 m, so the range allows for rounding in
            // the distance formula.
            Assert.InRange(service.Activity.TotalMeters, 85, 95);
            // 30 s from the first fix to the last accepted one, compared to 3 decimals.
            Assert.Equal(30, service.Activity.TotalSeconds, 3);
        }

        [Fact]
        public void ThreeRejectionsInARowLetTheNextFixThrough()
        {
            var service = new ActivityService();
            service.Process(Fix(0, 0), 0);
            service.Process(Fix(1, 10), 0);
            service.Process(Fix(2, 20), 0);

            // Each of these fixes is kilometres away from the last accepted fix at 20 s, so all
            // three count as jumps.
            Assert.False(service.Process(Fix(100, 30), 0));
            Assert.False(service.Process(Fix(200, 40), 0));
            Assert.False(service.Process(Fix(300, 50), 0));
            // Still far away, but it comes after three rejections, so it is accepted.
            Assert.True(service.Process(Fix(400, 60), 0));
        }

        [Fact]
        public void RaceResultIsCappedAtTheTargetAndItsTimeScaled()
        {
            var service = new ActivityService();
            service.Start(T0);
            service.Activity.TotalMeters = 5200;
            service.Activity.TotalSeconds = 1560;

            // Target 5000 m with 5200 m run in 1560 s: the expected time is 1560 × 5000 / 5200 =
            // 1500 s.
            var result = service.GetResult(new Person { Id = 7 }, new Registration { Id = 3 }, 5000, 0, 5200, 1560);

            Assert.Equal(7, result.PersonId);
            Assert.Equal(3, result.RegistrationId);
            Assert.Equal(5000, result.TotalMeters);
            Assert.Equal(1500, result.TotalSeconds, 6);
            // The activity's own time is scaled too, not just the result's.
            Assert.Equal(1500, result.Activity.TotalSeconds, 6);
        }

        [Fact]
        public void UnfinishedRaceKeepsWholeMetersAndItsOwnTime()
        {
            var service = new ActivityService();
            service.Start(T0);

            // 4321.7 m is below the 5000 m target, so it is truncated to 4321 rather than rounded
            // to 4322.
            var result = service.GetResult(new Person(), new Registration(), 5000, 0, 4321.7, 1234);

            Assert.Equal(4321, result.TotalMeters);
            Assert.Equal(1234, result.TotalSeconds);
        }

        [Fact]
        public void SpokenSplitsGoOnAfterAFixThatSkipsAMark()
        {
            var speech = new SpeechSettings(true, false, true, false, false, false, IntervalEnum.Hundred);

            // 50 m has not reached the first 100 m mark.
            Assert.False(speech.ShouldSpeak(50, 20));
            // One fix past both the 100 m and the 200 m mark speaks once.
            Assert.True(speech.ShouldSpeak(250, 90));
            // 290 m is still short of the next mark at 300 m.
            Assert.False(speech.ShouldSpeak(290, 100));
            // Passing 300 m speaks again, so the skipped 200 m mark did not stop the sequence.
            Assert.True(speech.ShouldSpeak(310, 110));
        }
    }
}
