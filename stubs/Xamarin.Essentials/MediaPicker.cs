// Stands in for the phone's camera and photo gallery (Xamarin.Essentials MediaPicker): taking or
// picking a photo gives the image file named by the DALMEDOR_PHOTO environment variable; when it
// is unset or names no file, the user cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        public static bool IsCaptureSupported => true;

        public static Task<FileResult> CapturePhotoAsync() => Task.FromResult(Photo());

        public static Task<FileResult> PickPhotoAsync() => Task.FromResult(Photo());

        static FileResult Photo()
        {
            var path = Environment.GetEnvironmentVariable("DALMEDOR_PHOTO");
            return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new FileResult(path);
        }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }
}
