/*
 * Declares creating, reading and deleting a file, checking existence, and exiting.
 */
namespace Eldadex
{
    public interface IFileService
    {
        void CreateFile(string tag, string id, string fullName);
        string ReadFiles();
        void deleteFile();
        void exitApp();
        bool checkExists();
      
    }
}
