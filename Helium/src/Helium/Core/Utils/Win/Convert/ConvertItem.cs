/*
 * The outcome of converting one track: where it came from, the file made (or that stood in the
 * way when the conflict mode skips it), and whether it succeeded or why not.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Core.Utils.Win.Convert;

public class ConvertItem : IConvertItem
{
    public string Source { get; set; }

    public string Destination { get; set; }

    public bool Success { get; set; }

    /// <summary>The destination existed and the conflict mode is Skip; nothing was written.</summary>
    public bool Skipped { get; set; }

    /// <summary>Why the track failed: the BASS error code, such as BASS_ERROR_FILEFORM.</summary>
    public string Error { get; set; }
}
