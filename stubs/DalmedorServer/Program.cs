// DalmedorServer: stands in for the Dalmedor web API, with exactly the endpoints that the app's
// ApiService (dalmedor/src/Services/ApiService.cs) calls. State lives in memory (Store),
// loaded at start from a JSON data file: --data <path>, default data.json beside the binary.
// The login code that the real server would mail is printed on the console (the mail service
// stand-in). Calls that act for "me" take the person from the token given at login
// (Authorization: Bearer <token>). Uploaded images and a blank avatar are served under /Files, at
// addresses on the request's own host. Start: dotnet run --project stubs/DalmedorServer -- --urls http://127.0.0.1:5080
// Tests start it in-process with Program.Start(dataPath), which picks a free 127.0.0.1 port.
using System.Globalization;
using System.Text.Json.Nodes;
using static DalmedorServer.Store;

namespace DalmedorServer;

public sealed record RunningServer(WebApplication App, string Url, Store Store) : IAsyncDisposable
{
    public async ValueTask DisposeAsync()
    {
        await App.StopAsync();
        await App.DisposeAsync();
    }
}

public static class Program
{
    static readonly CultureInfo Sv = CultureInfo.GetCultureInfo("sv-SE");

    /// <summary>The blank picture (a white 1×1 JPEG) served as the avatar of members without one.</summary>
    static readonly byte[] Blank = Convert.FromBase64String("/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDABALDA4MChAODQ4SERATGCgaGBYWGDEjJR0oOjM9PDkzODdASFxOQERXRTc4UG1RV19iZ2hnPk1xeXBkeFxlZ2P/2wBDARESEhgVGC8aGi9jQjhCY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2NjY2P/wAARCAABAAEDASIAAhEBAxEB/8QAFQABAQAAAAAAAAAAAAAAAAAAAAf/xAAUEAEAAAAAAAAAAAAAAAAAAAAA/8QAFAEBAAAAAAAAAAAAAAAAAAAAAP/EABQRAQAAAAAAAAAAAAAAAAAAAAD/2gAMAwEAAhEDEQA/AKAAD//Z");

    public static void Main(string[] args) => Start(args).App.WaitForShutdown();

    /// <summary>Starts the server in this process; the default url takes a free port on 127.0.0.1.</summary>
    public static RunningServer Start(string dataPath, string url = "http://127.0.0.1:0") =>
        Start(new[] { "--data", dataPath, "--urls", url });

    public static RunningServer Start(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var dataPath = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
        var store = new Store(dataPath);
        var app = builder.Build();
        app.Use(async (ctx, next) =>
        {
            Store.Host.Value = $"{ctx.Request.Scheme}://{ctx.Request.Host}";
            await next(ctx);
        });
        Map(app, store);
        app.Start();
        var url = app.Urls.First();
        Console.WriteLine($"DalmedorServer lyssnar på {url} (data: {dataPath})");
        return new RunningServer(app, url, store);
    }

    static IResult Found(JsonNode? n) => n == null ? Results.NotFound() : Results.Json(n);

    static IResult Fail(int status, string? text = null) =>
        text == null ? Results.StatusCode(status) : Results.Text(text, statusCode: status);

    static JsonArray Arr(IEnumerable<JsonNode?> items) => new(items.Select(i => i?.DeepClone()).ToArray());

    static bool SameText(string? a, string? b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    static JsonObject? Me(HttpContext ctx, Store db)
    {
        var h = ctx.Request.Headers.Authorization.ToString();
        return h.StartsWith("Bearer ") && db.Tokens.TryGetValue(h[7..], out var personId) ? db.Person(personId) : null;
    }

    /// <summary>The caller's Dalmedor user id; 0 without a valid token.</summary>
    static int MyUserId(HttpContext ctx, Store db) => Int(Me(ctx, db), "DalmedorId");

    static void Map(WebApplication app, Store db)
    {
        IResult Locked(Func<IResult> f)
        {
            lock (db)
                return f();
        }

        // ---- Login: a code "mailed" (printed), then checked -------------------------------------
        app.MapPost("/api/login/code", (JsonObject body) => Locked(() =>
        {
            var email = Str(body, "Email") ?? "";
            if (!db.All("persons").Any(p => SameText(Str(p, "Email"), email)))
                return Results.Json(0);
            var code = Random.Shared.Next(0, 1_000_000);
            db.Codes[email] = code;
            Console.WriteLine($"E-post till {email}: Din inloggningskod till Dalmedor är {code:D6}");
            return Results.Json(1);
        }));

        app.MapPost("/api/login/validate", (JsonObject body) => Locked(() =>
        {
            var email = Str(body, "Email") ?? "";
            if (!db.Codes.TryGetValue(email, out var code) || code != Int(body, "Code"))
                return Results.Unauthorized();
            db.Codes.Remove(email);
            var person = Copy(db.All("persons").First(p => SameText(Str(p, "Email"), email)))!;
            var token = Guid.NewGuid().ToString("N");
            db.Tokens[token] = Int(person, "Id");
            person["DalmedorToken"] = token;
            return Results.Json(person);
        }));

        // ---- Members, follows, choices, organisations -------------------------------------------
        app.MapGet("/api/users/{id:int}", (int id) => Locked(() => Found(db.User(id))));

        app.MapGet("/api/users/{id:int}/follows/{other:int}", (int id, int other) => Locked(() =>
            Results.Json(db.All("follows").Any(f => Int(f, "Follower") == id && Int(f, "Followed") == other))));

        app.MapPut("/api/users/{id:int}/follows/{other:int}", (HttpContext ctx, int id, int other, bool follow) => Locked(() =>
        {
            if (id == 0 || id != MyUserId(ctx, db))
                return Fail(403);
            if (db.Find("users", other) == null || other == id)
                return Results.NotFound();
            db.Remove("follows", f => Int(f, "Follower") == id && Int(f, "Followed") == other);
            if (follow)
                db.List("follows").Add(new JsonObject { ["Follower"] = id, ["Followed"] = other });
            return Results.Json(true);
        }));

        app.MapGet("/api/users/{id:int}/selections", (int id) => Locked(() =>
        {
            if (db.Find("users", id) == null)
                return Results.NotFound();
            var types = db.All("workoutTypes");
            return Results.Json(new JsonObject
            {
                ["Sports"] = Arr(db.All("sports")),
                ["MainWorkoutTypes"] = Arr(types.Where(t => !Bool(t, "UserGenerated"))),
                ["UserWorkoutTypes"] = Arr(types.Where(t => Bool(t, "UserGenerated") && Int(t, "UserId") == id)),
                ["Equipment"] = Arr(db.All("equipment").Where(e => Int(e, "PersonId") == id)),
                ["Friends"] = Arr(db.All("follows").Where(f => Int(f, "Follower") == id).Select(f => db.User(Int(f, "Followed"))).Where(u => u != null)),
                ["Routes"] = Arr(db.All("routes").Where(r => Int(r, "UserId") == id)),
            });
        }));

        app.MapGet("/api/organizations", () => Locked(() => Results.Json(Arr(db.All("organizations")))));

        // ---- Pictures: uploaded images, and the blank avatar ------------------------------------
        app.MapGet("/Files/images/{name}", (string name) => Locked(() =>
            db.Files.TryGetValue(name, out var f) ? Results.File(f.Data, f.Type) : Results.NotFound()));

        // The name is not read, so every avatar address, whoever it names, gets the same blank
        // picture.
        app.MapGet("/Files/avatar_100/{name}", (string name) => Results.File(Blank, "image/jpeg"));

        // ---- Feed, likes, comments, news, banners ---------------------------------------------
        app.MapGet("/api/feed", (HttpContext ctx, int userId, int pos, int count) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            var items = db.All("workouts").Select(w => WorkoutFeedItem(db, w, me))
                .Concat(db.All("feed").Select(f => FeedItem(db, f, me)));
            if (userId > 0)
            {
                // A member's feed: their own items and those of the members they follow.
                var creators = db.All("follows").Where(f => Int(f, "Follower") == userId).Select(f => Int(f, "Followed")).Append(userId).ToHashSet();
                items = items.Where(i => creators.Contains(Int(i, "CreatorUserId")));
            }
            return Results.Json(Arr(items.OrderByDescending(i => Date(i, "EventTime")).Skip(pos).Take(count)));
        }));

