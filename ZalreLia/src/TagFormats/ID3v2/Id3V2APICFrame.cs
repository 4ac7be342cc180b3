/*
 * The ID3v2 attached picture frame (APIC): an encoding byte, a MIME type (ISO-8859-1, zero
 * terminated), a picture type byte, a terminated description in the frame's encoding and the
 * image bytes. Frames that cannot be parsed are flagged with HasErrors so Id3V2Tag can skip them;
 * IncorrectMime flags a MIME type that names another image format than the data's signature.
 * MapToImPictureFrame / MapFromImPicture convert to and from the library's picture model. The
 * frame keeps the tag's settings (Session) but reads none of them.
 */
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// Attached picture frame implementation.
/// </summary>
public class Id3V2APICFrame : Id3V2BaseTagFrame
{
    private string _mime;
    private byte[] _pictureData;

    /// <summary>
    /// APICFrame constructor for a new, empty picture.
    /// </summary>
    /// <param name="key">The frame id ("APIC").</param>
    public Id3V2APICFrame(string key) : base(key)
    {
        _mime = string.Empty;
        _pictureData = [];
        Description = string.Empty;
    }

    /// <summary>
    /// APICFrame constructor used before LoadFromStream.
    /// </summary>
    /// <param name="header">The frame header read from the tag.</param>
    /// <param name="key">The key; empty takes the header's key.</param>
    public Id3V2APICFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
    {
        _mime = string.Empty;
        _pictureData = [];
        Description = string.Empty;
    }

    /// <summary>
    /// Settings of the tag the frame belongs to.
    /// </summary>
    public IIMTagSettings Session { get; set; }

    /// <summary>
    /// The picture description.
    /// </summary>
    public string Description { get; private set; }

    /// <summary>
    /// The picture type (ID3v2 numbering).
    /// </summary>
    public ImPictureTypes PictureType { get; private set; }

    /// <summary>
    /// True when the last LoadFromStream found no valid picture: data too short or running past
    /// the stream, an unknown text encoding, an unterminated MIME type or no image bytes.
    /// </summary>
    public bool HasErrors { get; private set; }

    /// <summary>
    /// True when the image bytes carry a known signature (see ImageFormatHelpers) and the MIME type
    /// names another format or none it knows. "image/jpg" counts as JPEG and "image/bitmap" as BMP,
    /// since the library writes those itself.
    /// </summary>
    public bool IncorrectMime
    {
        get
        {
            var dataFormat = ImageFormatHelpers.GetImageFormat(_pictureData);
            return dataFormat != ImageFormatHelpers.ImageFormat.Unknown && dataFormat != GetFormatFromMime(_mime);
        }
    }

    /// <summary>
    /// Loads the frame from a stream positioned at the frame data. Errors in the data set
    /// HasErrors instead of throwing; the stream position is then undefined.
    /// </summary>
    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        base.LoadFromStream(stream, unsynchroization);
        HasErrors = true;

        byte[] data;
        try
        {
            data = Id3V2COMMFrame.ReadFrameData(stream, frameSize, DataLengthIndicator, unsynchroization);
        }
        catch (EndOfStreamException)
        {
            return;
        }

        if (data.Length < 4 || data[0] > 3)
        {
            return;
        }

        var encoding = data[0];
        var position = 1;
        _mime = Id3V2COMMFrame.ReadTerminatedText(data, ref position, 0);
        if (position >= data.Length)
        {
            return;
        }

        PictureType = (ImPictureTypes)data[position++];
        Description = Id3V2COMMFrame.ReadTerminatedText(data, ref position, encoding).Trim(' ', '\0');
        _pictureData = data[position..];
        HasErrors = _pictureData.Length == 0;
    }

    /// <summary>
    /// Saves the frame; the description is UTF-16 when the modes ask for Unicode, else ISO-8859-1.
    /// </summary>
    public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
    {
        base.SaveToStream(stream, modes, session);
        var textEncoding = modes.SaveInUnicode ? Id3V2TextEncoding.Unicode : Id3V2TextEncoding.ASCII;
        stream.WriteByte((byte)textEncoding);
        Id3V2Helpers.WriteEncodedStringNullTerminated(stream, _mime, Id3V2TextEncoding.ASCII);
        stream.WriteByte((byte)PictureType);
        Id3V2Helpers.WriteEncodedStringNullTerminated(stream, Description, textEncoding);
        stream.Write(_pictureData, 0, _pictureData.Length);
    }

    protected override void UpdateFrameSize(Id3V2TagModes modes)
    {
        // encoding byte, terminated MIME type, picture type byte
        frameSize = 1 + Id3V2Helpers.LengthOfASCIIString(_mime) + 1 + 1;
        frameSize += modes.SaveInUnicode
            ? ValviDexHelpers.GetLengthOfUnicodeBomString(Description, true)
            : Id3V2Helpers.LengthOfASCIIString(Description) + 1;
        frameSize += _pictureData.Length;
    }

    /// <inheritdoc/>
    protected override bool GetExists() => _pictureData.Length != 0;

    /// <summary>
    /// Drops the image bytes.
    /// </summary>
    public void ClearData()
    {
        _pictureData = [];
    }

    public ImPictureFrame MapToImPictureFrame()
    {
        // The byte array is shared, not copied.
        return new ImPictureFrame
        {
            Data = _pictureData,
            Description = Description,
            MIMEType = _mime,
            PictureType = PictureType
        };
    }

    /// <summary>
    /// Takes over the picture. Null data, description or MIME type are stored empty; a picture
    /// without data does not exist and is not saved.
    /// </summary>
    public void MapFromImPicture(ImPictureFrame pic)
    {
        _pictureData = pic.Data ?? [];
        Description = pic.Description ?? string.Empty;
        _mime = pic.MIMEType ?? string.Empty;
        PictureType = pic.PictureType;
    }

    private static ImageFormatHelpers.ImageFormat GetFormatFromMime(string mime)
    {
        return mime.ToLowerInvariant() switch
        {
            "image/jpeg" or "image/jpg" => ImageFormatHelpers.ImageFormat.Jpeg,
            "image/png" => ImageFormatHelpers.ImageFormat.Png,
            "image/gif" => ImageFormatHelpers.ImageFormat.Gif,
            "image/bmp" or "image/bitmap" => ImageFormatHelpers.ImageFormat.Bmp,
            "image/tiff" => ImageFormatHelpers.ImageFormat.Tiff,
            _ => ImageFormatHelpers.ImageFormat.Unknown
        };
    }
}
