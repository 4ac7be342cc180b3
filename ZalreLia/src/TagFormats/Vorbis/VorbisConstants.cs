/*
 * Constants of the Vorbis comment format that the tag classes share.
 */
namespace ZalreLia.TagFormats.Vorbis
{
    public static class VorbisConstants
    {
        /// <summary>
        /// Packet type 3 followed by "vorbis": the signature that opens the comment header packet
        /// of an Ogg Vorbis stream. VorbisTag writes it in front of the comment block for Ogg; FLAC
        /// blocks carry no such signature.
        /// </summary>
        public const string VORBIS_TAG_ID = "\u0003vorbis";
    }
}
