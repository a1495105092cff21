// Stand-in for the Xam.Plugin.FilePicker package, which is not served here: the user's pick is the file that
// PICK_FILE names; with PICK_FILE unset the user cancelled and the pick is null.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FilePickerImplementation();

        class FilePickerImplementation : IFilePicker
        {
            public Task<FileData> PickFile()
            {
                var path = Environment.GetEnvironmentVariable("PICK_FILE");
                return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileData(path));
            }
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        Task<FileData> PickFile();
    }

    public class FileData
    {
        public FileData(string filePath)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
        }

        public string FilePath { get; }

        public string FileName { get; }

        public Stream GetStream()
        {
            return File.OpenRead(FilePath);
        }
    }
}
