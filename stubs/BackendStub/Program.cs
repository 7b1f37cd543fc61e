// Stand-in for the back end that MewCommon's services call; the real one can't be had here.
// It keeps every record in memory as a JSON object under the records' own snake_case names, and
// serves uploaded bytes back at /bytes/{key}.
// Start: dotnet run --project stubs/BackendStub -- --urls http://127.0.0.1:5080
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var records = new[] { "app", "depot", "build", "block", "file", "file-block", "item-source" }
    .ToDictionary(name => name, _ => new Dictionary<string, JsonObject>());
var kept = new Dictionary<string, byte[]>();
var gate = new object();

long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

JsonObject Find(string collection, string id) =>
    records.TryGetValue(collection, out var all) && all.TryGetValue(id, out var record) ? record : null;

JsonObject Add(string collection, JsonObject record)
{
    var id = Guid.NewGuid().ToString("N");
    record["entity_id"] = id;
    var now = Now();
    record["create_time"] = now;
    record["last_update_time"] = now;
    if (collection is "build" or "block" or "file")
        record["status"] = "CREATED";
    records[collection][id] = record;
    return record;
}

IResult Answer(JsonNode node) =>
    node == null ? Results.NotFound() : Results.Content(node.ToJsonString(), "application/json");

IResult Items(IEnumerable<JsonObject> found) =>
    Answer(new JsonObject { ["items"] = new JsonArray(found.Select(r => r.DeepClone()).ToArray()) });

async Task<byte[]> Read(HttpRequest request)
{
    using var body = new MemoryStream();
    await request.Body.CopyToAsync(body);
    return body.ToArray();
}

// Serves bytes at an absolute URL and adds a FILEPICKER item source for itemId; called under gate.
string Keep(HttpRequest request, byte[] bytes, string itemId)
{
    var key = Guid.NewGuid().ToString("N");
    var url = $"{request.Scheme}://{request.Host}/bytes/{key}";
    kept[key] = bytes;
    Add("item-source", new JsonObject
    {
        ["item_id"] = itemId,
        ["source_type"] = "FILEPICKER",
        ["source_status"] = "SOURCE_READY",
        ["source_content"] = new JsonObject { ["url"] = url }.ToJsonString(),
    });
    return url;
}

app.MapPost("/{collection}", (string collection, JsonObject body) =>
{
    lock (gate)
        return records.ContainsKey(collection) ? Answer(Add(collection, body)) : Results.NotFound();
});

app.MapGet("/{collection}/{id}", (string collection, string id) =>
{
    lock (gate)
        return Answer(Find(collection, id));
});

app.MapPut("/{collection}/{id}", (string collection, string id, JsonObject body) =>
{
    lock (gate)
    {
        var old = Find(collection, id);
        if (old == null)
            return Results.NotFound();
        body["entity_id"] = id;
        body["create_time"] = old["create_time"]?.DeepClone();
        body["last_update_time"] = Now();
        return Answer(records[collection][id] = body);
    }
});

app.MapDelete("/{collection}/{id}", (string collection, string id) =>
{
    lock (gate)
    {
        var old = Find(collection, id);
        if (old != null)
            records[collection].Remove(id);
        return Answer(old);
    }
});

app.MapGet("/app/_all", () =>
{
    lock (gate)
        return Items(records["app"].Values);
});

foreach (var (path, collection, field) in new[]
{
    ("/build/query/search-by-app-id", "build", "app_id"),
    ("/file-block/query/search-by-file-id", "file-block", "file_id"),
    ("/item-source/query/search-by-item-id", "item-source", "item_id"),
})
{
    app.MapPost(path, (JsonObject query) =>
    {
        lock (gate)
            return Items(records[collection].Values.Where(r => r[field]?.ToString() == query[field]?.ToString()));
    });
}

app.MapGet("/block/ready-to-upload/{id}", (string id) =>
{
    lock (gate)
    {
        var block = Find("block", id);
        if (block == null)
            return Results.NotFound();
        if (block["status"]?.ToString() == "UPLOADED")
            return Results.Json(0);
        block["status"] = "UPLOADING";
        return Results.Json(1);
    }
});

app.MapPost("/block/upload/{id}", async (string id, HttpRequest request) =>
{
    var bytes = await Read(request);
    lock (gate)
    {
        var block = Find("block", id);
        if (block == null)
            return Results.NotFound();
        block["url"] = Keep(request, bytes, id);
        block["status"] = "UPLOADED";
        block["last_update_time"] = Now();
        return Answer(block);
    }
});

app.MapPost("/build/upload-build-data/{id}", async (string id, HttpRequest request) =>
{
    var bytes = await Read(request);
    lock (gate)
    {
        var build = Find("build", id);
        if (build != null)
            Keep(request, bytes, id);
        return Answer(build);
    }
});

app.MapGet("/bytes/{key}", (string key) =>
{
    lock (gate)
        return kept.TryGetValue(key, out var bytes) ? Results.Bytes(bytes) : Results.NotFound();
});

app.Run();
