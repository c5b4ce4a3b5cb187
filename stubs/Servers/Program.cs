// Stand-in for the app's servers: the movie catalogue, its media, the app's own API, the chat hub and the subtitles server.
// Start: dotnet run --project stubs/Servers [-- PORT | -- --port PORT]; it listens on 127.0.0.1, port 80 unless one is named.
// Everything is computed from data/catalogue.json (made by make_titles.py), data/app.json and the files in data/media.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;

var port = args.Select(a => int.TryParse(a, out var p) ? p : 0).FirstOrDefault(p => p > 0, 80);
var dataDir = Path.Combine(AppContext.BaseDirectory, "data");
var mediaDir = Path.Combine(dataDir, "media");
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
var cat = JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(Path.Combine(dataDir, "catalogue.json")), json);
var site = JsonSerializer.Deserialize<AppData>(File.ReadAllText(Path.Combine(dataDir, "app.json")), json);
var people = cat.Actors.ToDictionary(a => a.Id);
var srts = Directory.GetFiles(mediaDir, "*.srt").Select(Path.GetFileName).Order().ToArray();
var tokens = new ConcurrentDictionary<string, Account>();
var devices = new ConcurrentDictionary<string, bool>();
var reports = new ConcurrentQueue<string>();
var downloadsLeft = 100;

var builder = WebApplication.CreateBuilder();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.AddSignalR();
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var types = new FileExtensionContentTypeProvider();
types.Mappings[".srt"] = "application/x-subrip";
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(mediaDir), RequestPath = "/media", ContentTypeProvider = types });
app.MapHub<ChatHub>("/chathub");

static bool Has(string s) => !string.IsNullOrWhiteSpace(s);
static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
static string Release(string srt) => srt[..srt.LastIndexOf('-')];
static string Lang(string srt) => Path.GetFileNameWithoutExtension(srt)[(srt.LastIndexOf('-') + 1)..];
static string Media(HttpRequest r, string file) => $"{r.Scheme}://{r.Host}/media/{file}";
Movie Find(string id) => cat.Titles.FirstOrDefault(m => m.Id == id);
object Item(Movie m, HttpRequest r) => new { id = m.Id, title = m.Title, start_year = m.Year, genre = m.Genres, imdb_score = m.Score, imdb_id = m.Imdb, hash = m.Hash, thumbnail_image = Media(r, "cover.jpg"), wide_thumbnail_image = Media(r, "cover.jpg") };
object Person(Actor a, HttpRequest r) => new { person_id = a.Id, name = a.Name, order = a.Order, profile_path = a.Photo == null ? null : Media(r, a.Photo) };

// The catalogue. Lists are newest first, 50 to a page unless size names another.
object Titles(HttpRequest r)
{
    string Q(string k) => r.Query[k].ToString().Trim();
    IEnumerable<Movie> xs = cat.Titles;
    if (Q("can_stream") == "true") xs = xs.Where(m => m.Stream != null);
    if (Has(Q("category"))) xs = xs.Where(m => Eq(m.Category, Q("category")));
    if (Has(Q("keyword"))) xs = xs.Where(m => m.Title.Contains(Q("keyword"), StringComparison.OrdinalIgnoreCase));
    if (Has(Q("genre"))) xs = xs.Where(m => m.Genres.Any(g => Eq(g, Q("genre"))));
    if (Has(Q("country"))) xs = xs.Where(m => Eq(m.Country, Q("country")));
    if (Has(Q("actor"))) xs = xs.Where(m => m.Actors.Any(a => people[a].Name.Contains(Q("actor"), StringComparison.OrdinalIgnoreCase)));
    if (Has(Q("person_id"))) xs = xs.Where(m => m.Actors.Contains(Q("person_id")));
    if (Q("top_rated") == "true") xs = xs.Where(m => m.Score >= 7);
    if (Q("most_popular") == "true") xs = xs.Where(m => m.Views >= 10000);
    var list = xs.OrderByDescending(m => m.Year).ThenBy(m => m.Id).ToList();
    int page = Math.Max(1, int.TryParse(Q("page"), out var p) ? p : 1), size = Math.Clamp(int.TryParse(Q("size"), out var s) ? s : 50, 1, 200);
    return new { total = list.Count, page, size, data = list.Skip((page - 1) * size).Take(size).Select(m => Item(m, r)) };
}
app.MapGet("/swm/movie/page-list", Titles);
app.MapGet("/swm/movie/search", Titles);
app.MapGet("/swm/cate/list", () => new { data = cat.Categories });
app.MapGet("/common/list-genre", () => new { data = cat.Titles.SelectMany(m => m.Genres).Distinct().Order() });
app.MapGet("/common/country-list", () => new { data = cat.Titles.Select(m => m.Country).Distinct().Order() });
app.MapGet("/swm/movie/detail/{id}", (string id, HttpRequest r) => Find(id) is not { } m ? Results.NotFound() : Results.Json(new
{
    data = new
    {
        id = m.Id,
        title_display_name = new[] { new { language = "en", title = m.Title } },
        description = m.Desc.Select(d => new { language = d.Key, overview = d.Value }),
        trailer_urls = m.Trailer == null ? [] : new[] { Media(r, m.Trailer) },
        backdrop_images = new[] { Media(r, "cover.jpg") },
        video_duration = m.Minutes,
        wasabi_url1 = m.Stream == null ? null : Media(r, m.Stream),
    }
}));
app.MapGet("/swm/movie/actors/{id}", (string id, HttpRequest r) =>
    Find(id) is { } m ? Results.Json(new { data = m.Actors.Select(a => Person(people[a], r)) }) : Results.NotFound());
