// A small working replacement for the image host imgsafe.org: keeps each uploaded image in memory
// under a new ID and serves it back. Reached through HTTP_PROXY, it answers for both of its hosts.
using System.Collections.Concurrent;

var app = WebApplication.Create(args);
var images = new ConcurrentDictionary<string, byte[]>();

app.MapPost("/upload", async (HttpRequest request) =>
{
    using var stream = new MemoryStream();
    await (await request.ReadFormAsync()).Files["files[]"].CopyToAsync(stream);
    string id = Guid.NewGuid().ToString("N")[..8];
    images[id] = stream.ToArray();
    return Results.Text("{\"files\":[{\"url\":\"\\/\\/i.imgsafe.org\\/" + id + ".png\"}]}", "application/json");
});

app.MapGet("/{id}.png", (string id) => images.TryGetValue(id, out byte[] bytes) ? Results.Bytes(bytes, "image/png") : Results.NotFound());

app.Run();
