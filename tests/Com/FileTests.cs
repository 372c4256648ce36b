/*
 * Checks the file helpers inside a temporary folder that is made the current directory: writing
 * and appending files, reading the version, copying, extracting zip files with or without a
 * password, and GZip round trips. The zip tests check that an entry named with "../" is not
 * written outside the target folder. Each test gets its own folder, which Dispose removes.
 */
using System;
using System.IO;
using System.Text;
using Com.FenvoTo;
using Com.FenvoTo.ZipLib;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

public class FileTests : IDisposable
{
    /// <summary>
    /// A fresh folder name per test instance; the trailing separator lets paths be built by plain
    /// concatenation.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "comtest" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
    private readonly string oldCurrent = Directory.GetCurrentDirectory();

    public FileTests()
    {
        Directory.CreateDirectory(dir);
        // The helpers resolve relative names such as version.ini against the current directory.
        Directory.SetCurrentDirectory(dir);
    }

    public void Dispose()
    {
        // The old directory must be restored first, or deleting the folder would delete the
        // current directory.
        Directory.SetCurrentDirectory(oldCurrent);
        Directory.Delete(dir, true);
    }

    private string MakeZip(string password, params string[] names)
    {
        // A null password writes an unencrypted zip. Each entry holds "内容 " followed by its own
        // name.
        string path = dir + "update.zip";
        using (var zip = new ZipOutputStream(File.Create(path)))
        {
            zip.Password = password;
            foreach (string name in names)
            {
                zip.PutNextEntry(new ZipEntry(name));
                byte[] data = Encoding.UTF8.GetBytes("内容 " + name);
                zip.Write(data, 0, data.Length);
            }
        }
        return path;
    }

    [Fact]
    public void FilesAreWrittenCopiedAndVersionRead()
    {
        // Without a version.ini the version is an empty string.
        Assert.Equal("", CommonTool.GetLocalVersion());
        Assert.True(CommonTool.WriteFile("version.ini", "2.0.1"));
        // WriteFile adds a line break and, by default, replaces the file; true as the third
        // argument appends.
        Assert.Equal("2.0.1" + Environment.NewLine, CommonTool.GetLocalVersion());
        Assert.True(CommonTool.WriteFile("version.ini", "2.1"));
        Assert.Equal("2.1" + Environment.NewLine, CommonTool.GetLocalVersion());
        // The missing sub folder is created.
        Assert.True(CommonTool.WriteFile("sub" + Path.DirectorySeparatorChar + "a.txt", "one"));
        Assert.True(CommonTool.WriteFile("sub" + Path.DirectorySeparatorChar + "a.txt", "two", true));
        Assert.Equal("one" + Environment.NewLine + "two" + Environment.NewLine, File.ReadAllText(dir + "sub/a.txt"));

        Assert.True(CommonTool.CopyFile(dir + "sub", dir + "copy", "a.txt"));
        Assert.Equal(File.ReadAllText(dir + "sub/a.txt"), File.ReadAllText(dir + "copy/a.txt"));
        // A source file that does not exist gives false.
        Assert.False(CommonTool.CopyFile(dir + "sub", dir + "copy", "missing.txt"));
    }

    [Fact]
    public void ZipFilesAreExtractedInsideTheTarget()
    {
        // The "../outside.txt" entry is there to check that nothing escapes the target folder.
        string zip = MakeZip(null, "app/Main.exe", "readme.txt", "../outside.txt");
        CommonTool.UnZipFile(zip, dir + "out" + Path.DirectorySeparatorChar);
        Assert.Equal("内容 app/Main.exe", File.ReadAllText(dir + "out/app/Main.exe"));
        Assert.True(File.Exists(dir + "out/readme.txt"));
        Assert.False(File.Exists(dir + "outside.txt"));
        // A missing zip throws nothing and creates no folder.
        CommonTool.UnZipFile(dir + "missing.zip", dir + "out2");
        Assert.False(Directory.Exists(dir + "out2"));
    }

    [Fact]
    public void UnZipUsesThePasswordAndOverwritesOnlyWhenAsked()
    {
        string zip = MakeZip("secret", "patch/a.txt", "../outside.txt");
        Directory.CreateDirectory(dir + "t/patch");
        File.WriteAllText(dir + "t/patch/a.txt", "old");
        // With overwrite false, an existing file keeps its old contents.
        UnZipFile.UnZip(zip, dir + "t", "secret", false);
        Assert.Equal("old", File.ReadAllText(dir + "t/patch/a.txt"));
        UnZipFile.UnZip(zip, dir + "t", "secret");
        Assert.Equal("内容 patch/a.txt", File.ReadAllText(dir + "t/patch/a.txt"));
        Assert.False(File.Exists(dir + "outside.txt"));

        string plain = MakeZip(null, "b.txt");
        // An empty target extracts into the current directory.
        UnZipFile.UnZip(plain, "");
        Assert.True(File.Exists(dir + "b.txt"));
    }

    [Fact]
    public void GZipRoundTrips()
    {
        byte[] data = Encoding.UTF8.GetBytes(new string('菜', 1000));
        byte[] packed = GZipHelper.Compress(data);
        // A thousand repeats of one character compress to fewer bytes than the input.
        Assert.True(packed.Length < data.Length);
        Assert.Equal(data, GZipHelper.Decompress(packed));
    }
}