app.MapGet("/swm/movie/actor/{category}", (string category, int? offset, int? limit, HttpRequest r) =>
{
    var ids = cat.Titles.Where(m => Eq(m.Category, category)).SelectMany(m => m.Actors).ToHashSet();
    var list = cat.Actors.Where(a => ids.Contains(a.Id)).OrderBy(a => a.Order).ToList();
    return new { total = list.Count, data = list.Skip(Math.Max(0, offset ?? 0)).Take(Math.Clamp(limit ?? 50, 1, 200)).Select(a => Person(a, r)) };
});
app.MapGet("/swm/subtitle-link/{id}", (string id, HttpRequest r) =>
{
    if (Find(id) is not { } m) return Results.NotFound();
    // Only the "movie" category's titles have links here; the others find theirs on the subtitles server alone.
    var files = srts.Where(f => m.Stream != null && Eq(m.Category, "movie") && Release(f) == Path.GetFileNameWithoutExtension(m.Stream)).ToList();
    var links = files.Count == 0 ? [] : new List<Dictionary<string, string>> { files.ToDictionary(Lang, f => Media(r, f)) };
    return Results.Json(new { data = new { links } });
});

// The app's own API; a signed-in call carries "Authorization: Bearer <token>".
Account ByEmail(string email) => site.Accounts.FirstOrDefault(a => Eq(a.Email, email));
Account Caller(HttpRequest r) => r.Headers.Authorization.ToString() is var h && h.StartsWith("Bearer ") && tokens.TryGetValue(h[7..], out var a) ? a : null;
object Profile(Account a) => new { email = a.Email, is_admin = a.IsAdmin, sub_expiry_days = a.Days, packet_balance = a.Balance };
app.MapGet("/api/endpoints", () => new { data = site.Endpoints.Select((d, i) => new { ip = $"127.0.0.1:{port}", ip2 = "", _id = $"{i + 1}", domain = d, _v = 0 }) });
app.MapPost("/api/login", (JsonObject b) =>
{
    if (ByEmail(b["email"]?.ToString()) is not { } a || a.Password != b["password"]?.ToString()) return Results.Unauthorized();
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = a;
    return Results.Json(new { token, account = Profile(a) });
});
app.MapGet("/api/token", (HttpRequest r) => Caller(r) is null ? Results.Unauthorized() : Results.Json(new { valid = true }));
app.MapGet("/api/profile", (HttpRequest r) => Caller(r) is { } a ? Results.Json(Profile(a)) : Results.Unauthorized());
app.MapPost("/api/profile/deduct", (JsonObject b, HttpRequest r) =>
{
    if (Caller(r) is not { } a) return Results.Unauthorized();
    var amount = b["amount"]?.GetValue<long>() ?? 0;
    lock (a)
    {
        if (amount <= 0 || amount > a.Balance) return Results.BadRequest();
        a.Balance -= amount;
    }
    return Results.Json(Profile(a));
});
app.MapPost("/api/devices", (JsonObject b) =>
    Has(b["device_id"]?.ToString()) ? Results.Json(new { registered = devices.TryAdd(b["device_id"].ToString(), true), devices = devices.Count }) : Results.BadRequest());
