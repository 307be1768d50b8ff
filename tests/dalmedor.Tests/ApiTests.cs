// ApiTests: ApiService (and WebApi) against the server replacement started by ApiFixture with
// ApiTestData.json: the login, a read and a write in each area, what the app reads back (images'
// addresses, saved equipment, a test run's result), and the failure values callers get when the
// server cannot be reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using dalmedor.Enumerations;
using dalmedor.Models;
using dalmedor.Models.Forum;
using dalmedor.Models.Tracking;
using dalmedor.Models.TrainingPlans;
using dalmedor.Services;
using Xamarin.Essentials;
using Xunit;

namespace dalmedor.Tests
{
    [Collection("ApiData")]
    public class ApiTests
    {
        readonly ApiFixture api;

        public ApiTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task Login_MailsACode_RefusesAWrongOne_AndGivesThePersonForTheRightOne()
        {
            // An address the server does not know gives 0, while a known one gives a positive
            // number (next line); the unreachable-server test below expects a negative number
            // instead.
            Assert.Equal(0, await ApiService.SendMailWithCodeAsync(1, "ingen@test.se"));

            Assert.True(await ApiService.SendMailWithCodeAsync(1, "anna@test.se") > 0);
            var code = api.MailedCode("anna@test.se");
            // (code + 1) % 1_000_000 is always a different six-digit-or-fewer code, also at the
            // top end: a mailed 999999 gives 0 here, not 1000000.
            Assert.Null(await ApiService.ValidatePasscodeAsync(1, "anna@test.se", (code + 1) % 1_000_000));

            var person = await ApiService.ValidatePasscodeAsync(1, "anna@test.se", code);
            // Id 201 is the login person's own id; DalmedorId 21 is the member id that the later
            // calls pass as the user (feed, forum creator, workouts).
            Assert.Equal(201, person.Id);
            Assert.Equal(21, person.DalmedorId);
            Assert.False(string.IsNullOrEmpty(person.DalmedorToken));
            Assert.Null(await ApiService.ValidatePasscodeAsync(1, "anna@test.se", code)); // a code is used once
        }

        [Fact]
        public async Task Feed_PagesAndFilters_AndShowsLikesCommentsAndFollows()
        {
            // Each test logs in on its own, because xUnit sets no order among the tests of a class
            // and LogIn stores the person under "User" as the app does.
            api.LogIn("anna@test.se");
            var all = await ApiService.GetFeedAsync(0, 0, 10);
            // With user 0 the feed holds all three workouts, newest item id first.
            Assert.Equal(new[] { 3, 2, 1 }, all.Where(i => i.ItemType == ItemType.Workout).Select(i => i.ItemId));
            // The second argument picks the page and the third its size: page 1 of size 1 is the
            // second item of the full list, all[1].
            Assert.Equal(all[1].ItemId, (await ApiService.GetFeedAsync(0, 1, 1)).Single().ItemId);
            // Member 21 does not see member 23's items until following 23 (see below, where they
            // appear).
            Assert.DoesNotContain(await ApiService.GetFeedAsync(21, 0, 10), i => i.CreatorUserId == 23);

            // The like is toggled on here and off again further down, and the comment is deleted,
            // so item 2 ends with (0, 0) as it started and the other tests in this collection see
            // unchanged data.
            Assert.True(await ApiService.ToggleLikeAsync(2, 21, (int)ItemType.Workout));
            Assert.True(await ApiService.AddCommentAsync(21, 2, (int)ItemType.Workout, "Bra jobbat!"));
            var item = (await ApiService.GetFeedAsync(21, 0, 10)).Single(i => i.ItemId == 2);
            Assert.True(item.LikedByQueryingUser);
            Assert.Equal(1, item.LikesCount);
            var comment = item.Comments.Single();
            Assert.Equal("Bra jobbat!", comment.Comment);
            Assert.True(ApiService.DeleteComment(21, comment.CommentId, ItemType.Workout));
            Assert.True(await ApiService.ToggleLikeAsync(2, 21, (int)ItemType.Workout));
            item = (await ApiService.GetFeedAsync(21, 0, 10)).Single(i => i.ItemId == 2);
            Assert.Equal((0, 0), (item.LikesCount, item.Comments.Count));

            // Following is switched on and back off, again leaving the server's data as it
            // started.
            Assert.False(ApiService.GetIsFollower(21, 23));
            Assert.True(await ApiService.SetFollowerAsync(21, 23, true));
            Assert.True(ApiService.GetIsFollower(21, 23));
            Assert.Contains(await ApiService.GetFeedAsync(21, 0, 10), i => i.CreatorUserId == 23);
            Assert.True(await ApiService.SetFollowerAsync(21, 23, false));
            Assert.Contains(await ApiService.GetNewsAsync(), n => n.Title == "Testnyhet");
        }

