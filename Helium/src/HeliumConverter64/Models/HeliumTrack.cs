/*
 * One row of the main window's track list: the file and what the tag library read from it, as
 * shown in the grid's columns.
 */
namespace HeliumConverter64.Models;

public class HeliumTrack
{
    public string Filename { get; set; }

    public string Artist { get; set; }

    public string Title { get; set; }

    public string Album { get; set; }

    /// <summary>
    /// The length as m:ss or h:mm:ss.
    /// </summary>
    public string Duration { get; set; }

    /// <summary>
    /// The bitrate in kbps.
    /// </summary>
    public int Bitrate { get; set; }

    /// <summary>
    /// The file size in bytes.
    /// </summary>
    public long Size { get; set; }

    /// <summary>
    /// The audio format as the tag library names it, e.g. FLAC.
    /// </summary>
    public string Format { get; set; }
}