app.MapGet("/api/app/version", () => new { key = "version", value = site.Version });
app.MapGet("/api/app/update", (HttpRequest r) => new { key = site.Version, value = $"{r.Scheme}://{r.Host}{site.UpdateUrl}" });
app.MapGet("/api/rates", () => site.Rates);
app.MapPost("/api/reports/download", (JsonNode b) =>
{
    reports.Enqueue(b.ToJsonString());
    return new { received = reports.Count };
});

// The subtitles server that the OpenSubtitles stand-in calls; file_id n is the n-th .srt of data/media by name.
app.MapGet("/opensubtitles/subtitles", (HttpRequest r) =>
{
    string Q(string k) => r.Query[k].ToString().Trim();
    static string Num(string id) => id.TrimStart('t').TrimStart('0');
    var langs = Q("languages").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    var releases = cat.Titles
        .Where(m => m.Stream != null && (Has(Q("moviehash")) && Eq(m.Hash, Q("moviehash")) || Has(Q("imdb_id")) && Num(m.Imdb) == Num(Q("imdb_id")) || Has(Q("query")) && Eq(m.Title, Q("query"))))
        .Select(m => Path.GetFileNameWithoutExtension(m.Stream))
        .Append(Has(Q("query")) ? Path.GetFileNameWithoutExtension(Q("query")) : null)
        .ToHashSet(StringComparer.OrdinalIgnoreCase);
    var hits = srts.Select((f, i) => (f, id: i + 1)).Where(x => releases.Contains(Release(x.f)) && (langs.Length == 0 || langs.Any(l => Eq(l, Lang(x.f))))).ToList();
    return new
    {
        total_count = hits.Count,
        data = hits.Select(x => new { id = $"{x.id}", type = "subtitle", attributes = new { language = Lang(x.f), release = Release(x.f), files = new[] { new { file_id = x.id, file_name = x.f } } } })
    };
});
// This stub checks no API key or sign-in, unlike the OpenSubtitles download API.
app.MapPost("/opensubtitles/download", (JsonObject b, HttpRequest r) =>
    b["file_id"]?.GetValue<int>() is int id && id >= 1 && id <= srts.Length
        ? Results.Json(new { link = Media(r, srts[id - 1]), file_name = srts[id - 1], remaining = Math.Max(0, Interlocked.Decrement(ref downloadsLeft)) })
        : Results.NotFound());

// Test-only: set an account's subscription days (nothing else does), and send a hub message to every connection.
app.MapPost("/test/accounts/{email}/days", (string email, JsonObject b) =>
{
    if (ByEmail(email) is not { } a || b["days"]?.GetValue<int>() is not int days) return Results.NotFound();
    a.Days = days;
    return Results.Json(Profile(a));
});
app.MapPost("/test/hub/send", async (JsonObject b, IHubContext<ChatHub> hub) =>
{
    var method = b["method"]?.ToString();
    if (!Has(method)) return Results.BadRequest();
    await hub.Clients.All.SendCoreAsync(method, (b["args"] as JsonArray)?.Select(n => (object)n).ToArray() ?? []);
    return Results.Json(new { method, clients = ChatHub.Online });
});

Console.WriteLine($"Servers listening on http://127.0.0.1:{port}");
app.Run();

/// <summary>The chat hub: it tells each connection on arrival that the admin is online.</summary>
class ChatHub : Hub
{
    public static int Online;

    public override async Task OnConnectedAsync()
    {
        Interlocked.Increment(ref Online);
        await Clients.Caller.SendAsync("ReceiveOnlineAdmin", true);
    }

    public override Task OnDisconnectedAsync(Exception exception)
    {
        Interlocked.Decrement(ref Online);
        return Task.CompletedTask;
    }
}

record Catalogue(string[] Categories, Actor[] Actors, Movie[] Titles);
record Actor(string Id, string Name, int Order, string Photo);
record Movie(string Id, string Title, int Year, string Category, string[] Genres, string Country, double Score, int Views, string[] Actors,
    Dictionary<string, string> Desc, string Stream, string Trailer, int Minutes, string Imdb, string Hash);
record AppData(string[] Endpoints, Account[] Accounts, string Version, string UpdateUrl, Dictionary<string, double> Rates);

class Account
{
    public string Email { get; set; }
    public string Password { get; set; }
    public bool IsAdmin { get; set; }
    public int Days { get; set; }
    public long Balance { get; set; }
}
