/*
 * Loads and saves the shared Vorbis frame mapping in VorbisFrameMapper.FrameConverter as JSON.
 * Init falls back to the defaults when the file is missing, holds exactly "{}", or cannot be read
 * or parsed. Save serializes the current mapping to the file.
 */
using System.Text.Json;
using ZalreLia.TagFormats.Vorbis;

namespace ZalreLia.Helpers
{
    public class VorbisFrameManager : IVorbisFrameManager
    {
        public void Init(string filename)
        {
            if (File.Exists(filename))
            {
                try
                {
                    var jsonString = File.ReadAllText(filename);
                    // Only an exact "{}" counts as empty; "{ }" or text with surrounding
                    // whitespace goes to the deserializer.
                    if (jsonString.Equals("{}"))
                        VorbisFrameMapper.FrameConverter.InitDefaults();
                    else
                    {
                        // Clear runs before parsing, so if Deserialize throws, the catch puts the
                        // defaults into the cleared converter.
                        VorbisFrameMapper.FrameConverter.Clear();
                        VorbisFrameMapper.FrameConverter = JsonSerializer.Deserialize<VorbisFrameConverter>(jsonString);
                    }
                }
                catch
                {
                    VorbisFrameMapper.FrameConverter.InitDefaults();
                }

            }
            else
            {
                VorbisFrameMapper.FrameConverter.InitDefaults();
            }
        }

        /// <summary>
        /// Write failures reach the caller, so a failed save is not taken for a saved mapping.
        /// </summary>
        public void Save(string filename)
        {
            try
            {
                var json = JsonSerializer.Serialize(VorbisFrameMapper.FrameConverter);
                File.WriteAllText(filename, json);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
