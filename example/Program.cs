using System;
using LiveUpdate;

// What a host program does with LiveUpdate at start-up, and no more.
// Usage: Example.exe FOLDER CURRENT_VERSION [debug] [browser]
//   debug: reads the version file of ActualizacionDebug; browser: opens the new version's url in
//   the browser instead of downloading and running it.
public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        Update update = new Update();
        update.Folder = args[0];
        if (Array.IndexOf(args, "debug") >= 0)
        {
            update.loadXmlFromUrlDebug();
        }
        else
        {
            update.loadXmlFromUrl();
        }
        FileXmlUpdate fileXml = update.parseXml();
        if (fileXml != null && Helper.HasNewVersion(args[1], fileXml.Newversion))
        {
            Console.WriteLine(fileXml.Title + ": " + fileXml.Url);
            if (Array.IndexOf(args, "browser") >= 0)
            {
                Helper.executeIExplore(fileXml.Url);
            }
            else
            {
                Helper.DownloadAndExecute(fileXml.Url);
            }
        }

        UpdateSql updateSql = new UpdateSql();
        bool cancelOrError = updateSql.getFrmUpdate(updateSql.getVersionSeguimiento(), updateSql.getVersionGenerica());
        Console.WriteLine("getFrmUpdate returned " + cancelOrError + " (true: cancelled or failed)");
    }
}
