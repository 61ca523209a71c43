// Stand-in for the game portal's web site, which can't be had here: serves the token address
// that LoginView posts to, the client's file list and the listed files, on the address given
// with --urls (for example http://127.0.0.1:5000).
using Microsoft.Extensions.FileProviders;
using System.Text.Json;

var root = AppContext.BaseDirectory;
var clientPath = Path.Combine(root, "client");
var users = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(root, "users.json")));

var app = WebApplication.Create(args);

app.MapPost("/wp-json/jwt-auth/v1/token", (Login login) =>
    login.Username != null && users.TryGetValue(login.Username, out var password) && password == login.Password
        ? Results.Ok(new { token = Convert.ToHexString(Guid.NewGuid().ToByteArray()) })
        : Results.StatusCode(403));

app.MapGet("/wp-content/plugins/wp_lapi/files_data.json", (HttpRequest request) =>
{
    var files = new DirectoryInfo(clientPath).GetFiles("*", SearchOption.AllDirectories);
    return Results.Json(new
    {
        TotalSize = files.Sum(file => file.Length),
        Files = files.Select(file => new
        {
            Path = $"{request.Scheme}://{request.Host}/" + Path.GetRelativePath(clientPath, file.FullName).Replace(Path.DirectorySeparatorChar, '/')
        })
    }, new JsonSerializerOptions());
});

app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(clientPath), ServeUnknownFileTypes = true });

app.Run();

record Login(string Username, string Password);
