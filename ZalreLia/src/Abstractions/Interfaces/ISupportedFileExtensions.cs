/*
 * Which audio files the host accepts, by extension.
 */
using System.Collections.Generic;

namespace ZalreLia.Abstractions.Interfaces;

public interface ISupportedFileExtensions
{
    List<string> AllAudioFilesFilterList { get; }
    bool IsValidAudioFile(string file);
    string AudioFileFilterOpenDialog { get; }
}
