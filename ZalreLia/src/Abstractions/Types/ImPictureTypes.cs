/*
 * Picture types, numbered as the ID3v2 APIC picture-type byte (the same numbers FLAC picture
 * blocks and TagLib's PictureType use).
 */
namespace ZalreLia.Abstractions.Types;

public enum ImPictureTypes : byte
{
    Other = 0,
    FileIcon = 1,
    OtherFileIcon = 2,
    FrontCover = 3,
    BackCover = 4,
    LeafletPage = 5,
    Media = 6,
    LeadArtist = 7,
    Artist = 8,
    Conductor = 9,
    Band = 10,
    Composer = 11,
    Lyricist = 12,
    RecordingLocation = 13,
    DuringRecording = 14,
    DuringPerformance = 15,
    MovieScreenCapture = 16,
    ColouredFish = 17,
    Illustration = 18,
    BandLogo = 19,
    PublisherLogo = 20
}