        [Fact]
        public async Task Forum_ReadsThreadsAndPosts_AndPostsSubscribesReadsAndFlags()
        {
            api.LogIn("anna@test.se");
            // The two flags are off, so all threads come back; further down, the first flag keeps
            // only subscribed threads and the second only unread ones.
            var thread = (await ApiService.GetForumThreadsAsync(0, 10, false, false)).Single(t => t.Id == 51);
            Assert.Equal((2, "Allmänt"), (thread.PostCount, thread.CategoryName));
            Assert.Equal(new[] { 61, 62 }, (await ApiService.GetForumPostsAsync(51, 0, 10)).Select(p => p.Id));
            // The second argument skips that many posts: skipping 1 of [61, 62] leaves 62 alone,
            // even with room for 10.
            Assert.Equal(62, (await ApiService.GetForumPostsAsync(51, 1, 10)).Single().Id);

            // The fifth argument names post 61 as the one replied to, so the new post has
            // ReplyLevel 1 and comes third in the thread, posted by member 21.
            var response = await WebApi.SetForumPost(51, ForumPost.CommentTypeText, "Mitt svar", null, 61, null);
            Assert.True(response.Success, response.Message);
            var posts = await ApiService.GetForumPostsAsync(51, 0, 10);
            Assert.Equal(("Mitt svar", 21, 1), (posts[2].MessageText, posts[2].CreatorUserId, posts[2].ReplyLevel));
            // A message of only whitespace is refused.
            Assert.False((await WebApi.SetForumPost(51, ForumPost.CommentTypeText, " ", null, null, null)).Success);

            Assert.True(await ApiService.SetForumThreadSubscribed(51, true));
            // After subscribing, thread 51 is the only subscribed thread.
            Assert.Single(await ApiService.GetForumThreadsAsync(0, 10, true, false));
            Assert.True(await WebApi.SetLatestPostRead(51));
            // Marking thread 51's latest post read leaves no unread threads at all.
            Assert.Empty(await ApiService.GetForumThreadsAsync(0, 10, false, true));
            Assert.True(await ApiService.FlagForumPostAsync(61));
            // A page of size 1 from offset 0 is post 61, the one just flagged.
            Assert.True((await ApiService.GetForumPostsAsync(51, 0, 1)).Single().FlaggedByQueryingUser);

            // A new thread is posted together with its first post; both get server ids.
            var created = await ApiService.PostNewForumThread(new ForumThreadWrapper
            {
                Thread = new ForumThread { SiteId = 1, CategoryId = 1, Title = "Ny tråd" },
                Post = new ForumPost { MessageText = "Hej alla" },
            });
            Assert.True(created.Thread.Id > 0 && created.Post.Id > 0);
            Assert.Contains(await ApiService.GetCategoryForumThreadsAsync(1, 0, 10), t => t.Id == created.Thread.Id && t.Title == "Ny tråd");
        }