        app.MapPost("/api/likes", (HttpContext ctx, JsonObject body) => Locked(() =>
        {
            int user = Int(body, "UserId"), type = Int(body, "ItemType"), id = Int(body, "ItemId");
            if (user == 0 || user != MyUserId(ctx, db))
                return Fail(403);
            if (!ItemExists(db, type, id))
                return Results.NotFound();
            bool Match(JsonObject l) => Int(l, "UserId") == user && Int(l, "ItemType") == type && Int(l, "ItemId") == id;
            if (db.All("likes").Any(Match))
                db.Remove("likes", Match);
            else
                db.List("likes").Add(new JsonObject { ["UserId"] = user, ["ItemType"] = type, ["ItemId"] = id });
            return Results.Json(true);
        }));

        app.MapPost("/api/comments", (HttpContext ctx, JsonObject body) => Locked(() =>
        {
            int user = Int(body, "UserId"), type = Int(body, "ItemType"), id = Int(body, "ItemId");
            var text = Str(body, "Text")?.Trim();
            if (user == 0 || user != MyUserId(ctx, db))
                return Fail(403);
            if (string.IsNullOrEmpty(text))
                return Fail(400, "Kommentaren är tom");
            if (!ItemExists(db, type, id))
                return Results.NotFound();
            db.Add("comments", new JsonObject { ["ItemType"] = type, ["ItemId"] = id, ["UserId"] = user, ["DateTime"] = Iso(DateTime.Now), ["Comment"] = text }, "CommentId");
            return Results.Json(true);
        }));

        app.MapDelete("/api/comments/{id:int}", (HttpContext ctx, int id, int userId, int itemType) => Locked(() =>
        {
            var c = db.Find("comments", id, "CommentId");
            if (c == null || Int(c, "ItemType") != itemType)
                return Results.NotFound();
            if (Int(c, "UserId") != userId || userId != MyUserId(ctx, db))
                return Fail(403);
            db.Remove("comments", o => o == c);
            return Results.Json(true);
        }));

        app.MapGet("/api/news", () => Locked(() => Results.Json(Arr(db.All("news")))));

        app.MapGet("/api/banners", (int orgId) => Locked(() => Results.Json(Arr(db.All("banners").Where(b => Int(b, "OrgId") == orgId)))));

        app.MapGet("/api/races/{id:int}/banner", (int id) => Locked(() => Found(db.All("banners").FirstOrDefault(b => Int(b, "RaceId") == id))));

        // ---- Forum --------------------------------------------------------------------------
        app.MapGet("/api/forum/categories", (int siteId = 0) => Locked(() =>
            Results.Json(Arr(db.All("forumCategories").Where(c => siteId == 0 || Int(c, "SiteId") == siteId).OrderBy(c => Int(c, "SortOrder"))))));

