/*
 * Calls the HTTP API the way the phone does and checks the JSON envelope with its success flag and
 * data, anonymously or with a bearer key from ServerFixture.LoggedIn; power commands are checked
 * through the record file.
 */
using Microsoft.Extensions.DependencyInjection;
using MouseLink.MVVM.ViewModel;
using MouseLink.Server.Method;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace MouseLink.Server.Tests;

[Collection("server")]
public class ApiTests(ServerFixture server) {
    [Fact]
    public async Task LoginKeyOpensAuthorizedCalls() {
        var client = server.CreateClient();
        Assert.Equal("true", await client.GetStringAsync("api/Test/noauth"));
        // Without a bearer header the authorized action answers 401 and never runs.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("api/Test/auth")).StatusCode);

        // A wrong or missing password reaches the action and gets no key.
        foreach (var query in new[] { "UserName=phone&Password=wrong", "UserName=phone" }) {
            var refused = await client.GetFromJsonAsync<JsonElement>($"api/Login?{query}");
            Assert.False(refused.GetProperty("success").GetBoolean());
            Assert.Equal(JsonValueKind.Null, refused.GetProperty("data").ValueKind);
        }

        // With the fixture's password the login gives a key, and the route that gave 401 now
        // answers.
        var loggedIn = await server.LoggedIn();
        Assert.Equal("true", await loggedIn.GetStringAsync("api/Test/auth"));
    }

    [Fact]
    public async Task DeviceInfoForOwnAddressOnly() {
        var client = server.CreateClient();
        // Info answers only for an address of this machine, so the test asks with a local one.
        var ip = IpTools.GetLocalIp().First();
        var info = await client.GetFromJsonAsync<JsonElement>($"api/Device/Info?Ip={ip}");
        Assert.True(info.GetProperty("success").GetBoolean());
        var data = info.GetProperty("data");
        Assert.Matches("^([0-9A-F]{2}:){5}[0-9A-F]{2}$", data.GetProperty("mac").GetString());
        // Program moves the port to the first free one, so the expected value comes from the view
        // model and not from the settings.
        Assert.Equal(server.Services.GetRequiredService<ConnectPageViewModel>().Port, data.GetProperty("port").GetInt32());
        // True because the fixture sets Connect__Password.
        Assert.True(data.GetProperty("hasPassword").GetBoolean());
        Assert.Equal(1, data.GetProperty("os").GetInt32());

        // An address this machine lacks gets success false.
        var other = await client.GetFromJsonAsync<JsonElement>("api/Device/Info?Ip=10.201.0.1");
        Assert.False(other.GetProperty("success").GetBoolean());
    }

    [Fact]
    public async Task ProgramListLinksServedIcons() {
        var client = server.CreateClient();
        var programs = await client.GetFromJsonAsync<JsonElement>("api/Device/Application");
        Assert.True(programs.GetProperty("success").GetBoolean());
        var program = Assert.Single(programs.GetProperty("data").EnumerateArray());
        Assert.Equal("7", program.GetProperty("id").GetString());
        Assert.Equal("Notepad", program.GetProperty("name").GetString());
        Assert.True(program.GetProperty("uac").GetBoolean());
        // The list stores "wwwroot\icons\notepad.png"; the API gives a path under the web root
        // with forward slashes, which the client fetches as is.
        Assert.Equal("icons/notepad.png", program.GetProperty("icon").GetString());
        // The web root is the fixture's folder, so static files return exactly the bytes written
        // there.
        Assert.Equal(File.ReadAllBytes(Path.Combine(server.Folder, "icons", "notepad.png")),
            await client.GetByteArrayAsync(program.GetProperty("icon").GetString()));
    }

    [Fact]
    public async Task PCControlRunsWindowsCommands() {
        var calls = new Dictionary<string, string>() {
            ["Shutdown"] = "shutdown /s /t 0",
            ["Restart"] = "shutdown /r /t 0",
            ["Sleep"] = "rundll32.exe powrprof.dll,SetSuspendState 0,1,0",
            ["Logout"] = "shutdown /l",
        };
        var anonymous = server.CreateClient();
        var client = await server.LoggedIn();
        foreach (var (action, command) in calls) {
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync($"api/PCControl/{action}")).StatusCode);
            // Checked before the authorized call, so a later match can only come from that call.
            Assert.DoesNotContain(command, server.Recorded());
            var result = await client.GetFromJsonAsync<JsonElement>($"api/PCControl/{action}");
            Assert.True(result.GetProperty("success").GetBoolean());
            // The command may be recorded after the response, so the test polls.
            await ServerFixture.Until(() => server.Recorded().Contains(command));
        }
        // A second shutdown, when the first did not take, still goes through.
        Assert.True((await client.GetFromJsonAsync<JsonElement>("api/PCControl/Shutdown")).GetProperty("success").GetBoolean());
    }
}
