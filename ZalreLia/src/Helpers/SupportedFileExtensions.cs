/*
 * Builds the list of audio extensions the application accepts and the matching open-dialog filter
 * string, adjusted to the host. DSF is added to the list only when the platform provider supports
 * it, and WMA only on Windows. IsValidAudioFile checks a path against that same list.
 */
using System.Collections.Generic;
using System.IO;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.Helpers;

public class SupportedFileExtensions : ISupportedFileExtensions
{
    private readonly IPlatformProvider _platformProvider;
    private readonly List<string> _allAudioFilesFilterList;

    public List<string> AllAudioFilesFilterList => _allAudioFilesFilterList;

    public SupportedFileExtensions(IPlatformProvider platformProvider)
    {
        _platformProvider = platformProvider;

        // All extensions are stored in lower case with a leading dot, matching what
        // IsValidAudioFile builds from a path.
        _allAudioFilesFilterList = new List<string>
        {
            ".mp3",
            ".mpc",
            ".mp+",
            ".mp4",
            ".m4a",
            ".m4b",
            ".flac",
            ".wav",
            ".wave",
            ".m4p",
            ".ogg",
            ".aac",
            ".ape",
            ".wv",
            ".aif",
            ".aiff",
            ".aifc"
        };
        
        if (platformProvider.SupportsDsf)
        {
            _allAudioFilesFilterList.Add(".dsf");
        }
        
        // Add Windows Media for Windows
        if (platformProvider.GetHostPlatform == HostPlatforms.Windows)
        {
            _allAudioFilesFilterList.Add(".wma");
        }
    }
    
    public bool IsValidAudioFile(string file)
    {
        // Lower-cases the extension first, so "SONG.MP3" matches. A path with no extension yields
        // an empty extension and is rejected.
        var extension = Path.GetExtension(file).ToLowerInvariant();
        return AllAudioFilesFilterList.IndexOf(extension) != -1;
    }
        
    private string AudioFileFilterOpenDialogWindows()
    {
        return _platformProvider.SupportsDsf
            ? "Audio files | *.mp3;*.mpc;*.mp+;*.mp4;*.m4a;*.m4b;*.m4p;*.flac;*.wav;*.wave;*.ogg;*.wma;*.aac;*.ape;*.wv;*.aif;*.aiff;*.aifc;*.dsf"
            : "Audio files | *.mp3;*.mpc;*.mp+;*.mp4;*.m4a;*.m4b;*.m4p;*.flac;*.wav;*.wave;*.ogg;*.wma;*.aac;*.ape;*.wv;*.aif;*.aiff;*.aifc";
    }

    private static string AudioFileFilterOpenDialogNotWindows()
    {
        return  "Audio files | *.mp3;*.mpc;*.mp+;*.mp4;*.m4a;*.m4b;*.m4p;*.flac;*.wav;*.wave;*.ogg;*.aac;*.ape;*.wv;*.aif;*.aiff;*.aifc";
    }
    
    /// <summary>
    /// Non-Windows hosts get a filter without WMA or DSF, whatever the DSF support. The Windows
    /// filter includes DSF only when it is supported.
    /// </summary>
    public string AudioFileFilterOpenDialog => _platformProvider.GetHostPlatform != HostPlatforms.Windows
        ? AudioFileFilterOpenDialogNotWindows()
        : AudioFileFilterOpenDialogWindows();
}
