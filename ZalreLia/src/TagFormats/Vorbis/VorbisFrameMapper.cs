/*
 * Holds one shared VorbisFrameConverter instance in a public static field.
 */
namespace ZalreLia.TagFormats.Vorbis
{
    public static class VorbisFrameMapper
    {
        public static VorbisFrameConverter FrameConverter = new VorbisFrameConverter();
    }
}
