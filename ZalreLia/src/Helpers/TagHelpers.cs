/*
 * Declares shared helpers: ContainedTags, one flag per tag format a file holds, all false when
 * new; a release-type count; and IVorbisFrameManager, whose Init and Save each take a filename, so
 * reading and saving may target different files.
 */
using System;
using ZalreLia.TagFormats.ID3v2;
using ZalreLia.TagFormats.Lyrics3;
using ZalreLia.TagFormats.Wave;

namespace ZalreLia.Helpers;

#region Enum

public struct ContainedTags
{
    public bool Id3V2;
    public bool Id3V1;
    public bool Vorbis;
    public bool ApeV2;
    public bool Lyrics3V2;
    public bool WMA;
    public bool M4A;
    public bool Wave;
}

public static class ZalreLiaConstants
{
    public const int CONST_RELEASETYPE_COUNT = 19;
}
#endregion

#region Interface

public interface IVorbisFrameManager
{
    void Init(string filename);
    void Save(string filename);
}
#endregion