        [Fact]
        public async Task Workouts_ReadWithTrack_AndSaveUpdateDelete()
        {
            api.LogIn("anna@test.se");
            var own = ApiService.GetWorkout(1);
            // Anna's own workout shows her private note.
            Assert.Equal(("Annas runda", "hemligt"), (own.Name, own.NotePrivate));
            Assert.Equal("", ApiService.GetWorkout(2).NotePrivate); // Erik's private note is his
            // Workout 1's stored track has three points, and its second location lies at latitude
            // 60.61.
            Assert.Equal(3, (await ApiService.GetTrackpoints(own.ActivityDataId)).Count);
            Assert.Equal(60.61, ApiService.GetLocations(own.ActivityDataId)[1].Latitude);

            // The two points lie 0.01 degrees of latitude apart: on a 6371 km sphere a degree is
            // about 111.19 km, so about 1112 m, which the server's track must land between 1100
            // and 1125 m.
            var start = new DateTimeOffset(2025, 4, 1, 7, 0, 0, TimeSpan.Zero);
            var activity = new Activity();
            activity.Start(start);
            activity.Add(new T3Location(60.60, 15.62, start));
            activity.Add(new T3Location(60.61, 15.62, start.AddMinutes(6)));
            var saved = ApiService.SaveWorkoutToDalmedor(new WorkoutWrapper
            {
                UserId = 21, Name = "GPS-pass", DateTime = start.DateTime, Sport = new Sport { Id = 0, Name = "Löpning" },
                Distance = 1100, Duration = 360, Friends = new List<int> { 22 }, Activity = activity,
            });
            Assert.True(saved.WorkoutId > 0 && saved.HasMap);
            Assert.Equal("Erik Test", saved.Friends.Single().Name);
            var track = await ApiService.GetTrackpoints(saved.ActivityDataId);
            Assert.Equal(2, track.Count);
            Assert.InRange(track[1].DistanceMeters, 1100, 1125);
            Assert.Equal(saved.WorkoutId, ApiService.GetUserWorkouts(21, 0, 1).Single().WorkoutId);

            // The update carries only id, name, date and distance, and the new name is read back.
            var updated = ApiService.UpdateWorkout(new WorkoutWrapper { WorkoutId = saved.WorkoutId, Name = "Omdöpt", DateTime = start.DateTime, Distance = 1100 });
            Assert.Equal("Omdöpt", ApiService.GetWorkout(updated.WorkoutId).Name);
            Assert.False(ApiService.DeleteWorkout(2)); // Erik's
            // Deleting the saved workout keeps the data as it started; reading it afterwards gives
            // a workout with id 0 rather than null.
            Assert.True(ApiService.DeleteWorkout(saved.WorkoutId));
            Assert.Equal(0, (await ApiService.GetWorkoutAsync(saved.WorkoutId)).WorkoutId);
        }

        [Fact]
        public async Task AnUploadedImage_AndAMembersAvatar_LoadFromTheirUrls()
        {
            api.LogIn("anna@test.se");
            var path = Path.Combine(Path.GetTempPath(), $"dalmedor-api-{Guid.NewGuid():N}.png");
            // The local file is deleted right after the upload, yet its three bytes still load
            // from the image's address, so the server keeps its own copy.
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            Assert.True(await ApiService.AddWorkoutImage(1, new FileResult(path)));
            File.Delete(path);
            var image = ApiService.GetWorkout(1).Images.Single();
            using var http = new HttpClient();
            Assert.Equal(new byte[] { 1, 2, 3 }, await http.GetByteArrayAsync(image.Url));
            // Member 22's avatar address also serves a non-empty body.
            Assert.NotEmpty(await http.GetByteArrayAsync(ApiService.GetDalmedorUser(22).Avatar.Url));
            // Removing the image leaves workout 1 as it started.
            Assert.True(await ApiService.DeleteWorkoutImage(1, image.Id));
        }

        [Fact]
        public void AWorkoutWithEquipment_SavesAndReadsBack_WithItsSportNamed()
        {
            api.LogIn("anna@test.se");
            // The body carries the equipment's ImageSource, which needs Forms started, as the Droid head does on the phone.
            System.Reflection.Assembly.Load("dalmedor.Droid");
            Xamarin.Forms.Forms.Init(null, null);
            // Member 21's selection collection holds exactly one piece of equipment.
            var shoes = ApiService.GetSelectionCollection(21).Equipment.Single();
            shoes.ToggleEquipment = new Xamarin.Forms.Command(() => { }); // as WorkoutEditViewModel sets it
            // The sport is sent with id 0 and no name; the server's reply names it "Löpning".
            var saved = ApiService.SaveWorkoutToDalmedor(new WorkoutWrapper
            {
                UserId = 21, Name = "Med skor", DateTime = new DateTime(2024, 4, 2), Sport = new Sport { Id = 0 },
                Distance = 3000, Equipment = new List<Equipment> { shoes },
            });
            Assert.Equal(("Löpning", "Testskor"), (saved.Sport.Name, saved.Equipments.Single().Name));
            Assert.Equal("Testskor", ApiService.GetWorkout(saved.WorkoutId).Equipments.Single().Name);
            // The workout is deleted so that workout 1 stays the only workout of Anna's that the
            // other tests rely on.
            Assert.True(ApiService.DeleteWorkout(saved.WorkoutId));
        }

