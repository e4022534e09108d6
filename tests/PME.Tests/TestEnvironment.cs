using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace PME.Tests;

/// <summary>
/// Tests that change environment variables or the user's data folders run here, one at a time.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class UserEnvironmentCollection : ICollectionFixture<StandInServerFixture>
{
    public const string Name = "User environment";
}

/// <summary>
/// Starts the stand-in server from its build output on a free loopback port and points
/// UPMX_VENDOR_URL and OPENAI_BASE_URL at it for the whole collection.
/// </summary>
public sealed class StandInServerFixture : IDisposable
{
    private readonly Process _server;

    public StandInServerFixture()
    {
        var serverPath = typeof(StandInServerFixture).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(attribute => attribute.Key == "StandInServer").Value!;

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var start = new ProcessStartInfo(
            Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        start.ArgumentList.Add(Path.GetFullPath(serverPath));
        start.ArgumentList.Add("--urls");
        start.ArgumentList.Add($"http://127.0.0.1:{port}");

        _server = Process.Start(start)!;
        _server.OutputDataReceived += (_, _) => { };
        _server.ErrorDataReceived += (_, _) => { };
        _server.BeginOutputReadLine();
        _server.BeginErrorReadLine();

        WaitUntilListening(port);

        Environment.SetEnvironmentVariable("UPMX_VENDOR_URL", $"http://127.0.0.1:{port}");
        Environment.SetEnvironmentVariable("OPENAI_BASE_URL", $"http://127.0.0.1:{port}/v1");
    }

    /// <summary>
    /// Points LocalApplicationData and ApplicationData (XDG_DATA_HOME and XDG_CONFIG_HOME on
    /// Linux) at a new empty folder, so each test starts as a new installation.
    /// </summary>
    public static string UseNewUserDataFolders()
    {
        // GetFolderPath gives an empty path for a folder that does not exist, so both are made.
        var folder = Directory.CreateTempSubdirectory("upmx-user-").FullName;
        var data = Directory.CreateDirectory(Path.Combine(folder, "data")).FullName;
        var config = Directory.CreateDirectory(Path.Combine(folder, "config")).FullName;

        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);

        return Path.Combine(data, "UPMX");
    }

    private void WaitUntilListening(int port)
    {
        var deadline = DateTime.UtcNow.AddSeconds(60);

        while (true)
        {
            try
            {
                using var client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                return;
            }
            catch (SocketException) when (DateTime.UtcNow < deadline && !_server.HasExited)
            {
                Thread.Sleep(100);
            }
        }
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UPMX_VENDOR_URL", null);
        Environment.SetEnvironmentVariable("OPENAI_BASE_URL", null);

        _server.Kill(entireProcessTree: true);
        _server.Dispose();
    }
}

/// <summary>
/// A temporary folder for one test's files, deleted afterwards.
/// </summary>
public sealed class TempFolder : IDisposable
{
    public string Root { get; } = Directory.CreateTempSubdirectory("upmx-test-").FullName;

    public string File(string name, string? text = null)
    {
        var path = System.IO.Path.Combine(Root, name);

        if (text is not null)
        {
            System.IO.File.WriteAllText(path, text);
        }

        return path;
    }

    public void Dispose()
    {
        Directory.Delete(Root, recursive: true);
    }
}
