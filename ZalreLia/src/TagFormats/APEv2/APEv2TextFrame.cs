/*
 * Reads and writes one APE text item laid out as a 4-byte value length, 4-byte flags, a
 * null-terminated UTF-8 key, then the value bytes. LoadFromStream fills Key, Content and the two
 * private fields, which IsPicture and GetExists then read. SaveToStream writes the same layout
 * back with the flags set to zero. The reader and writer both leave the caller's stream open.
 */
using System.IO;
using System.Text;
using System;
using System.Collections.Generic;
using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.APEv2
{
    public class APEv2TextFrame : BaseTextFrame
    {
        private int _tagLength;
        private UInt32 _tagFlags;

        /// <summary>
        /// For four numeric keys the frame counts as present only when Content parses to a positive
        /// integer. For example, "3" is present, while "0", "-2", "abc" or empty leave value at
        /// zero or below and report absent.
        /// </summary>
        protected override bool GetExists()
        {
            if (this.Key == "ReleaseType" || this.Key == "Quality" || this.Key == "Obscure" || this.Key == "BPM")
            {                
                int.TryParse(this.Content, out int value);               
                return value > 0;
            }
            return !string.IsNullOrEmpty(this.Content);
        }

       
        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            // Kept so that a misaligned read can restart one byte later.
            long originalPos = stream.Position;

            using (BinaryReader binReader = new BinaryReader(stream, Encoding.UTF8, true))
            {

                _tagLength = binReader.ReadInt32();
                if (_tagLength > 1048576)   //too large - something's gone wrong - don't proceed.
                {
                    this.Content = string.Empty;
                    this.Key = string.Empty;
                    return;
                }

                _tagFlags = (uint)binReader.ReadInt32();

                this.Key = ValviDexHelpers.GetNullTerminatedString(binReader.BaseStream);

                // An empty key with zero flags is taken as misalignment. The reader rewinds to one
                // byte past the start and reads length, flags and key again, and it retries only
                // once.
                if (string.IsNullOrEmpty(Key) && _tagFlags == 0)   //When reading audible.m4b this seems to fix the problem with reading out of sync at startup.
                {
                    stream.Position = originalPos + 1;
                    _tagLength = binReader.ReadInt32();
                    if (_tagLength > 1048576)   //too large - something's gone wrong - don't proceed.
                    {
                        this.Content = string.Empty;
                        this.Key = string.Empty;
                        return;
                    }

                    _tagFlags = (uint)binReader.ReadInt32();

                    this.Key = ValviDexHelpers.GetNullTerminatedString(binReader.BaseStream);

                }
            }

            // For pictures no value bytes are consumed here, so the stream is left at the start of
            // the value.
            if (!IsPicture)
            {
                try
                {

                    // The length is a byte count, so it goes straight to the fixed-size UTF-8
                    // read. Any exception there is swallowed and Content is left unchanged.
                    var content = ValviDexHelpers.GetFixedSizeStringUtf8(stream, _tagLength);                    
                    this.SetContent(content);

                }
                catch (Exception)
                {
                }
            }
            
        }

        /// <summary>
        /// True when the key contains "MP3GAIN" or "REPLAYGAIN" under a case-sensitive comparison,
        /// as in "REPLAYGAIN_TRACK_GAIN", or when it exactly equals one of the five listed keys.
        /// </summary>
        public bool IsCopyNeeded
        {
            get { 
                List<string> specialKeys = new List<string>() {
                    APEv2TagFrameConstants.DEBUT_ALBUM,
                    APEv2TagFrameConstants.PUBLICATIONRIGHT,
                    APEv2TagFrameConstants.EAN_UPC,
                    APEv2TagFrameConstants.ISBN,
                    APEv2TagFrameConstants.SUBTRACKS
                };


                if(this.Key.Contains("MP3GAIN", System.StringComparison.CurrentCulture)
                    || this.Key.Contains("REPLAYGAIN", System.StringComparison.CurrentCulture)
                    || specialKeys.IndexOf(this.Key) != -1)
                {
                    return true;
                }
                return false;                  
            }
        }


        public override void SaveToStream(Stream stream)
        {


            using (BinaryWriter w = new BinaryWriter(stream, Encoding.UTF8, true))
            {                
                // This is a UTF-8 byte count, not a character count: "é" counts as 2, which
                // matches how LoadFromStream reads the value back.
                int len = Encoding.UTF8.GetByteCount(this.Content);
                w.Write(len);                                              
                
                // The flags are written as zero, so a frame saved here and reloaded reports
                // IsPicture as false.
                w.Write(0);

                //key
                byte[] keyBytes = Encoding.UTF8.GetBytes(this.Key);
                w.Write(keyBytes, 0, keyBytes.Length);

                //force the null terminator to be one byte:
                ValviDexHelpers.WriteNullTermination(stream);

                //value
                byte[] valueBytes = Encoding.UTF8.GetBytes(this.Content);
                w.Write(valueBytes, 0, valueBytes.Length);

            }           

        }

        public bool IsPicture  
        {
            get
            {
                return ValviDexHelpers.IsPicture(this.Key) && _tagFlags != 0;
            }
        }





    }
}
