// ApiService: the app's client of the Dalmedor web API (the server replacement in stubs/DalmedorServer
// answers the same calls). It talks HTTP to DalmedorUrl with RestSharp; bodies and answers are the
// app's models as JSON (Newtonsoft.Json). The person logged in is sent as the token the login gave
// (Person.DalmedorToken). A call that fails, the server unreachable included, gives the value its
// callers take as failure (null, false, an empty list, a negative number, an object with Id 0);
// it never throws.
using dalmedor.Enumerations;
using dalmedor.Models;
using dalmedor.Models.Forum;
using dalmedor.Models.Tracking;
using dalmedor.Models.TrainingPlans;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace dalmedor.Services
{
    public static class ApiService
    {
        /// <summary>The API's base address: the setting DALMEDOR_URL, else the public site.</summary>
        public static string DalmedorUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("DALMEDOR_URL");
                return (string.IsNullOrWhiteSpace(url) ? "https://dalmedor.example" : url).TrimEnd('/');
            }
        }

        /// <summary>Where images ("uri:" paths, logos, medals) are served from: the same host.</summary>
        public static string T3Url => DalmedorUrl;

        static readonly JsonSerializerSettings BodySettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            // A model property whose getter throws (a view helper) is left out of the body.
            Error = (sender, e) => e.ErrorContext.Handled = true,
        };

        #region HTTP

        internal static RestRequest Request(Method method, string path, object body = null)
        {
            var request = new RestRequest(path, method);
            var token = Person.GetUser().DalmedorToken;
            if (!string.IsNullOrEmpty(token))
                request.AddHeader("Authorization", "Bearer " + token);
            if (body != null)
                request.AddParameter("application/json", JsonConvert.SerializeObject(body, BodySettings), ParameterType.RequestBody);
            return request;
        }

        static IRestResponse Send(RestRequest request)
        {
            try { return new RestClient(DalmedorUrl).Execute(request); }
            catch (Exception) { return null; }
        }

        internal static async Task<IRestResponse> SendAsync(RestRequest request, CancellationToken token = default)
        {
            try { return await new RestClient(DalmedorUrl).ExecuteAsync(request, token).ConfigureAwait(false); }
            catch (Exception) { return null; }
        }

        internal static T Read<T>(IRestResponse response, T failure)
        {
            if (response == null || !response.IsSuccessful)
                return failure;
            try
            {
                var value = JsonConvert.DeserializeObject<T>(response.Content);
                return value == null ? failure : value;
            }
            catch (Exception)
            {
                return failure;
            }
        }

        /// <summary>The server's reason for a failed call, else the transport's.</summary>
        internal static string ErrorText(IRestResponse response)
        {
            if (response == null)
                return "Ingen kontakt med servern";
            if (response.ResponseStatus != ResponseStatus.Completed)
                return response.ErrorMessage ?? "Ingen kontakt med servern";
            return string.IsNullOrWhiteSpace(response.Content) ? $"{(int)response.StatusCode} {response.StatusDescription}" : response.Content;
        }

        static T Call<T>(Method method, string path, T failure, object body = null) =>
            Read(Send(Request(method, path, body)), failure);

        static async Task<T> CallAsync<T>(Method method, string path, T failure, object body = null, CancellationToken token = default) =>
            Read(await SendAsync(Request(method, path, body), token).ConfigureAwait(false), failure);

        internal static async Task<bool> UploadAsync(string path, FileResult file)
        {
            try
            {
                byte[] bytes;
                using (var stream = await file.OpenReadAsync().ConfigureAwait(false))
                using (var memory = new MemoryStream())
                {
                    await stream.CopyToAsync(memory).ConfigureAwait(false);
                    bytes = memory.ToArray();
                }
                var request = Request(Method.POST, path);
                var name = string.IsNullOrEmpty(file.FileName) ? "image.jpg" : file.FileName;
                request.AddFile("image", bytes, name, name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg");
                return Read(await SendAsync(request).ConfigureAwait(false), false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        static string Q(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

        static string Q(string s) => Uri.EscapeDataString(s ?? "");

        static string Q(bool b) => b ? "true" : "false";

        #endregion

        #region Login, members, organisations

        /// <summary>Mails a login code: 1 when sent, 0 when no account has the address, -1 on failure.</summary>
        public static Task<int> SendMailWithCodeAsync(int orgId, string email) =>
            CallAsync(Method.POST, "api/login/code", -1, new { OrgId = orgId, Email = email });

        /// <summary>The person whose code it is (with a token for later calls); null for a wrong code or failure.</summary>
        public static Task<Person> ValidatePasscodeAsync(int orgId, string email, int code) =>
            CallAsync<Person>(Method.POST, "api/login/validate", null, new { OrgId = orgId, Email = email, Code = code });

        public static DalmedorUser GetDalmedorUser(int id) => Call<DalmedorUser>(Method.GET, $"api/users/{id}", null);

        /// <summary>Whether userId follows otherId.</summary>
        public static bool GetIsFollower(int userId, int otherId) => Call(Method.GET, $"api/users/{userId}/follows/{otherId}", false);

        public static Task<bool> SetFollowerAsync(int userId, int otherId, bool follow) =>
            CallAsync(Method.PUT, $"api/users/{userId}/follows/{otherId}?follow={Q(follow)}", false);

        public static SelectionCollection GetSelectionCollection(int userId) =>
            Call<SelectionCollection>(Method.GET, $"api/users/{userId}/selections", null);

        public static Task<SelectionCollection> GetSelectionCollectionAsync(int userId) =>
            CallAsync<SelectionCollection>(Method.GET, $"api/users/{userId}/selections", null);

        public static Task<List<Organization>> GetOrganizations() =>
            CallAsync(Method.GET, "api/organizations", new List<Organization>());

        #endregion

        #region Feed, likes, comments, news, banners

        /// <summary>Feed items, newest first; userId 0 gives everyone's, else that member's and those they follow.</summary>
        public static Task<List<FeedItem>> GetFeedAsync(int userId, int pos, int count) =>
            CallAsync(Method.GET, $"api/feed?userId={userId}&pos={pos}&count={count}", new List<FeedItem>());

        /// <summary>Likes the item, or takes the like back when userId already likes it.</summary>
        public static Task<bool> ToggleLikeAsync(int itemId, int userId, int objectType) =>
            CallAsync(Method.POST, "api/likes", false, new { ItemId = itemId, UserId = userId, ItemType = objectType });

        public static Task<bool> AddCommentAsync(int userId, int itemId, int itemType, string text) =>
            CallAsync(Method.POST, "api/comments", false, new { UserId = userId, ItemId = itemId, ItemType = itemType, Text = text });

        public static bool DeleteComment(int userId, int commentId, ItemType itemType) =>
            Call(Method.DELETE, $"api/comments/{commentId}?userId={userId}&itemType={(int)itemType}", false);

        /// <summary>All news; null on failure (callers keep their cached news).</summary>
        public static Task<List<News>> GetNewsAsync() => CallAsync<List<News>>(Method.GET, "api/news", null);

        public static List<Banner> GetStartPageBanners(int orgId) =>
            Call(Method.GET, $"api/banners?orgId={orgId}", new List<Banner>());

        /// <summary>The race's banner; an empty Banner when there is none.</summary>
        public static Banner GetBannerForRace(int raceId) => Call(Method.GET, $"api/races/{raceId}/banner", new Banner());

        #endregion

        #region Forum

        public static Task<List<ForumCategory>> GetForumCategoriesAsync() =>
            CallAsync(Method.GET, "api/forum/categories", new List<ForumCategory>());

        public static Task<List<ForumCategory>> GetSiteForumCategoriesAsync(int siteId) =>
            CallAsync(Method.GET, $"api/forum/categories?siteId={siteId}", new List<ForumCategory>());

        /// <summary>Every category with its threads updated within daysBack days.</summary>
        public static Task<List<ForumCategoryThreadWrapper>> GetSiteForumCategoriesThreadsAsync(int daysBack) =>
            CallAsync(Method.GET, $"api/forum/categories/threads?daysBack={daysBack}", new List<ForumCategoryThreadWrapper>());

        /// <summary>Threads, latest activity first; favs: only subscribed ones, hideRead: only unread ones.</summary>
        public static Task<List<ForumThread>> GetForumThreadsAsync(int pos, int count, bool favs, bool hideRead) =>
            CallAsync(Method.GET, $"api/forum/threads?pos={pos}&count={count}&favs={Q(favs)}&hideRead={Q(hideRead)}", new List<ForumThread>());

        public static Task<List<ForumThread>> GetCategoryForumThreadsAsync(int categoryId, int pos, int count) =>
            CallAsync(Method.GET, $"api/forum/threads?categoryId={categoryId}&pos={pos}&count={count}", new List<ForumThread>());

        /// <summary>The thread; an empty ForumThread (Id 0) on failure.</summary>
        public static Task<ForumThread> GetForumThread(int id) => CallAsync(Method.GET, $"api/forum/threads/{id}", new ForumThread());

        /// <summary>Posts in the order written, from the from'th (0-based).</summary>
        public static Task<List<ForumPost>> GetForumPostsAsync(int threadId, int from, int count) =>
            CallAsync(Method.GET, $"api/forum/threads/{threadId}/posts?from={from}&count={count}", new List<ForumPost>());

        public static Task<bool> SetForumThreadSubscribed(int threadId, bool subscribed) =>
            CallAsync(Method.PUT, $"api/forum/threads/{threadId}/subscription?subscribed={Q(subscribed)}", false);

        /// <summary>Marks the thread read up to now for the person logged in.</summary>
        public static Task<bool> SetLatestPostRead(int threadId) => CallAsync(Method.PUT, $"api/forum/threads/{threadId}/read", false);

        public static Task<bool> FlagForumPostAsync(int postId) => CallAsync(Method.POST, $"api/forum/posts/{postId}/flag", false);

        /// <summary>Creates a thread with its first post; on failure Thread and Post have Id 0.</summary>
        public static Task<ForumThreadWrapper> PostNewForumThread(ForumThreadWrapper thread) =>
            CallAsync(Method.POST, "api/forum/threads", new ForumThreadWrapper { Thread = new ForumThread(), Post = new ForumPost() }, thread);

        public static Task<bool> PostForumPostImageAsync(int userId, int threadId, int postId, FileResult photo) =>
            UploadAsync($"api/forum/threads/{threadId}/posts/{postId}/image?userId={userId}", photo);

        #endregion

        #region Workouts

        /// <summary>The workout; an empty Workout (WorkoutId 0) on failure.</summary>
        public static Workout GetWorkout(int id) => Call(Method.GET, $"api/workouts/{id}", new Workout());

        public static Task<Workout> GetWorkoutAsync(int id) => CallAsync(Method.GET, $"api/workouts/{id}", new Workout());

        /// <summary>The member's workouts, newest first, from pos.</summary>
        public static List<WorkoutLight> GetUserWorkouts(int userId, int pos, int count) =>
            Call(Method.GET, $"api/users/{userId}/workouts?pos={pos}&count={count}", new List<WorkoutLight>());

        /// <summary>The saved workout; null on failure.</summary>
        public static Workout SaveWorkoutToDalmedor(WorkoutWrapper workout) => Call<Workout>(Method.POST, "api/workouts", null, workout);

        public static Workout UpdateWorkout(WorkoutWrapper workout) => Call<Workout>(Method.PUT, $"api/workouts/{workout.WorkoutId}", null, workout);

        public static bool DeleteWorkout(int id) => Call(Method.DELETE, $"api/workouts/{id}", false);

        public static Task<bool> AddWorkoutImage(int workoutId, FileResult photo) => UploadAsync($"api/workouts/{workoutId}/images", photo);

        public static Task<bool> DeleteWorkoutImage(int workoutId, int imageId) =>
            CallAsync(Method.DELETE, $"api/workouts/{workoutId}/images/{imageId}", false);

        public static Task<List<Trackpoint>> GetTrackpoints(int activityId) =>
            CallAsync(Method.GET, $"api/activities/{activityId}/trackpoints", new List<Trackpoint>());

        /// <summary>The activity's track as locations.</summary>
        public static List<Location> GetLocations(int activityId) =>
            Call(Method.GET, $"api/activities/{activityId}/trackpoints", new List<Trackpoint>())
                .ConvertAll(t => new Location(t.Latitude, t.Longitude, t.Timestamp));

        #endregion

        #region Goals

        /// <summary>The member's goals with their progress ("all", else only those running today); null on failure.</summary>
        public static Task<List<Goal>> GetGoalsAsync(int userId, string filter, CancellationToken token = default) =>
            CallAsync<List<Goal>>(Method.GET, $"api/users/{userId}/goals?filter={Q(filter)}", null, null, token);

        public static Task<bool> AddNewGoal(Goal goal) => CallAsync(Method.POST, "api/goals", false, goal);

        public static Task<bool> UpdateGoal(Goal goal) => CallAsync(Method.PUT, $"api/goals/{goal.Id}", false, goal);

        /// <summary>Adds a new goal (Id 0) or updates an existing one.</summary>
        public static Task<bool> SetGoalAsync(Goal goal) => goal.Id == 0 ? AddNewGoal(goal) : UpdateGoal(goal);

        public static Task<bool> DeleteGoalAsync(Goal goal) => CallAsync(Method.DELETE, $"api/goals/{goal.Id}", false);

        #endregion

        #region Training plans

        public static Task<List<TrainingPlan>> GetAvailableTrainingPlans(int orgId) =>
            CallAsync(Method.GET, $"api/trainingplans?orgId={orgId}", new List<TrainingPlan>());

        /// <summary>The plan; an empty TrainingPlan (Id 0) on failure.</summary>
        public static Task<TrainingPlan> GetTrainingPlanAsync(int id) => CallAsync(Method.GET, $"api/trainingplans/{id}", new TrainingPlan());

        /// <summary>The plan's days startDayIx..startDayIx+count-1, each with its sessions and their parts.</summary>
        public static Task<List<TrainingPlanEntity>> GetTrainingForDaysAsync(int planId, int startDayIx, int count) =>
            CallAsync(Method.GET, $"api/trainingplans/{planId}/days?start={startDayIx}&count={count}", new List<TrainingPlanEntity>());

        /// <summary>One entity of a plan; on failure one with no media.</summary>
        public static Task<TrainingPlanEntity> GetTrainingPlanEntityAsync(int id) =>
            CallAsync(Method.GET, $"api/trainingplans/entities/{id}", new TrainingPlanEntity { Images = new List<Image>(), Videos = new List<Video>(), Links = new List<Link>() });

        /// <summary>Starts following a free plan from the given day; null on failure.</summary>
        public static Task<PersonalTrainingPlan> CreatePersonalTrainingPlanAsync(int planId, string email, DateTime start) =>
            CallAsync<PersonalTrainingPlan>(Method.POST, "api/personalplans", null, new { TrainingPlanId = planId, Email = email, FirstDay = start.Date });

        public static Task<List<PersonalTrainingPlan>> GetMyTrainingPlansAsync() =>
            CallAsync(Method.GET, "api/personalplans", new List<PersonalTrainingPlan>());

        /// <summary>One of my plans; an empty PersonalTrainingPlan (Id 0, no Plan) on failure.</summary>
        public static Task<PersonalTrainingPlan> GetMyTrainingPlanAsync(int id) =>
            CallAsync(Method.GET, $"api/personalplans/{id}", new PersonalTrainingPlan());

        public static Task<List<PersonalTrainingPlanEntity>> GetMyTrainingForDay(int planId, int dayIx) =>
            GetMyTrainingForDaysAsync(planId, dayIx, 1);

        public static Task<List<PersonalTrainingPlanEntity>> GetMyTrainingForDaysAsync(int planId, int skipDays, int count) =>
            CallAsync(Method.GET, $"api/personalplans/{planId}/days?start={skipDays}&count={count}", new List<PersonalTrainingPlanEntity>());

        /// <summary>One entity of my plans; null on failure.</summary>
        public static Task<PersonalTrainingPlanEntity> GetPersonalTrainingPlanEntityAsync(int id) =>
            CallAsync<PersonalTrainingPlanEntity>(Method.GET, $"api/personalplans/entities/{id}", null);

        /// <summary>Marks a planned session done by the given workout(s).</summary>
        public static bool PersonalEntityDone(int entityId, int workoutId, int t3WorkoutId = 0) =>
            Call(Method.PUT, $"api/personalplans/entities/{entityId}/done", false, new { WorkoutIdDalmedor = workoutId, WorkoutIdT3 = t3WorkoutId });

        /// <summary>The plan moved to start on date; null when that is refused or on failure.</summary>
        public static Task<PersonalTrainingPlan> UpdatePersonalTrainingPlanStartDateAsync(PersonalTrainingPlan plan, int personId, string email, DateTime date) =>
            CallAsync<PersonalTrainingPlan>(Method.PUT, $"api/personalplans/{plan.Id}/start", null, new { PersonId = personId, Email = email, FirstDay = date.Date });

        public static Task<bool> DeletePersonalTrainingPlan(PersonalTrainingPlan plan, int personId, string email) =>
            CallAsync(Method.DELETE, $"api/personalplans/{plan.Id}?personId={personId}&email={Q(email)}", false);

        #endregion

        #region Races, registrations, results

        public static Task<List<Race>> GetRaces(DateTime from, DateTime to, int sportId = 0) =>
            CallAsync(Method.GET, $"api/races?from={Q(from)}&to={Q(to)}&sportId={sportId}", new List<Race>());

        /// <summary>The race, with its Image unless includeImage is false; null on failure.</summary>
        public static Race GetRace(int raceId, bool includeImage = true) =>
            Call<Race>(Method.GET, $"api/races/{raceId}?image={Q(includeImage)}", null);

        public static SendingResult GetRegistration(int registrationId) =>
            Call<SendingResult>(Method.GET, $"api/registrations/{registrationId}", null);

        public static List<Registration> GetRegistrationsForPerson(int personId) =>
            Call(Method.GET, $"api/persons/{personId}/registrations", new List<Registration>());

        /// <summary>The registrations as the server has them now (nothing here caches them).</summary>
        public static List<Registration> RefreshRegistrationsForPerson(int personId) => GetRegistrationsForPerson(personId);

        public static Result GetResultForRegistration(int registrationId) =>
            Call<Result>(Method.GET, $"api/registrations/{registrationId}/result", null);

        /// <summary>The saved result (Id and Place set); null on failure.</summary>
        public static Result SaveResult(Result result) => Call<Result>(Method.POST, "api/results", null, result);

        public static AppSettings GetAppSetings(int orgId, int raceId) =>
            Call<AppSettings>(Method.GET, $"api/appsettings?orgId={orgId}&raceId={raceId}", null);

        #endregion
    }
}
