/*
 * Audio properties of one file, read by a format parser from a stream. Bitrate is in kbit/s,
 * Duration in whole seconds, Filetime a Windows file time.
 */
using System.IO;

namespace ZalreLia.Abstractions.Interfaces;

public interface IAudioFile
{
    /// <summary>
    /// Channel modes, numbered as the two channel-mode bits of an MPEG audio frame header.
    /// </summary>
    enum ChannelType
    {
        Stereo,
        JointStereo,
        DualChannel,
        Mono
    }

    string Version { get; }
    bool IsVbr { get; }
    byte Channels { get; }
    bool Exists { get; set; }
    int BitsPerSample { get; }
    long FileSize { get; }
    int Bitrate { get; }
    long Duration { get; }
    int SampleRate { get; }
    string ProfileName { get; }
    long Filetime { get; }
    string Filetype { get; }
    string Filename { get; }
    bool IsValid { get; }
    void LoadFromStream(Stream stream, string filename, int offset = 0);

    /// <summary>
    /// Corrects the bitrate once the sizes of the ID3v2, APEv2 and ID3v1 tags are known.
    /// </summary>
    void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size);
}
