/*
 * Tests the launcher by running it as a child process under mono and checking its console output
 * and exit code. One test passes missing and malformed pipe arguments. The other creates two named
 * pipe servers, passes their names comma-separated, and drives a full session: initialize,
 * initialized, an unhandled request, shutdown, then exit. Printed lines are expected after
 * initialized and after the disconnect.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;
using StreamJsonRpc;
using Xunit;

public class LauncherTests
{
    private static Process Start(string args)
    {
        // Standard output is redirected so the tests can read the lines the launcher prints.
        return Process.Start(new ProcessStartInfo("mono", "ManifestLanguageServerLauncher.exe " + args)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        });
    }

    [Theory]
    [InlineData("", "Empty args for pipe name!")]
    [InlineData("abc", "Invalid args for pipe name!")]
    public void BadArgsPrintMessage(string args, string message)
    {
        var process = Start(args);
        Assert.Equal(message, process.StandardOutput.ReadLine());
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
    }

    [Fact]
    public async Task ServesClientUntilExit()
    {
        // The "N" format gives 32 hex digits without hyphens, so each run gets fresh pipe names.
        var name = Guid.NewGuid().ToString("N");
        var input = new NamedPipeServerStream(name + "in");
        var output = new NamedPipeServerStream(name + "out");
        var process = Start(name + "in," + name + "out");
        input.WaitForConnection();
        output.WaitForConnection();
        // The client sends on the "in" pipe and receives on the "out" pipe.
        var client = JsonRpc.Attach(input, output);

        var result = await client.InvokeWithParameterObjectAsync<JObject>("initialize", new { processId = 1 });
        Assert.NotNull(result["capabilities"]);
        await client.NotifyWithParameterObjectAsync("initialized", new { });
        Assert.Equal("Server has been initiated!", process.StandardOutput.ReadLine());
        // The server has no hover handler, so the call comes back as a method-not-found error.
        await Assert.ThrowsAsync<RemoteMethodNotFoundException>(() => client.InvokeAsync("textDocument/hover"));
        Assert.Null(await client.InvokeAsync<object>("shutdown"));
        await client.NotifyAsync("exit");
        Assert.Equal("Server has been disconnected!", process.StandardOutput.ReadLine());
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
    }
}
