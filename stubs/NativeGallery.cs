// Stand-in for the NativeGallery plug-in: the "gallery" is a folder under Application.persistentDataPath.
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied, Granted, ShouldAsk }

    // Writes <persistentDataPath>/<album>/<filename>.png and reports "gallery: <path>".
    public static Permission SaveImageToGallery(Texture2D image, string album, string filename)
    {
        string folder = Path.Combine(Application.persistentDataPath, album);
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, filename + ".png");
        File.WriteAllBytes(path, image.EncodeToPNG());
        Host.Report("gallery", path);
        return Permission.Granted;
    }
}
