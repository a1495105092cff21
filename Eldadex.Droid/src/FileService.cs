/*
 * Stores text records of the form tag[id[fullName in one file in the app's personal folder, and
 * lets shared code check for, append to, read and delete that file, or end the app's process.
 * Every method rebuilds the same path on its own, so they agree only through the fixed file name.
 */
using Android.Content;
using Android.OS;
using System;
using System.IO;
using Eldadex;
using Eldadex.Droid;
using Android.App;
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(FileService))]
namespace Eldadex.Droid
{
    public class FileService : IFileService
    {
        public bool checkExists()
        {
            var isExists = false;
            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var fileName = System.IO.Path.Combine(folder, "eldadex_978.txt");

            if (System.IO.File.Exists(fileName))
            {
                isExists = true;
            } else
            {
                isExists = false;
            }

            return isExists;
        }

        public void CreateFile(string tag, string id, string fullName)
        {
            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (System.IO.Directory.Exists(folder))
            {

                var fileName = System.IO.Path.Combine(folder, "eldadex_978.txt");
                // The writer opens in append mode, so records pile up with no separator between
                // them: writing tag "a", id "7" and name "Bo" twice leaves "a[7[Boa[7[Bo".
                using (StreamWriter textwriter = new StreamWriter(fileName, true))
                {
                    textwriter.Write(tag + "["+ id + "[" + fullName);
                }
            }
        }

        public void deleteFile()
        {
            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (System.IO.Directory.Exists(folder))
            {

                var fileName = System.IO.Path.Combine(folder, "eldadex_978.txt");

                // File.Delete does nothing when the file is already gone, so repeated calls are
                // harmless.
                System.IO.File.Delete(fileName);
            }

        }
        
        public void exitApp()
        {
            // Ends the current process at once, without further lifecycle callbacks.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
           
        }
        public String ReadFiles()
        {
            string file = "";
            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (System.IO.Directory.Exists(folder))
            {
                
            
                var fileName = System.IO.Path.Combine(folder, "eldadex_978.txt");

                
                // StreamReader throws when the file does not exist; the empty default comes back
                // only when the personal folder itself is missing.
                using (StreamReader textreader = new StreamReader(fileName))
                {
                    file = textreader.ReadToEnd();
                }
               
              
                
            }
            return file;
        }
    }
}