        [Fact]
        public async Task Goals_ShowProgress_AndAreAddedUpdatedDeleted()
        {
            var anna = api.LogIn("anna@test.se");
            var goal = (await ApiService.GetGoalsAsync(anna.DalmedorId, "all")).Single(g => g.Name == "Springa 100 km");
            // The goal's current value is 5 km toward a target of 100, which comes back as 5
            // percent.
            Assert.Equal((5.0, 5.0), (goal.CurrentValue, goal.CurrentPercent)); // workout 1: 5 km of 100

            Assert.True(await ApiService.AddNewGoal(new Goal
            {
                Name = "Tre pass", GoalType = GoalType.NumberOfWorkouts, TargetValue = 3, DalmedorIds = new List<int> { 99 },
                DateFrom = new DateTime(2025, 3, 1), DateTo = new DateTime(2025, 3, 31),
            }));
            var added = (await ApiService.GetGoalsAsync(anna.DalmedorId, "all")).Single(g => g.Name == "Tre pass");
            // A workout-count goal for March 2025 starts at 1, so one workout falls within its
            // dates.
            Assert.Equal(1.0, added.CurrentValue);
            // With one workout counted against a target of 2 the goal stands at 1 / 2 = 50
            // percent, compared to one decimal place.
            added.TargetValue = 2;
            Assert.True(await ApiService.SetGoalAsync(added));
            Assert.Equal(50.0, (await ApiService.GetGoalsAsync(anna.DalmedorId, "all")).Single(g => g.Id == added.Id).CurrentPercent, 1);
            // The goal is deleted again, and afterwards it no longer appears in Anna's list.
            Assert.True(await ApiService.DeleteGoalAsync(added));
            Assert.DoesNotContain(await ApiService.GetGoalsAsync(anna.DalmedorId, "all"), g => g.Id == added.Id);
        }

        [Fact]
        public async Task TrainingPlans_ReadDays_AndFollowAFreePlanFromAStartDate()
        {
            var anna = api.LogIn("anna@test.se");
            Assert.Equal(new[] { 1, 2 }, (await ApiService.GetAvailableTrainingPlans(1)).Select(p => p.Id));
            // Plan 1 lasts seven days, indexes 0 to 6 (its personal copy below runs from start to
            // start + 6), so asking for 7 days from index 2 gives only 2 to 6.
            var days = await ApiService.GetTrainingForDaysAsync(1, 2, 7);
            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, days.Select(d => d.DayIndex));
            Assert.Equal("400 m", days[1].SubEntities[0].SubEntities[0].Title);
            Assert.Equal("Intervaller", (await ApiService.GetTrainingPlanEntityAsync(74)).Title);

            // Plan 2 cannot be followed this way and gives null.
            Assert.Null(await ApiService.CreatePersonalTrainingPlanAsync(2, anna.Email, DateTime.Today)); // paid
            // Starting three days ago makes today day index 3, whose title "Dag 4" counts from 1.
            var start = DateTime.Today.AddDays(-3);
            var mine = await ApiService.CreatePersonalTrainingPlanAsync(1, anna.Email, start);
            Assert.Equal(start, mine.FirstDay);
            Assert.Equal(start.AddDays(6), mine.LastDay);
            Assert.Contains(await ApiService.GetMyTrainingPlansAsync(), p => p.Id == mine.Id && p.Plan.Name == "Gratisprogrammet");
            var today = (await ApiService.GetMyTrainingForDay(mine.Id, 3)).Single();
            Assert.Equal(("Dag 4", 74), (today.Title, today.SubEntities[0].TrainingPlanEntityId));
            Assert.Equal(7, (await ApiService.GetMyTrainingForDaysAsync(mine.Id, 0, 7)).Count);

            var session = today.SubEntities[0];
            Assert.True(ApiService.PersonalEntityDone(session.Id, 1));
            Assert.True((await ApiService.GetPersonalTrainingPlanEntityAsync(session.Id)).IsDone);
            // Moving the start to today keeps the plan's seven days: the last day becomes today +
            // 6.
            var moved = await ApiService.UpdatePersonalTrainingPlanStartDateAsync(mine, anna.Id, anna.Email, DateTime.Today);
            Assert.Equal(DateTime.Today.AddDays(6), moved.LastDay);
            Assert.True(await ApiService.DeletePersonalTrainingPlan(mine, anna.Id, anna.Email));
            // A deleted plan reads back as a plan with id 0.
            Assert.Equal(0, (await ApiService.GetMyTrainingPlanAsync(mine.Id)).Id);
        }

