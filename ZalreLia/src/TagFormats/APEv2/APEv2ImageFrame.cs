using System.Text;
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.APEv2
{
    /// <summary>
    /// A cover-picture item: a type name, a description and the raw image bytes.
    /// </summary>
    public class APEv2ImageFrame : BaseTextFrame
    {
        public string Description { get; private set; }

        public byte[] PictureData { get; private set; }

        public ImPictureTypes PictureType { get; private set; }


        /// <summary>
        /// Looks only at the first four bytes. The JPEG test also requires the E0 marker after the
        /// start-of-image bytes. Anything else, including data shorter than four bytes, gives an
        /// empty extension.
        /// </summary>
        private string GetFileExtension()
        {
            // check for jpeg header
            // might not be 100% true but its a close approximation
            if (PictureData is { Length: >= 4 })
            {
                if (PictureData[0] == 0xFF &&
                    PictureData[1] == 0xD8 &&
                    PictureData[2] == 0xFF &&
                    PictureData[3] == 0xE0)
                {
                    return "jpg";
                }
                    
                // PNG header
                if (PictureData[0] == 0x89 &&
                    PictureData[1] == 0x50 &&
                    PictureData[2] == 0x4E &&
                    PictureData[3] == 0x47)
                {
                    return "png";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// False while PictureData was never assigned, as after the early return in LoadFromStream.
        /// </summary>
        protected override bool GetExists()
        {
            // (pictures can't be empty, so just check for the data)
            return PictureData is { Length: > 0 };
        }

        /// <summary>
        /// Layout: 32-bit size, 32-bit flags, null-terminated type name, null-terminated
        /// description, then the image bytes.
        /// </summary>
        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                // size is the apic size, not the data stream size
                int size = reader.ReadInt32();
                // skip flags
                reader.ReadInt32();
                
                // read the picture type
                string id = ValviDexHelpers.GetNullTerminatedString(stream);
                // A one-character type name ends the read early and leaves every property
                // unchanged.
                if (id.Length == 1) 
                    return;
                
                PictureType = id.GetPictureTypeFromString();
                
                // read description (UTF-8, as SaveToStream writes it)
                long descriptionStart = stream.Position;
                Description = ValviDexHelpers.GetNullTerminatedStringUtf8(stream);
                
                // read picture
                // calculate size (total size minus the description's bytes and null char)
                int remainingSize = size - (int)(stream.Position - descriptionStart);
                if (remainingSize < 0)
                {
                    throw new InvalidDataException("Invalid picture size.");
                }

                // On seekable streams, an overlong size fails here, before the buffer is
                // allocated.
                if (stream.CanSeek && remainingSize > stream.Length - stream.Position)
                {
                    throw new EndOfStreamException();
                }

                PictureData = new byte[remainingSize];
                // Throws EndOfStreamException if a non-seekable stream ends early.
                stream.ReadExactly(PictureData);
            }
        }

        public override void SaveToStream(Stream stream)
        {
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                // write size (description's UTF-8 bytes plus null char plus picture data)
                int size = (Encoding.UTF8.GetByteCount(Description) + 1);
                size += PictureData.Length;
                writer.Write(size);
                
                // write flags (always 2)
                int flags = 2;
                writer.Write(flags);
                
                // write picture type
                string typeStr = PictureType.PictureTypeDisplayName();
                byte[] typeBytes = Encoding.UTF8.GetBytes(typeStr);
                writer.Write(typeBytes, 0, typeBytes.Length);
                
                // write picture type termination
                ValviDexHelpers.WriteNullTermination(stream);
                
                // write description
                byte[] descBytes = Encoding.UTF8.GetBytes(Description);
                writer.Write(descBytes, 0, descBytes.Length);
                
                // write description termination
                ValviDexHelpers.WriteNullTermination(stream);
                
                // write picture data
                writer.Write(PictureData, 0, PictureData.Length);
            }
        }
        
        public ImPictureFrame MapToImPictureFrame()
        {
            // The byte array is shared, not copied, so changes to Data show up in this frame. When
            // no signature is recognised the MIME type is just "image/".
            return new ImPictureFrame
            {
                Data = PictureData,
                Description = Description,
                MIMEType = $"image/{GetFileExtension()}",
                PictureType = PictureType
            };
        }

        public void MapFromImPictureFrame(ImPictureFrame pic)
        {
            PictureData = pic.Data;
            // A null description is stored as empty, so SaveToStream never counts a null.
            Description = pic.Description ?? "";
            PictureType = pic.PictureType;
        }
    }
}
