/*
 * Reads a WavPack file's audio properties through TagLib and exposes them through the IAudioFile
 * properties. LoadFromStream is the only method that fills them, so until it runs every property
 * holds its default value.
 */
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.AudioFormats.WavPack
{
    public class WavPackNetAudioFile : IAudioFile
    {
        public string Version { get; private set; }
        public bool IsVbr { get; private set; }
        public byte Channels { get; private set; }
        public bool Exists { get; set; }
        public int BitsPerSample { get; private set; }
        public long FileSize { get; private set; }
        public int Bitrate { get; private set; }
        public long Duration { get; private set; }
        public int SampleRate { get; private set; }
        public string ProfileName { get; private set; }
        public long Filetime { get; private set; }
        public string Filetype { get; private set; }
        public string Filename { get; private set; }
        public bool IsValid { get; private set; }

        /// <summary>
        /// Only the stream's length is used; TagLib reopens the file by name.
        /// </summary>
        public void LoadFromStream(Stream stream, string filename, int offset = 0)
        {
            try
            {
                using TagLib.File f = TagLib.File.Create(filename);
                // A file that TagLib flags as possibly corrupt is marked invalid and absent. The
                // method then returns before any property is filled, so values from an earlier
                // load stay in place.
                IsValid= !f.PossiblyCorrupt;
                if (f.PossiblyCorrupt)
                {
                    Exists = false;
                    return;
                }

                Version = string.Empty;
                IsVbr = true;
                Channels = (byte)f.Properties.AudioChannels;
                Exists = true;
                FileSize = stream.Length;
                Filetime = File.GetLastWriteTime(filename).ToFileTime();
                BitsPerSample = f.Properties.BitsPerSample;
                Bitrate = f.Properties.AudioBitrate;
                // TotalSeconds is truncated, so a duration of 3.9 seconds gives 3.
                Duration = (long)f.Properties.Duration.TotalSeconds;
                SampleRate = f.Properties.AudioSampleRate;
                // ProfileName and Filetype both take TagLib's description text.
                ProfileName = f.Properties.Description;
                Filename = filename;
                Filetype = f.Properties.Description;
            }
            catch (TagLib.CorruptFileException)
            {
                // On either failure only IsValid changes; Exists and the other properties keep
                // their prior values.
                IsValid = false;
            }
            catch (IOException)
            {
                IsValid = false;
            }
        }
        
        public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
        {
            
        }
    }
}
