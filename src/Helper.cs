/*
 * Static helpers for the updater: a four-part version comparison, opening a URL in Internet
 * Explorer, and downloading a file to the temp folder and starting it. The methods share no state
 * and can be called in any order.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Security.AccessControl;
using System.IO;

namespace LiveUpdate
{
    public static class Helper
    {
        public static bool HasNewVersion(String actualVersion, String newVersion)
        {
            char[] delimiters = { '.' };
            String[] verAct = actualVersion.Split(delimiters);
            String[] verNew = newVersion.Split(delimiters);
            if (Convert.ToInt32(verAct[0]) < Convert.ToInt32(verNew[0]))
            {
                return true;
            }
            if (Convert.ToInt32(verAct[0]) > Convert.ToInt32(verNew[0]))
            {
                return false;
            }
            if (Convert.ToInt32(verAct[1]) < Convert.ToInt32(verNew[1]))
            {
                return true;
            }
            if (Convert.ToInt32(verAct[1]) > Convert.ToInt32(verNew[1]))
            {
                return false;
            }
            if (Convert.ToInt32(verAct[2]) < Convert.ToInt32(verNew[2]))
            {
                return true;
            }
            if (Convert.ToInt32(verAct[2]) > Convert.ToInt32(verNew[2]))
            {
                return false;
            }
            if (Convert.ToInt32(verAct[3]) < Convert.ToInt32(verNew[3]))
            {
                return true;
            }
            return false;
        }

        public static void executeIExplore(String paramUrl)
        {
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.FileName = "iexplore";
            // The URL goes to the browser unchanged as its command-line argument.
            proc.StartInfo.Arguments = paramUrl;
            proc.Start();
        }

        public static void DownloadAndExecute(string url)
        {
            WebClient webClient = new WebClient();
            try
            {
                // GetTempFileName creates an empty file with a unique name, and the download
                // overwrites that file. Its folder then becomes the target for the copy, which is
                // renamed after the last segment of the URL path, so a path ending in
                // /app/setup.exe gives setup.exe in the temp folder.
                string tempLocation = Path.GetTempFileName();

                Uri uri = new Uri(url);
                string fileName = Path.GetFileName(uri.LocalPath);
                string tempPath = Path.GetDirectoryName(tempLocation);

                webClient.DownloadFile(url, tempLocation);

                //rename the temporary file
                string file = Path.Combine(tempPath, fileName);
                // File.Move throws if the target already exists, so an earlier file with the same
                // name is deleted first.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                File.Move(tempLocation, file);

                // The downloaded file is started directly with no arguments, and this method does
                // not wait for it to exit.
                Process p = new Process();
                p.StartInfo.FileName = file;
                p.StartInfo.Arguments = "";
                p.Start();
            }
            catch (Exception)
            {
                //Ignore errors - not important if it fails
            }
        }
    }
}
