using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Com.FenvoTo;
using Xunit;

// The tests share settings.json, CanYin.db and the static state of the library.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Writes the settings.json that Settings reads beside the test assembly.</summary>
static class TestSettings
{
    public static string FilePath { get { return Settings.ApplicationRootPath + "settings.json"; } }

    public static void Write(string json)
    {
        File.WriteAllText(FilePath, json);
    }

    public static void Clear()
    {
        File.Delete(FilePath);
    }
}

static class TestTools
{
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void WaitUntil(System.Func<bool> condition, int seconds = 20)
    {
        for (int i = 0; i < seconds * 20 && !condition(); i++)
            System.Threading.Thread.Sleep(50);
    }

    /// <summary>
    /// Reads a log file as a log viewer would: File.ReadAllText shares it for reading only, and a
    /// log write at that moment fails and is lost.
    /// </summary>
    public static string ReadShared(string path)
    {
        using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            return reader.ReadToEnd();
    }

    /// <summary>Runs a program to its end and gives what it printed.</summary>
    public static string Run(string file, string args)
    {
        var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }
}
