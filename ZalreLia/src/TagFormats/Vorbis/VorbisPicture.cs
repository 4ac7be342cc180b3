/*
 * Models a FLAC picture metadata block: picture type, MIME type, description, image dimensions,
 * color info and the image bytes. LoadFromStream reads these fields in block order from a given
 * offset. LoadPictureFromFile and MapFromImPictureFrame fill them from a file or from an
 * ImPictureFrame instead. SaveToStream writes them back in the same order, optionally preceded by
 * a 4-byte block header whose size comes from FrameSize, so FrameSize must track every field
 * SaveToStream writes.
 */
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.Flac;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats.Vorbis
{
    public class VorbisPicture
    {
        private int _mimeSize;
        private string _mime;
        private int _descriptionSize;
        private int _width;
        private int _height;
        private int _colorDepth;
        private int _colorsUsed;
        private int _pictureSize;
        private byte[] _pictureData;

        public string Description { get; private set; }
        public ImPictureTypes PictureType { get; private set; }

        /// <summary>
        /// Adds the 4-byte block header that SaveToStream writes when writeMarker is true.
        /// </summary>
        public int TotalFrameSize => FrameSize + 4;

        public int PictureDataSize => _pictureSize;

        /// <summary>
        /// After Clear the string fields are null, so the picture must be loaded or mapped again
        /// before FrameSize or SaveToStream is used.
        /// </summary>
        public void Clear()
        {
            _mime = null;
            _pictureData = null;
            Description = null;
        }

        public void LoadFromStream(Stream stream, long offset)
        {
            stream.Position = offset;

            // Only the low 8 bits of the value read become the picture type.
            PictureType = (ImPictureTypes)(0xff & Id3V2Helpers.GetId3V2SizeFromStream(stream));

            _mimeSize = Id3V2Helpers.GetId3V2SizeFromStream(stream);
            _mime = ValviDexHelpers.GetFixedSizeString(stream, _mimeSize);

            _descriptionSize = Id3V2Helpers.GetId3V2SizeFromStream(stream);
            Description = _descriptionSize > 0 ? ValviDexHelpers.GetFixedSizeStringUtf8(stream, _descriptionSize) : string.Empty;

            _width = Id3V2Helpers.GetId3V2SizeFromStream(stream);
            _height = Id3V2Helpers.GetId3V2SizeFromStream(stream);
            _colorDepth = Id3V2Helpers.GetId3V2SizeFromStream(stream);
            _colorsUsed = Id3V2Helpers.GetId3V2SizeFromStream(stream);

            _pictureSize = Id3V2Helpers.GetId3V2SizeFromStream(stream);

            // A negative size, or one larger than the bytes left in the stream, stops the load
            // with the size set to 0 and the image bytes left as they were.
            if (_pictureSize < 0 || _pictureSize > stream.Length - stream.Position)
            {
                _pictureSize = 0;
                return;
            }

            _pictureData = new byte[_pictureSize];
            stream.ReadExactly(_pictureData, 0, _pictureSize);
        }

        /// <summary>
        /// Width, height, color depth and colors used are not set here and keep their current
        /// values, which are 0 on a new instance.
        /// </summary>
        public void LoadPictureFromFile(string filename, ImPictureFrame source)
        {
            using var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            _pictureSize = (int)fileStream.Length;
            _pictureData = new byte[_pictureSize];
            fileStream.ReadExactly(_pictureData, 0, _pictureSize);
            Description = source.Description ?? "";
            _mime = source.MIMEType ?? "";
            PictureType = source.PictureType;
        }

        public void SaveToStream(Stream stream, bool writeMarker = true)
        {
            var frameSize = FrameSize;
            // Splits the size into the header's three big-endian bytes, keeping only the low 24
            // bits; e.g. 70000 = 0x011170 gives 0x01, 0x11, 0x70.
            var size24 = frameSize % 0x1000000;
            var highByte = size24 / 0x10000;
            var low16 = size24 % 0x10000;
            var middleByte = low16 / 0x100;
            var lowByte = (byte)(low16 % 0x100);

            var marker = new byte[]
            {
                FlacConstants.HEADER_TYPE_PICTURE,
                (byte)highByte,
                (byte)middleByte,
                lowByte
            };

            if (writeMarker)
            {
                stream.Write(marker, 0, marker.Length);
            }
            ValviDexHelpers.WriteSize(stream, (int)PictureType); // picture type
            // The MIME length written is the character count, which equals the number of bytes
            // that follow when the MIME text is plain ASCII.
            ValviDexHelpers.WriteSize(stream, _mime.Length);
            var data = System.Text.Encoding.ASCII.GetBytes(_mime);
            stream.Write(data, 0, data.Length);

            data = System.Text.Encoding.UTF8.GetBytes(Description); // description
            ValviDexHelpers.WriteSize(stream, data.Length);
            stream.Write(data, 0, data.Length);

            ValviDexHelpers.WriteSize(stream, _width); // width
            ValviDexHelpers.WriteSize(stream, _height); // height
            ValviDexHelpers.WriteSize(stream, _colorDepth); // color depth
            ValviDexHelpers.WriteSize(stream, _colorsUsed); // colors used

            ValviDexHelpers.WriteSize(stream, _pictureSize); // picture size
            stream.Write(_pictureData, 0, _pictureData.Length);
        }
        
        private int FrameSize
        {
            get
            {
                var descBytes = System.Text.Encoding.UTF8.GetBytes(Description);
                // Counts eight 4-byte fields (type, MIME length, description length, width,
                // height, color depth, colors used, picture length), plus the MIME, UTF-8
                // description and image bytes; the block header is not included.
                return 4 + 4 + _mime.Length + 4 + descBytes.Length + 4 + 4 + 4 + 4 + 4 + _pictureSize;
            }
        }

        public ImPictureFrame MapToImPictureFrame()
        {
            return new ImPictureFrame
            {
                Data = _pictureData,
                Description = Description,
                MIMEType = _mime,
                PictureType = PictureType
            };
        }

        public void MapFromImPictureFrame(ImPictureFrame pic)
        {
            _pictureData = pic.Data;
            Description = pic.Description ?? "";
            _mime = pic.MIMEType ?? "";
            PictureType = pic.PictureType;
            // The picture size is taken from the data, so FrameSize and the bytes written agree.
            _pictureSize = pic.Data.Length;
        }
    }
}
