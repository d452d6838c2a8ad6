/*
 * Starts the server once for every test class in the "server" collection, after pointing its
 * settings at a temporary folder through environment variables. Tests log in through it, read the
 * command record and poll with Until.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using MouseLink.Server;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace MouseLink.Server.Tests;

/// <summary>
/// One server for all tests, started through Program inside the namespace that netns.sh makes
/// (10.200.0.1/24). The PC has a password, a program list with one icon, and the stand-ins in
/// stubs/bin record to a file of the test's own.
/// </summary>
public class ServerFixture : WebApplicationFactory<Program> {
    public const string Password = "secret";
    /// <summary>
    /// A new temporary folder per run, so records and rules of earlier runs are not read.
    /// </summary>
    public readonly string Folder = Directory.CreateTempSubdirectory("mouselink").FullName;
    public string Record => Path.Combine(Folder, "record");
    public string Rules => Path.Combine(Folder, "rules");

    public ServerFixture() {
        Directory.CreateDirectory(Path.Combine(Folder, "icons"));
        File.WriteAllBytes(Path.Combine(Folder, "icons", "notepad.png"), [0x89, 0x50, 0x4E, 0x47, 1, 2, 3]);
        File.WriteAllText(Path.Combine(Folder, "programs.json"),
            """[{ "id": "7", "name": "Notepad", "icon": "wwwroot\\icons\\notepad.png", "uac": true }]""");
        // Set before the host is first built; the double underscore maps to the Connect:Password
        // setting.
        Environment.SetEnvironmentVariable("Connect__Password", Password);
        Environment.SetEnvironmentVariable("Programs", Path.Combine(Folder, "programs.json"));
        Environment.SetEnvironmentVariable("ASPNETCORE_WEBROOT", Folder);
        Environment.SetEnvironmentVariable("STUB_RECORD", Record);
        Environment.SetEnvironmentVariable("NETSH_RULES", Rules);
    }

    /// <summary>
    /// Empty until a first command is recorded.
    /// </summary>
    public string[] Recorded() => File.Exists(Record) ? File.ReadAllLines(Record) : [];

    public async Task<HttpClient> LoggedIn() {
        var client = CreateClient();
        var login = await client.GetFromJsonAsync<JsonElement>($"api/Login?UserName=phone&Password={Password}");
        // The key from the login's data goes into every later request of this client.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login.GetProperty("data").GetProperty("key").GetString());
        return client;
    }

    public static async Task Until(Func<bool> condition, int seconds = 5) {
        // Polls every 100 ms until the condition holds or the time is up.
        for (var end = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < end;) {
            await Task.Delay(100);
        }
        // Checked once more, so a timeout fails the test instead of returning quietly.
        Assert.True(condition());
    }
}

/// <summary>
/// One fixture instance is shared by every class in this collection, and their tests do not run in
/// parallel.
/// </summary>
[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerFixture> {
}
