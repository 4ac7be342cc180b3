/*
 * The host's settings as the tag library reads them while loading and saving tags.
 */
using System.Collections.Generic;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.Abstractions.Interfaces;

public interface IIMTagSettings
{
    string ActiveAudioFile { get; set; }
    int ActiveUserId { get; }
    string ActiveUserName { get; }
    bool ApplyUnmatchedRating { get; }
    bool ClearId3v1 { get; }
    bool ConvertTdrcToTyer { get; }
    bool DoNotClearApeTagsWhenSavingId3v2 { get; }
    bool FallbackYear { get; }
    bool ForceClearSubtracks { get; }
    bool ForceClearWaveIntergerTags { get; }

    /// <summary>
    /// -1 means no forced user.
    /// </summary>
    int ForceRatingUserId { get; }

    bool ForceSaveGainTags { get; }
    bool IsDefaultUser { get; }
    bool OverrideReadOnlyAttributeOnSave { get; }

    /// <summary>
    /// Track and disc numbers are written with leading zeros ("03/12").
    /// </summary>
    bool PadTrackNumbersWithZeros { get; }

    bool ReadAlbumArtistFromTPE2 { get; }
    Dictionary<ReleaseTypes, string> ReleaseTypeMapper { get; }
    bool RemoveExistingVorbisFieldsOnSave { get; }
    bool SaveBpmAsInt { get; }
    bool SaveInCompatibleID3v2Mode { get; }
    bool SaveTaggingTime { get; }
    bool StoreITunesTags { get; }
    bool UpdateFileTimeOnSave { get; }
    IUserManager UserManager { get; }
}
