/*
 * One picture of a tag: image bytes, MIME type, description and picture type. SaveToFile writes
 * the bytes to a file, whose path LocalFile then holds.
 */
using System.IO;

namespace ZalreLia.Abstractions.Types;

public class ImPictureFrame
{
    public byte[] Data { get; set; }
    public string Description { get; set; }
    public string MIMEType { get; set; }
    public ImPictureTypes PictureType { get; set; }

    /// <summary>
    /// The file the picture was last saved to; empty before.
    /// </summary>
    public string LocalFile { get; private set; } = string.Empty;

    /// <summary>
    /// Writes Data to path with the extension the MIME type names (".jpg" when it names none);
    /// an empty path gives a new file in the temporary folder. Returns the path written.
    /// </summary>
    public string SaveToFile(string path)
    {
        var subtype = MIMEType?[(MIMEType.IndexOf('/') + 1)..].ToLowerInvariant();
        var extension = subtype switch
        {
            null or "" or "jpeg" or "jpg" or "pjpeg" => ".jpg",
            "bitmap" or "bmp" => ".bmp",
            "tiff" => ".tif",
            _ => "." + subtype
        };
        var file = string.IsNullOrEmpty(path)
            ? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension)
            : Path.ChangeExtension(path, extension);
        File.WriteAllBytes(file, Data);
        LocalFile = file;
        return file;
    }
}
