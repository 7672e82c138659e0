/*
 * Checks three Helper routines against the Stubs fixture: the four-part version comparison,
 * downloading a file served from Stubs.Web into the temp folder, and opening a url in the browser.
 * Every class in the "stubs" collection shares the same served folder, environment and databases,
 * and xUnit runs the tests of one collection one at a time.
 */
using System;
using System.IO;
using System.Threading;
using LiveUpdate;
using Xunit;

[Collection("stubs")]
public class HelperTests
{
    [Fact]
    public void HasNewVersionComparesTheFourPartsInOrder()
    {
        // Each of these cases raises only one part, from the most to the least significant, so a
        // higher last part alone still counts as new.
        Assert.True(Helper.HasNewVersion("1.2.3.4", "2.2.3.4"));
        Assert.True(Helper.HasNewVersion("1.2.3.4", "1.3.3.4"));
        Assert.True(Helper.HasNewVersion("1.2.3.4", "1.2.4.4"));
        Assert.True(Helper.HasNewVersion("1.2.3.4", "1.2.3.5"));
        Assert.False(Helper.HasNewVersion("2.0.0.0", "1.9.9.9"));
        Assert.False(Helper.HasNewVersion("1.2.3.4", "1.2.3.4"));
    }

    [Fact]
    public void DownloadAndExecuteLeavesTheFileInTheTempFolderUnderItsName()
    {
        byte[] installer = { 0, 1, 2, 250, 13, 10, 255 };
        // The file is written into the served folder. The url's last segment is the name it should
        // be saved under in Path.GetTempPath().
        File.WriteAllBytes(Path.Combine(Stubs.Web, "LiveUpdateSetup.bin"), installer);
        string downloaded = Path.Combine(Path.GetTempPath(), "LiveUpdateSetup.bin");
        // An earlier copy is deleted first, so the assertion can only pass on this run's download.
        File.Delete(downloaded);

        Helper.DownloadAndExecute("http://velvanor.example/LiveUpdateSetup.bin");

        Assert.Equal(installer, File.ReadAllBytes(downloaded));
    }

    [Fact]
    public void ExecuteIExploreOpensTheUrlInTheBrowser()
    {
        string log = Path.Combine(Stubs.Folder, "iexplore.log");
        Environment.SetEnvironmentVariable("IEXPLORE_LOG", log);
        // The stubs folder goes first on PATH, so the browser command resolves to the one there,
        // and the test then reads that program's log.
        Environment.SetEnvironmentVariable("PATH", Stubs.StubsFolder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

        Helper.executeIExplore("http://velvanor.example/novedades.html");

        // The browser runs as another process, so the log is polled up to 50 times, 100 ms apart
        // (about 5 seconds), until it exists and is not empty.
        for (int tries = 0; tries < 50 && (!File.Exists(log) || new FileInfo(log).Length == 0); tries++)
        {
            Thread.Sleep(100);
        }
        Assert.Equal("http://velvanor.example/novedades.html\n", File.ReadAllText(log));
    }
}
