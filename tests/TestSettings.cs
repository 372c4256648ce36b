using System.IO;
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
