/*
 * Checks that Update fetches versionapp.xml from the Actualizacion or ActualizacionDebug folder
 * under sistemas/clientes/Folder on the served site. parseXml then reads title, newversion and url
 * from whichever file was loaded last. A folder with no file gives null from both loads and from
 * parseXml.
 */
using System.IO;
using LiveUpdate;
using Xunit;

[Collection("stubs")]
public class UpdateTests
{
    private static void Serve(string path, string title, string version)
    {
        // The path follows the url layout the loaders request, with Folder as the client segment.
        string file = Path.Combine(Stubs.Web, "sistemas", "clientes", "Cliente", path, "versionapp.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // The url is built from path, so each file names its own folder.
        File.WriteAllText(file, "<?xml version=\"1.0\"?><update><title>" + title + "</title><newversion>" + version
            + "</newversion><url>http://velvanor.example/" + path + "/Setup.exe</url></update>");
    }

    [Fact]
    public void LoadsAndParsesTheVersionFileOfItsFolder()
    {
        Serve("Actualizacion", "Nueva version", "2.0.0.1");
        Serve("ActualizacionDebug", "Version de prueba", "2.0.0.2");
        Update update = new Update { Folder = "Cliente" };

        Assert.NotNull(update.loadXmlFromUrl());
        FileXmlUpdate release = update.parseXml();
        Assert.Equal("Nueva version", release.Title);
        Assert.Equal("2.0.0.1", release.Newversion);
        Assert.Equal("http://velvanor.example/Actualizacion/Setup.exe", release.Url);

        // parseXml reads the last loaded file, so calling it again after the debug load gives the
        // debug values.
        Assert.NotNull(update.loadXmlFromUrlDebug());
        FileXmlUpdate debug = update.parseXml();
        Assert.Equal("Version de prueba", debug.Title);
        Assert.Equal("2.0.0.2", debug.Newversion);
    }

    [Fact]
    public void AnUnknownFolderGivesNoVersionFile()
    {
        Update update = new Update { Folder = "NoExiste" };

        Assert.Null(update.loadXmlFromUrl());
        Assert.Null(update.loadXmlFromUrlDebug());
        // With no file loaded, parseXml returns null instead of throwing.
        Assert.Null(update.parseXml());
    }
}