        [Fact]
        public async Task Races_ReadRacesAndRegistrations_AndSaveAResultWithItsPlace()
        {
            var anna = api.LogIn("anna@test.se");
            // From a week ago onward, race 31 is the only race.
            Assert.Equal(31, (await ApiService.GetRaces(DateTime.Today.AddDays(-7), DateTime.MaxValue.AddDays(-1))).Single().Id);
            // With false as the second argument the race comes without its image; the one-argument
            // call loads it.
            Assert.Null(ApiService.GetRace(31, false).Image);
            Assert.NotNull(ApiService.GetRace(31).Image);
            Assert.Equal("https://bild.test/31.jpg", ApiService.GetBannerForRace(31).ImageUrl);
            // Registrations are looked up by the person's Id (201), not the DalmedorId.
            Assert.Equal(41, ApiService.GetRegistrationsForPerson(anna.Id).Single().Id);
            Assert.Equal(31, ApiService.GetRegistration(41).RaceId);
            Assert.True(ApiService.GetAppSetings(1, 31).IsPauseAllowed);
            // Registration 41 has no result until the one saved below.
            Assert.Null(ApiService.GetResultForRegistration(41));

            var saved = ApiService.SaveResult(new Result { RegistrationId = 41, TotalMeters = 5000, TotalSeconds = 1400 });
            Assert.True(saved.Id > 0);
            // A time of 1400 s takes place 1 in "Testloppet", and registration 42's result then
            // stands at place 2.
            Assert.Equal((1, "Testloppet"), (saved.Place, saved.RaceName));
            Assert.Equal(1400.0, ApiService.GetResultForRegistration(41).TotalSeconds);
            Assert.Equal(2, ApiService.GetResultForRegistration(42).Place);
        }

        [Fact]
        public void ATestRunsResult_IsStoredWithAnId_AndNotRanked()
        {
            api.LogIn("anna@test.se");
            // Registration id -1 marks a test run: it is stored with an id but with no race and no
            // place.
            var saved = ApiService.SaveResult(new Result { RegistrationId = -1, TotalMeters = 1000, TotalSeconds = 300 });
            Assert.True(saved.Id > 0);
            Assert.Equal((0, 0), (saved.RaceId, saved.Place));
        }

        [Fact]
        public async Task UnreachableServer_GivesTheFailureValuesCallersExpect()
        {
            // Port 0 lets the system choose a free port; stopping the listener at once leaves
            // nothing listening there, so each call below is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // DALMEDOR_URL is read by the whole process, so the finally block points it back at
            // the fixture's server for the tests that run after this one.
            Environment.SetEnvironmentVariable("DALMEDOR_URL", $"http://127.0.0.1:{port}");
            try
            {
                // Each call has its own failure value: a negative number here (unlike 0 for an
                // unknown address), and further down null, an empty list, false, or an object
                // whose id is 0, while the banner still comes back non-null.
                Assert.True(await ApiService.SendMailWithCodeAsync(1, "anna@test.se") < 0);
                Assert.Null(await ApiService.ValidatePasscodeAsync(1, "anna@test.se", 123456));
                Assert.Empty(await ApiService.GetFeedAsync(0, 0, 10));
                Assert.Null(await ApiService.GetGoalsAsync(21, "all"));
                Assert.False(await ApiService.ToggleLikeAsync(1, 21, 7));
                Assert.Equal(0, (await ApiService.GetForumThread(51)).Id);
                Assert.Empty(await ApiService.GetForumPostsAsync(51, 0, 10));
                Assert.False((await WebApi.SetForumPost(51, ForumPost.CommentTypeText, "Hej", null, null, null)).Success);
                Assert.Equal(0, ApiService.GetWorkout(1).WorkoutId);
                Assert.Null(ApiService.SaveWorkoutToDalmedor(new WorkoutWrapper()));
                Assert.False(ApiService.DeleteWorkout(1));
                Assert.Equal(0, (await ApiService.GetMyTrainingPlanAsync(1)).Id);
                Assert.Equal(0, (await ApiService.GetTrainingPlanAsync(1)).Id);
                Assert.Empty(await ApiService.GetMyTrainingPlansAsync());
                Assert.Null(ApiService.GetRace(31));
                Assert.NotNull(ApiService.GetBannerForRace(31));
                Assert.Empty(ApiService.GetRegistrationsForPerson(201));
                Assert.Null(ApiService.SaveResult(new Result { RegistrationId = 41 }));
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALMEDOR_URL", api.Server.Url);
            }
        }
    }
}