        app.MapGet("/api/forum/categories/threads", (HttpContext ctx, int daysBack) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            var since = DateTime.Now.AddDays(-daysBack);
            var threads = db.All("forumThreads").Select(t => Thread(db, t, me)).Where(t => Date(t, "LastUpdated") >= since)
                .OrderByDescending(t => Date(t, "LastUpdated")).ToList();
            return Results.Json(Arr(db.All("forumCategories").OrderBy(c => Int(c, "SortOrder")).Select(c => new JsonObject
            {
                ["Category"] = Copy(c),
                ["Threads"] = Arr(threads.Where(t => Int(t, "CategoryId") == Int(c, "Id"))),
            })));
        }));

        app.MapGet("/api/forum/threads", (HttpContext ctx, int pos, int count, bool favs = false, bool hideRead = false, int categoryId = 0) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            var threads = db.All("forumThreads").Where(t => categoryId == 0 || Int(t, "CategoryId") == categoryId).Select(t => Thread(db, t, me));
            if (favs)
                threads = threads.Where(t => Bool(t, "SubscribedByQueryingUser"));
            if (hideRead)
                threads = threads.Where(t => Bool(t, "UnreadByQueryingUser"));
            return Results.Json(Arr(threads.OrderByDescending(t => Date(t, "LastUpdated")).Skip(pos).Take(count)));
        }));

        app.MapPost("/api/forum/threads", (HttpContext ctx, JsonObject body) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            if (me == 0)
                return Fail(403);
            var t = body["Thread"] as JsonObject;
            var title = Str(t, "Title")?.Trim();
            var text = Str(body["Post"], "MessageText")?.Trim();
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(text))
                return Fail(400, "Rubrik eller text saknas");
            if (db.Find("forumCategories", Int(t, "CategoryId")) == null)
                return Fail(400, "Kategorin finns inte");
            var now = Iso(DateTime.Now);
            var thread = db.Add("forumThreads", new JsonObject
            {
                ["SiteId"] = Int(t, "SiteId"), ["CategoryId"] = Int(t, "CategoryId"), ["Title"] = title,
                ["RaceId"] = Int(t, "RaceId"), ["CreatorUserId"] = me, ["Blocked"] = false, ["LastUpdated"] = now,
            });
            var post = db.Add("forumPosts", new JsonObject
            {
                ["ForumThreadId"] = Int(thread, "Id"), ["CreatorUserId"] = me, ["MessageText"] = text,
                ["CreatedAt"] = now, ["InReplyToForumPostId"] = 0,
            });
            return Results.Json(new JsonObject { ["Thread"] = Thread(db, thread, me), ["Post"] = Post(db, post, me) });
        }));

        app.MapGet("/api/forum/threads/{id:int}", (HttpContext ctx, int id) => Locked(() =>
        {
            var t = db.Find("forumThreads", id);
            return Found(t == null ? null : Thread(db, t, MyUserId(ctx, db)));
        }));

        app.MapGet("/api/forum/threads/{id:int}/posts", (HttpContext ctx, int id, int from, int count) => Locked(() =>
        {
            if (db.Find("forumThreads", id) == null)
                return Results.NotFound();
            var me = MyUserId(ctx, db);
            var posts = db.All("forumPosts").Where(p => Int(p, "ForumThreadId") == id).OrderBy(p => Date(p, "CreatedAt"))
                .Select((p, i) =>
                {
                    var v = Post(db, p, me);
                    v["PostNumber"] = i + 1;
                    return v;
                });
            return Results.Json(Arr(posts.Skip(from).Take(count)));
        }));

        app.MapPut("/api/forum/threads/{id:int}/subscription", (HttpContext ctx, int id, bool subscribed) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            if (me == 0)
                return Fail(403);
            if (db.Find("forumThreads", id) == null)
                return Results.NotFound();
            db.Remove("subscriptions", s => Int(s, "UserId") == me && Int(s, "ThreadId") == id);
            if (subscribed)
                db.List("subscriptions").Add(new JsonObject { ["UserId"] = me, ["ThreadId"] = id });
            return Results.Json(true);
        }));

        app.MapPut("/api/forum/threads/{id:int}/read", (HttpContext ctx, int id) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            if (me == 0)
                return Fail(403);
            if (db.Find("forumThreads", id) == null)
                return Results.NotFound();
            db.Remove("threadReads", r => Int(r, "UserId") == me && Int(r, "ThreadId") == id);
            db.List("threadReads").Add(new JsonObject { ["UserId"] = me, ["ThreadId"] = id, ["ReadAt"] = Iso(DateTime.Now) });
            return Results.Json(true);
        }));

        app.MapPost("/api/forum/posts", (HttpContext ctx, JsonObject body) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            if (me == 0)
                return Fail(403, "Du är inte inloggad");
            var threadId = Int(body, "ForumThreadId");
            var thread = db.Find("forumThreads", threadId);
            if (thread == null)
                return Fail(404, "Tråden finns inte");
            if (Bool(thread, "Blocked"))
                return Fail(400, "Tråden är låst");
            var text = Str(body, "MessageText")?.Trim();
            if (string.IsNullOrEmpty(text))
                return Fail(400, "Inlägget är tomt");
            var replyTo = Int(body, "InReplyToForumPostId");
            if (replyTo > 0 && Int(db.Find("forumPosts", replyTo), "ForumThreadId") != threadId)
                return Fail(400, "Inlägget som besvaras finns inte i tråden");
            var post = db.Add("forumPosts", new JsonObject
            {
                ["ForumThreadId"] = threadId, ["CreatorUserId"] = me, ["MessageText"] = text,
                ["CreatedAt"] = Iso(DateTime.Now), ["InReplyToForumPostId"] = replyTo,
            });
            return Results.Json(Post(db, post, me));
        }));

        app.MapPost("/api/forum/threads/{threadId:int}/posts/{postId:int}/image", async (HttpContext ctx, int threadId, int postId, int userId) =>
        {
            var image = await ReadImage(ctx);
            return Locked(() =>
            {
                var post = db.Find("forumPosts", postId);
                if (post == null || Int(post, "ForumThreadId") != threadId)
                    return Results.NotFound();
                if (Int(post, "CreatorUserId") != userId || userId != MyUserId(ctx, db))
                    return Fail(403);
                if (image == null)
                    return Fail(400, "Bilden saknas");
                post["PostImageName"] = image.Value.Name;
                post["PostImage"] = Image(db, image.Value);
                return Results.Json(true);
            });
        });

        app.MapPost("/api/forum/posts/{id:int}/flag", (HttpContext ctx, int id) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            if (me == 0)
                return Fail(403);
            if (db.Find("forumPosts", id) == null)
                return Results.NotFound();
            if (!db.All("flags").Any(f => Int(f, "UserId") == me && Int(f, "PostId") == id))
                db.List("flags").Add(new JsonObject { ["UserId"] = me, ["PostId"] = id });
            return Results.Json(true);
        }));

        // ---- Workouts and their GPS tracks ------------------------------------------------------
        app.MapGet("/api/workouts/{id:int}", (HttpContext ctx, int id) => Locked(() =>
        {
            var w = db.Find("workouts", id, "WorkoutId");
            return Found(w == null ? null : WorkoutView(db, w, MyUserId(ctx, db)));
        }));

        app.MapGet("/api/users/{id:int}/workouts", (HttpContext ctx, int id, int pos, int count) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            var list = db.All("workouts").Where(w => Int(w, "UserId") == id).OrderByDescending(w => Date(w, "DateTime")).Skip(pos).Take(count)
                .Select(w =>
                {
                    // A WorkoutLight: the workout with its sport and type named.
                    var v = Copy(w)!;
                    v["SportId"] = Int(w["Sport"], "Id");
                    v["SportName"] = Str(w["Sport"], "Name");
                    v["SportColor"] = Str(w["Sport"], "SportColor");
                    v["WorkoutTypeName"] = Str(w["WorkoutType"], "Name");
                    if (id != me)
                        v["NotePrivate"] = "";
                    return v;
                });
            return Results.Json(Arr(list));
        }));

        app.MapPost("/api/workouts", (HttpContext ctx, JsonObject body) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            if (me == 0 || (Int(body, "UserId") != 0 && Int(body, "UserId") != me))
                return Fail(403);
            var w = new JsonObject { ["UserId"] = me, ["Images"] = new JsonArray() };
            Fill(db, w, body);
            db.Add("workouts", w, "WorkoutId");
            return Results.Json(WorkoutView(db, w, me));
        }));

        app.MapPut("/api/workouts/{id:int}", (HttpContext ctx, int id, JsonObject body) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            var w = db.Find("workouts", id, "WorkoutId");
            if (w == null)
                return Results.NotFound();
            if (Int(w, "UserId") != me)
                return Fail(403);
            Fill(db, w, body);
            return Results.Json(WorkoutView(db, w, me));
        }));

        app.MapDelete("/api/workouts/{id:int}", (HttpContext ctx, int id) => Locked(() =>
        {
            var w = db.Find("workouts", id, "WorkoutId");
            if (w == null)
                return Results.NotFound();
            if (Int(w, "UserId") != MyUserId(ctx, db))
                return Fail(403);
            db.Remove("workouts", o => o == w);
            db.Remove("likes", l => Int(l, "ItemType") == 7 && Int(l, "ItemId") == id);
            db.Remove("comments", c => Int(c, "ItemType") == 7 && Int(c, "ItemId") == id);
            return Results.Json(true);
        }));

        app.MapPost("/api/workouts/{id:int}/images", async (HttpContext ctx, int id) =>
        {
            var image = await ReadImage(ctx);
            return Locked(() =>
            {
                var w = db.Find("workouts", id, "WorkoutId");
                if (w == null)
                    return Results.NotFound();
                if (Int(w, "UserId") != MyUserId(ctx, db))
                    return Fail(403);
                if (image == null)
                    return Fail(400, "Bilden saknas");
                if (w["Images"] is not JsonArray images)
                    w["Images"] = images = new JsonArray();
                images.Add(Image(db, image.Value));
                return Results.Json(true);
            });
        });

        app.MapDelete("/api/workouts/{id:int}/images/{imageId:int}", (HttpContext ctx, int id, int imageId) => Locked(() =>
        {
            var w = db.Find("workouts", id, "WorkoutId");
            var image = (w?["Images"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault(i => Int(i, "Id") == imageId);
            if (image == null)
                return Results.NotFound();
            if (Int(w, "UserId") != MyUserId(ctx, db))
                return Fail(403);
            w!["Images"]!.AsArray().Remove(image);
            return Results.Json(true);
        }));

        app.MapGet("/api/activities/{id:int}/trackpoints", (int id) => Locked(() => Found(db.Find("activities", id)?["Trackpoints"]?.DeepClone())));

        // ---- Goals ------------------------------------------------------------------------------
        app.MapGet("/api/users/{id:int}/goals", (HttpContext ctx, int id, string filter) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            var goals = db.All("goals").Where(g => Int(g, "UserId") == id && (id == me || !Bool(g, "IsPrivate"))).Select(g => Progress(db, g));
            if (filter != "all")
                goals = goals.Where(g => Date(g, "DateFrom")?.Date <= DateTime.Today && Date(g, "DateTo")?.Date >= DateTime.Today);
            return Results.Json(Arr(goals));
        }));

        app.MapPost("/api/goals", (HttpContext ctx, JsonObject body) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            if (me == 0)
                return Fail(403);
            var goal = Copy(body)!;
            goal["UserId"] = me;
            db.Add("goals", goal);
            return Results.Json(true);
        }));

        app.MapPut("/api/goals/{id:int}", (HttpContext ctx, int id, JsonObject body) => Locked(() =>
        {
            var me = MyUserId(ctx, db);
            var old = db.Find("goals", id);
            if (old == null)
                return Results.NotFound();
            if (Int(old, "UserId") != me)
                return Fail(403);
            var goal = Copy(body)!;
            goal["Id"] = id;
            goal["UserId"] = me;
            var list = db.List("goals");
            list[list.IndexOf(old)] = goal;
            return Results.Json(true);
        }));

        app.MapDelete("/api/goals/{id:int}", (HttpContext ctx, int id) => Locked(() =>
        {
            var goal = db.Find("goals", id);
            if (goal == null)
                return Results.NotFound();
            if (Int(goal, "UserId") != MyUserId(ctx, db))
                return Fail(403);
            db.Remove("goals", g => g == goal);
            return Results.Json(true);
        }));

        // ---- Training plans and personal plans ---------------------------------------------------
        app.MapGet("/api/trainingplans", (int orgId) => Locked(() =>
            Results.Json(Arr(db.All("trainingPlans").Where(p => Int(p, "OrganizationId") == orgId)))));

        app.MapGet("/api/trainingplans/{id:int}", (int id) => Locked(() => Found(Copy(db.Find("trainingPlans", id)))));

        app.MapGet("/api/trainingplans/{id:int}/days", (int id, int start, int count) => Locked(() =>
        {
            var plan = db.Find("trainingPlans", id);
            if (plan == null)
                return Results.NotFound();
            var days = Enumerable.Range(start, Math.Max(0, count)).Where(ix => ix >= 0 && ix < Int(plan, "TotalDayCount"));
            return Results.Json(Arr(days.Select(ix => PlanDay(db, id, ix))));
        }));

        app.MapGet("/api/trainingplans/entities/{id:int}", (int id) => Locked(() => Found(Copy(FindEntity(db.All("trainingPlanDays"), id)))));

        app.MapPost("/api/personalplans", (JsonObject body) => Locked(() =>
        {
            var person = db.All("persons").FirstOrDefault(p => SameText(Str(p, "Email"), Str(body, "Email")));
            var plan = db.Find("trainingPlans", Int(body, "TrainingPlanId"));
            var first = Date(body, "FirstDay")?.Date;
            if (person == null || plan == null || first == null)
                return Results.NotFound();
            // Only free plans are followed from the app; the others are bought in the web shop.
            if (Int(plan, "PriceModelId") == 0 || Dbl(plan, "PriceInclVat") != 0)
                return Fail(400, "Programmet köps i webbshoppen");
            var dayCount = Int(plan, "TotalDayCount");
            var personal = db.Add("personalPlans", new JsonObject
            {
                ["PersonId"] = Int(person, "Id"), ["EmailAddress"] = Str(person, "Email"), ["TrainingPlanId"] = Int(plan, "Id"),
                ["FirstDay"] = Iso(first.Value), ["LastDay"] = Iso(first.Value.AddDays(dayCount - 1)), ["Created"] = Iso(DateTime.Now),
            });
            for (var ix = 0; ix < dayCount; ix++)
                db.List("personalPlanDays").Add(Personalize(db, PlanDay(db, Int(plan, "Id"), ix), Int(personal, "Id"), 0, ix));
            return Results.Json(PersonalPlan(db, personal));
        }));

        app.MapGet("/api/personalplans", (HttpContext ctx) => Locked(() =>
        {
            var me = Me(ctx, db);
            if (me == null)
                return Fail(401);
            return Results.Json(Arr(db.All("personalPlans").Where(p => Int(p, "PersonId") == Int(me, "Id")).Select(p => PersonalPlan(db, p))));
        }));

        app.MapGet("/api/personalplans/{id:int}", (HttpContext ctx, int id) => Locked(() =>
        {
            var p = OwnPlan(db, ctx, id);
            return Found(p == null ? null : PersonalPlan(db, p));
        }));

        app.MapGet("/api/personalplans/{id:int}/days", (HttpContext ctx, int id, int start, int count) => Locked(() =>
        {
            if (OwnPlan(db, ctx, id) == null)
                return Results.NotFound();
            return Results.Json(Arr(db.All("personalPlanDays")
                .Where(d => Int(d, "PersonalTrainingPlanId") == id && Int(d, "DayIndex") >= start && Int(d, "DayIndex") < start + count)
                .OrderBy(d => Int(d, "DayIndex"))));
        }));

        app.MapGet("/api/personalplans/entities/{id:int}", (HttpContext ctx, int id) => Locked(() =>
        {
            var e = FindEntity(db.All("personalPlanDays"), id);
            return Found(e != null && OwnPlan(db, ctx, Int(e, "PersonalTrainingPlanId")) != null ? Copy(e) : null);
        }));

        app.MapPut("/api/personalplans/entities/{id:int}/done", (HttpContext ctx, int id, JsonObject body) => Locked(() =>
        {
            var e = FindEntity(db.All("personalPlanDays"), id);
            if (e == null || OwnPlan(db, ctx, Int(e, "PersonalTrainingPlanId")) == null)
                return Results.NotFound();
            e["IsDone"] = true;
            e["WorkoutIdDalmedor"] = Int(body, "WorkoutIdDalmedor");
            e["WorkoutIdT3"] = Int(body, "WorkoutIdT3");
            return Results.Json(true);
        }));

        app.MapPut("/api/personalplans/{id:int}/start", (HttpContext ctx, int id, JsonObject body) => Locked(() =>
        {
            var p = OwnPlan(db, ctx, id, Int(body, "PersonId"), Str(body, "Email"));
            var first = Date(body, "FirstDay")?.Date;
            if (p == null || first == null)
                return Results.NotFound();
            var plan = db.Find("trainingPlans", Int(p, "TrainingPlanId"));
            if (Date(p, "LastDay") < DateTime.Today)
                return Fail(400, "Programmet är avslutat");
            var last = first.Value.AddDays(Int(plan, "TotalDayCount") - 1);
            if (Date(plan, "DefaultTargetDate") is DateTime target && last > target.Date)
                return Fail(400, "För få dagar kvar till loppet");
            p["FirstDay"] = Iso(first.Value);
            p["LastDay"] = Iso(last);
            return Results.Json(PersonalPlan(db, p));
        }));

        app.MapDelete("/api/personalplans/{id:int}", (HttpContext ctx, int id, int personId, string email) => Locked(() =>
        {
            var p = OwnPlan(db, ctx, id, personId, email);
            if (p == null)
                return Results.NotFound();
            db.Remove("personalPlans", o => o == p);
            db.Remove("personalPlanDays", d => Int(d, "PersonalTrainingPlanId") == id);
            return Results.Json(true);
        }));

        // ---- Races, registrations, results, app settings ---------------------------------------
        app.MapGet("/api/races", (DateTime from, DateTime to, int sportId = 0) => Locked(() =>
            Results.Json(Arr(db.All("races")
                .Where(r => Date(r, "DateTime") is DateTime d && d >= from && d <= to && (sportId == 0 || Int(r, "SportId") == sportId))
                .OrderBy(r => Date(r, "DateTime"))))));

        app.MapGet("/api/races/{id:int}", (int id, bool image = true) => Locked(() =>
        {
            var race = Copy(db.Find("races", id));
            if (!image)
                race?.Remove("Image");
            return Found(race);
        }));

        app.MapGet("/api/registrations/{id:int}", (int id) => Locked(() => Found(Copy(db.Find("registrations", id)))));

        app.MapGet("/api/persons/{id:int}/registrations", (int id) => Locked(() =>
            Results.Json(Arr(db.All("registrations").Where(r => Int(r, "PersonId") == id)))));

        app.MapGet("/api/registrations/{id:int}/result", (int id) => Locked(() =>
            Found(Copy(db.All("results").FirstOrDefault(r => Int(r, "RegistrationId") == id)))));

        app.MapPost("/api/results", (HttpContext ctx, JsonObject body) => Locked(() =>
        {
            // A test run (registration -1, TrackingPage) is in no race: kept as the runner's, not ranked.
            if (Int(body, "RegistrationId") == -1)
            {
                var me = Me(ctx, db);
                if (me == null)
                    return Fail(403);
                var run = Copy(body)!;
                run["PersonId"] = Int(me, "Id");
                run["RaceId"] = 0;
                run["CreatedAt"] = Iso(DateTime.Now);
                return Results.Json(Copy(db.Add("results", run)));
            }
            var reg = db.Find("registrations", Int(body, "RegistrationId"));
            if (reg == null)
                return Results.NotFound();
            if (Int(Me(ctx, db), "Id") != Int(reg, "PersonId"))
                return Fail(403);
            var raceId = Int(reg, "RaceId");
            var race = db.Find("races", raceId);
            // The latest result of a registration is its result in the race.
            db.Remove("results", r => Int(r, "RegistrationId") == Int(reg, "Id"));
            var result = Copy(body)!;
            result["RaceId"] = raceId;
            result["PersonId"] = Int(reg, "PersonId");
            result["RaceName"] = Str(race, "Name") ?? Str(reg, "RaceName");
            result["CreatedAt"] = Iso(DateTime.Now);
            db.Add("results", result);
            var inRace = db.All("results").Where(r => Int(r, "RaceId") == raceId);
            var place = 1;
            foreach (var r in Bool(race, "TimeRace") ? inRace.OrderByDescending(r => Dbl(r, "TotalMeters")) : inRace.OrderBy(r => Dbl(r, "TotalSeconds")))
                r["Place"] = place++;
            return Results.Json(Copy(result));
        }));

        app.MapGet("/api/appsettings", (int orgId, int raceId) => Locked(() =>
        {
            var all = db.All("appSettings").Where(s => Int(s, "OrgId") == orgId).ToList();
            return Found(all.FirstOrDefault(s => Int(s, "RaceId") == raceId) ?? all.FirstOrDefault(s => Int(s, "RaceId") == 0));
        }));
    }

    // ---- Views the endpoints answer with --------------------------------------------------------

    static bool ItemExists(Store db, int type, int id) => type switch
    {
        7 => db.Find("workouts", id, "WorkoutId") != null,
        6 => db.Find("forumPosts", id) != null,
        _ => db.All("feed").Any(f => Int(f, "ItemType") == type && Int(f, "ItemId") == id),
    };

    static JsonArray Comments(Store db, int type, int id) => Arr(db.All("comments")
        .Where(c => Int(c, "ItemType") == type && Int(c, "ItemId") == id).OrderBy(c => Date(c, "DateTime"))
        .Select(c => new JsonObject
        {
            ["CommentId"] = Int(c, "CommentId"), ["User"] = db.User(Int(c, "UserId")),
            ["DateTime"] = c["DateTime"]?.DeepClone(), ["Comment"] = Str(c, "Comment"),
        }));

    static void AddSocial(Store db, JsonObject item, int type, int id, int me)
    {
        var likes = db.All("likes").Where(l => Int(l, "ItemType") == type && Int(l, "ItemId") == id).ToList();
        item["Comments"] = Comments(db, type, id);
        item["LikesCount"] = likes.Count;
        item["LikedByQueryingUser"] = likes.Any(l => Int(l, "UserId") == me);
    }

    static JsonObject FeedItem(Store db, JsonObject f, int me)
    {
        var item = Copy(f)!;
        var user = db.User(Int(f, "CreatorUserId"));
        item["UserName"] ??= Str(user, "Name") ?? "";
        item["Avatar"] ??= user?["Avatar"]?.DeepClone() ?? new JsonObject { ["Url"] = "" };
        AddSocial(db, item, Int(f, "ItemType"), Int(f, "ItemId"), me);
        return item;
    }

    static JsonObject WorkoutFeedItem(Store db, JsonObject w, int me)
    {
        var id = Int(w, "WorkoutId");
        var user = db.User(Int(w, "UserId"));
        var name = Str(w, "Name");
        var item = new JsonObject
        {
            ["Id"] = id,
            ["EventHeader"] = string.IsNullOrWhiteSpace(name) ? Str(w["Sport"], "Name") ?? "" : name,
            ["EventSubHeader"] = SubHeader(w),
            ["EventText"] = Str(w, "NotePublic") ?? "",
            ["EventTime"] = w["DateTime"]?.DeepClone(),
            ["CreatorUserId"] = Int(w, "UserId"),
            ["UserName"] = Str(user, "Name") ?? "",
            ["ItemType"] = 7,
            ["ItemId"] = id,
            ["Avatar"] = user?["Avatar"]?.DeepClone() ?? new JsonObject { ["Url"] = "" },
            ["UserSex"] = Int(user, "Gender"),
            ["CreatorUserIsStarMember"] = Date(user, "StarMemberDate") > DateTime.Now,
        };
        AddSocial(db, item, 7, id, me);
        return item;
    }

    /// <summary>"5,0 km • 0:25:00 • 5:00&nbsp;min/km", the way the app's feed shortens it.</summary>
    static string SubHeader(JsonObject w)
    {
        double meters = Dbl(w, "Distance"), seconds = Dbl(w, "Duration");
        var parts = new List<string>();
        if (meters > 0)
            parts.Add((meters / 1000).ToString("0.0", Sv) + " km");
        if (seconds > 0)
            parts.Add(TimeSpan.FromSeconds(Math.Round(seconds)).ToString(@"h\:mm\:ss"));
        if (meters > 0 && seconds > 0)
            parts.Add(TimeSpan.FromSeconds(Math.Round(seconds / (meters / 1000))).ToString(@"m\:ss") + "&nbsp;min/km");
        return string.Join(" • ", parts);
    }

    static JsonObject Thread(Store db, JsonObject t, int me)
    {
        var id = Int(t, "Id");
        var v = Copy(t)!;
        var posts = db.All("forumPosts").Where(p => Int(p, "ForumThreadId") == id).OrderBy(p => Date(p, "CreatedAt")).ToList();
        var updated = posts.Select(p => Date(p, "EditedAt") ?? Date(p, "CreatedAt")).Max() ?? Date(t, "LastUpdated") ?? DateTime.MinValue;
        var readAt = Date(db.All("threadReads").FirstOrDefault(r => Int(r, "UserId") == me && Int(r, "ThreadId") == id), "ReadAt");
        v["PostCount"] = posts.Count;
        v["LastUpdated"] = Iso(updated);
        v["LastPost"] = posts.Count == 0 ? null : Post(db, posts[^1], me);
        v["CreatorUser"] = db.User(Int(t, "CreatorUserId"));
        v["UserReadDate"] = readAt == null ? null : Iso(readAt.Value);
        v["UnreadByQueryingUser"] = readAt == null || updated > readAt;
        v["SubscribedByQueryingUser"] = db.All("subscriptions").Any(s => Int(s, "UserId") == me && Int(s, "ThreadId") == id);
        v["CategoryName"] = Str(db.Find("forumCategories", Int(t, "CategoryId")), "Name");
        if (Int(t, "RaceId") > 0)
            v["RaceName"] = Str(db.Find("races", Int(t, "RaceId")), "Name");
        return v;
    }

    static JsonObject Post(Store db, JsonObject p, int me)
    {
        var id = Int(p, "Id");
        var v = Copy(p)!;
        var likes = db.All("likes").Where(l => Int(l, "ItemType") == 6 && Int(l, "ItemId") == id).ToList();
        v["CreatorUser"] = db.User(Int(p, "CreatorUserId"));
        v["LikeCount"] = likes.Count;
        v["LikedByQueryingUser"] = likes.Any(l => Int(l, "UserId") == me);
        v["FlaggedByQueryingUser"] = db.All("flags").Any(f => Int(f, "UserId") == me && Int(f, "PostId") == id);
        v["Replies"] = new JsonArray(db.All("forumPosts").Where(r => Int(r, "InReplyToForumPostId") == id).Select(r => (JsonNode)Int(r, "Id")).ToArray());
        var level = 0;
        for (var parent = Int(p, "InReplyToForumPostId"); parent > 0 && level < 50; parent = Int(db.Find("forumPosts", parent), "InReplyToForumPostId"))
            level++;
        v["ReplyLevel"] = level;
        return v;
    }

    static JsonObject WorkoutView(Store db, JsonObject w, int me)
    {
        var id = Int(w, "WorkoutId");
        var v = Copy(w)!;
        v["Likes"] = Arr(db.All("likes").Where(l => Int(l, "ItemType") == 7 && Int(l, "ItemId") == id).Select(l => db.User(Int(l, "UserId"))).Where(u => u != null));
        v["Comments"] = Comments(db, 7, id);
        if (Int(w, "UserId") != me)
            v["NotePrivate"] = "";
        var own = db.All("workouts").Where(o => Int(o, "UserId") == Int(w, "UserId")).OrderBy(o => Date(o, "DateTime")).ToList();
        var ix = own.IndexOf(w);
        v["PreviousWorkoutId"] = ix > 0 ? Int(own[ix - 1], "WorkoutId") : 0;
        v["NextWorkoutId"] = ix >= 0 && ix < own.Count - 1 ? Int(own[ix + 1], "WorkoutId") : 0;
        return v;
    }

    /// <summary>Sets a workout from a WorkoutWrapper; its GPS laps become a stored track.</summary>
    static void Fill(Store db, JsonObject w, JsonObject ww)
    {
        foreach (var key in new[] { "Name", "DateTime", "SportVersion", "WorkoutType", "NotePublic", "NotePrivate", "Distance", "Duration",
                     "HeartrateMean", "HeartrateMax", "CadenceMean", "EffectMean", "ElevationGain", "RouteId", "RaceId", "Source", "Device" })
            w[key] = ww[key]?.DeepClone();
        w["Borg"] = Int(ww, "BorgValue");
        // Sport and equipment as the server has them by Id (the app's copies carry its view members).
        w["Sport"] = Copy(db.Find("sports", Int(ww["Sport"], "Id"))) ?? ww["Sport"]?.DeepClone();
        w["Equipments"] = Arr((ww["Equipment"] as JsonArray ?? new JsonArray()).Select(e => db.Find("equipment", Int(e, "Id"))).Where(e => e != null));
        w["Friends"] = Arr((ww["Friends"] as JsonArray ?? new JsonArray()).Select(f => db.User((int)Num(f))).Where(u => u != null));
        var raceId = Int(ww, "RaceId");
        var race = raceId == 0 ? null : db.All("races").FirstOrDefault(r => Int(r, "Id") == raceId || Int(r, "DalmedorId") == raceId);
        w["IsRace"] = race != null;
        w["RaceName"] = Str(race, "Name");
        w["RouteName"] = Str(db.Find("routes", Int(ww, "RouteId")), "Name");

        var laps = (ww["Activity"]?["Laps"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        var track = new JsonArray();
        double meters = 0;
        foreach (var lap in laps)
        {
            JsonObject? prev = null;
            foreach (var p in (lap["Trackpoints"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                if (prev != null)
                    meters += Haversine(prev, p);
                track.Add(new JsonObject
                {
                    ["Timestamp"] = p["Timestamp"]?.DeepClone(), ["Latitude"] = Dbl(p, "Latitude"), ["Longitude"] = Dbl(p, "Longitude"),
                    ["Altitude"] = Dbl(p, "Altitude"), ["Speed"] = Dbl(p, "Speed"), ["DistanceMeters"] = Math.Round(meters, 1),
                });
                prev = p;
            }
        }
        if (track.Count > 0)
        {
            var activity = db.Add("activities", new JsonObject { ["Trackpoints"] = track });
            w["ActivityDataId"] = Int(activity, "Id");
            w["HasMap"] = true;
            if (Dbl(w, "Distance") == 0)
                w["Distance"] = Math.Round(meters);
        }
    }

    static double Haversine(JsonObject a, JsonObject b)
    {
        double Rad(double d) => d * Math.PI / 180;
        double lat1 = Rad(Dbl(a, "Latitude")), lat2 = Rad(Dbl(b, "Latitude"));
        double dLat = lat2 - lat1, dLon = Rad(Dbl(b, "Longitude") - Dbl(a, "Longitude"));
        var h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 2 * 6_371_000 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
    }

    static async Task<(byte[] Data, string Type, string Name)?> ReadImage(HttpContext ctx)
    {
        if (!ctx.Request.HasFormContentType)
            return null;
        var file = (await ctx.Request.ReadFormAsync()).Files.FirstOrDefault();
        if (file == null || file.Length == 0)
            return null;
        using var ms = new MemoryStream();
        await file.CopyToAsync(ms);
        return (ms.ToArray(), file.ContentType, file.FileName);
    }

    /// <summary>An uploaded image: its bytes kept in Files, served at its Url on the request's own host.</summary>
    static JsonObject Image(Store db, (byte[] Data, string Type, string Name) file)
    {
        var id = db.NewId();
        var name = id + (Path.HasExtension(file.Name) ? Path.GetExtension(file.Name) : ".jpg");
        db.Files[name] = (file.Data, file.Type);
        return new JsonObject
        {
            ["Id"] = id, ["Url"] = $"{Store.Host.Value}/Files/images/{name}", ["Type"] = file.Type,
            ["Name"] = file.Name, ["Timestamp"] = Iso(DateTime.Now),
        };
    }

    /// <summary>A goal with its progress worked out from the member's workouts in its dates.</summary>
    static JsonObject Progress(Store db, JsonObject g)
    {
        var v = Copy(g)!;
        var from = (Date(g, "DateFrom") ?? DateTime.MinValue).Date;
        var to = (Date(g, "DateTo") ?? DateTime.MaxValue.AddDays(-1)).Date;
        var sports = (g["DalmedorIds"] as JsonArray)?.Select(n => (int)Num(n)).ToList() ?? new List<int>();
        var workouts = db.All("workouts").Where(w => Int(w, "UserId") == Int(g, "UserId")
            && Date(w, "DateTime") is DateTime d && d.Date >= from && d.Date <= to
            && (sports.Count == 0 || sports.Contains(99) || sports.Contains(-1) || sports.Contains(Int(w["Sport"], "Id")))).ToList();
        double? current = Int(g, "GoalType") switch
        {
            1 => workouts.Sum(w => Dbl(w, "Distance")) / 1000,   // TotalDistance, km
            2 => workouts.Sum(w => Dbl(w, "Duration")) / 3600,   // TotalDuration, hours
            3 => workouts.Count,                                  // NumberOfWorkouts
            4 => workouts.Select(w => Date(w, "DateTime")!.Value.Date).Distinct().Count(), // NumberOfDays
            _ => null,
        };
        if (current != null)
        {
            var target = Dbl(g, "TargetValue");
            var part = Math.Clamp((DateTime.Now - from).TotalDays / ((to - from).TotalDays + 1), 0, 1);
            v["CurrentValue"] = Math.Round(current.Value, 2);
            v["CurrentPercent"] = target > 0 ? Math.Round(100 * current.Value / target, 1) : 0;
            v["PacerValue"] = Math.Round(target * part, 2);
            v["PacerPercent"] = Math.Round(100 * part, 1);
        }
        return v;
    }

    /// <summary>Day ix of a plan; a day the plan leaves out is a rest day.</summary>
    static JsonObject PlanDay(Store db, int planId, int ix) =>
        Copy(db.All("trainingPlanDays").FirstOrDefault(d => Int(d, "TrainingPlanId") == planId && Int(d, "DayIndex") == ix))
        ?? new JsonObject
        {
            ["TrainingPlanId"] = planId, ["DayIndex"] = ix, ["EntityType"] = 2, ["TrainingType"] = 0, ["Title"] = "Vila",
            ["SubEntities"] = new JsonArray(), ["Images"] = new JsonArray(), ["Videos"] = new JsonArray(), ["Links"] = new JsonArray(),
        };

    /// <summary>A personal copy of a plan entity and its parts, on day ix of the personal plan.</summary>
    static JsonObject Personalize(Store db, JsonObject template, int personalPlanId, int parentId, int ix)
    {
        var p = Copy(template)!;
        var id = db.NewId();
        p["Id"] = id;
        p["TrainingPlanEntityId"] = Int(template, "Id");
        p["PersonalTrainingPlanId"] = personalPlanId;
        p["ParentId"] = parentId;
        p["DayIndex"] = ix;
        p["WeekNumber"] = ix / 7 + 1;
        p["IsDone"] = false;
        p["WorkoutIdDalmedor"] = 0;
        p["WorkoutIdT3"] = 0;
        p["SubEntities"] = new JsonArray((template["SubEntities"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
            .Select(s => (JsonNode)Personalize(db, s, personalPlanId, id, ix)).ToArray());
        return p;
    }

    static JsonObject PersonalPlan(Store db, JsonObject p)
    {
        var v = Copy(p)!;
        v["Plan"] = Copy(db.Find("trainingPlans", Int(p, "TrainingPlanId")));
        return v;
    }

    /// <summary>The personal plan if it is the caller's (and, when given, that person's and address's).</summary>
    static JsonObject? OwnPlan(Store db, HttpContext ctx, int id, int? personId = null, string? email = null)
    {
        var p = db.Find("personalPlans", id);
        var me = Me(ctx, db);
        if (p == null || me == null || Int(p, "PersonId") != Int(me, "Id"))
            return null;
        if (personId != null && (personId != Int(me, "Id") || !SameText(email, Str(me, "Email"))))
            return null;
        return p;
    }
}
