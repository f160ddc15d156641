// Stand-in for the app's backend: users by token, their events' vouchers, coupons and push registrations, kept in memory from data.json.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://localhost:5080");
        var app = builder.Build();
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })!;
        var gate = new SemaphoreSlim(1);

        JsonNode? User(HttpRequest request) =>
            data["users"]!.AsArray().FirstOrDefault(u => (string?)u!["token"] == request.Query["userToken"]);

        // Each call is printed; one from a user the server does not know is refused.
        app.Use(async (context, next) =>
        {
            var user = User(context.Request);
            Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} user: {user?["name"] ?? "unknown"}");
            if (user == null)
            {
                context.Response.StatusCode = 401;
                return;
            }
            await gate.WaitAsync();
            try { await next(context); }
            finally { gate.Release(); }
        });

        // A known, unused coupon gives the user a new voucher for its event.
        app.MapPost("/api", async (HttpRequest request) =>
        {
            var code = (await new StreamReader(request.Body).ReadToEndAsync()).Trim('"');
            var coupons = data["coupons"]!.AsArray();
            var coupon = coupons.FirstOrDefault(c => (string?)c!["code"] == code);
            if (coupon == null) return Results.NotFound();
            coupons.Remove(coupon);
            var user = User(request)!;
            var vouchers = user["vouchers"]!.AsArray();
            var voucher = new JsonObject
            {
                ["id"] = data["users"]!.AsArray().SelectMany(u => u!["vouchers"]!.AsArray()).Max(v => (int)v!["id"]!) + 1,
                ["eventId"] = (int)coupon["eventId"]!,
                ["status"] = "ACTIVE",
                ["secret"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(10)),
                ["description1"] = (string?)coupon["description1"],
                ["description2"] = (string?)coupon["description2"],
                ["description3"] = (string?)coupon["description3"]
            };
            vouchers.Add(voucher);
            Console.WriteLine($"coupon {code} redeemed: voucher {voucher["id"]}");
            return Results.Text(Voucher(user, voucher).ToJsonString(), "application/json");
        });

        // The user's events, each with the user's vouchers for it.
        app.MapGet("/api/events", (HttpRequest request) =>
        {
            var user = User(request)!;
            var vouchers = user["vouchers"]!.AsArray();
            var events = new JsonArray();
            foreach (var e in data["events"]!.AsArray())
            {
                var own = vouchers.Where(v => (int)v!["eventId"]! == (int)e!["id"]!).Select(v => Voucher(user, v!)).ToArray();
                if (own.Length == 0) continue;
                var copy = e!.DeepClone();
                copy["vouchers"] = new JsonArray(own);
                events.Add(copy);
            }
            return Results.Text(events.ToJsonString(), "application/json");
        });

        app.MapPost("/api/push/register", (HttpRequest request) =>
        {
            Console.WriteLine($"push token {request.Query["fcmToken"]} registered for {User(request)!["name"]}, device {request.Query["deviceToken"]}");
            return Results.Ok();
        });

        app.MapPost("/api/push/received", (HttpRequest request) =>
        {
            Console.WriteLine($"push {request.Query["identifier"]} received by {User(request)!["name"]}");
            return Results.Ok();
        });

        return app;
    }

    // A voucher as the app reads it, with its owner.
    static JsonNode Voucher(JsonNode user, JsonNode voucher)
    {
        var copy = voucher.DeepClone();
        copy["clientNameOwner"] = (string?)user["name"];
        copy["clientCPFOwner"] = (string?)user["cpf"];
        return copy;
    }
}
