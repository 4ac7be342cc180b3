using ZalreLia.Helpers;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// ID3V2.3 TXXX and WXXX frame and ID3V2.4 TXXX and WXXX frame implementation. The TXXX-Frame is for Text information as the WXXX-Frame is used for URL-links.
/// In ID3V2.3 only one tag for both frames exists whereas in ID3V2.4 there are two different frames. The only difference in the code of the classes is that the
/// key to the WXXX-Frame is "WXXX" instead of "TXXX" so there is just one class that does the job of both.
/// </summary>
/// <seealso cref="BaseTagField"/>
public class Id3V2TXXXWXXXFrame : Id3V2BaseTagFrame, IId3V2TxxxFrame
{
    private Id3V2TextEncoding _textEncoding;

    /// <summary>
    /// The content of the frame
    /// </summary>
    public string Content { get; set; }

    /// <summary>
    /// The description of the frame
    /// </summary>
    public string Description { get; set; }

    //*************************************************
    //******************* Creators ********************
    //*************************************************
    /// <summary>
    /// TXXXWXXXFrame constructor
    /// </summary>
    public Id3V2TXXXWXXXFrame()
    {
    }

    /// <summary>
    /// TXXXWXXXFrame constructor
    /// </summary>
    /// <param name="key"> </param>
    public Id3V2TXXXWXXXFrame(string key) : base(key)
    {
    }

    /// <summary>
    /// TXXXWXXXFrame constructor.
    /// Used by TXXXWXXXFrame.LoadFromStream.
    /// </summary>
    /// <param name="header">A TagFrameHeader object</param>
    /// <param name="key"> </param>
    public Id3V2TXXXWXXXFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
    {
    }

    //*************************************************
    //***************** Read / Write ******************
    //*************************************************
    /// <summary>
    /// Loads the contents of the TXXXWXXXFrame from a stream.
    /// </summary>
    /// <param name="stream">A Stream containing the TXXXWXXXFrame.</param>
    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        long dataStartPosition = stream.Position;
        long originalFrameSize = frameSize;

        //read the header part from the stream
        base.LoadFromStream(stream, unsynchroization);

        //encrypted and/or zip compression (as a result of error while saving id3v24 files with mp3tag)
        //since the stream can not be seek we use a memory stream as a workaround
        MemoryStream resynchronizedStream = new MemoryStream();

        //workaround for ID3v2.4 frames with syncsave data in it:
        if (unsynchroization)
        {
            // copy the stream data to the memory stream for unsynchronization
            int dataLengthCorrection = DataLengthIndicator == true ? 4 : 0;
            long dataLength = frameSize - dataLengthCorrection;
            if (dataLength < 0 || (stream.CanSeek && dataLength > stream.Length - stream.Position))
                throw new EndOfStreamException();
            byte[] data = new byte[dataLength];
            stream.ReadExactly(data, 0, data.Length);
            byte[] newData = Id3V2Helpers.ResynchronizeData(data, out long streamLength);
            resynchronizedStream.Write(newData, 0, (int)streamLength);
            stream = resynchronizedStream;
            stream.Position = 0;
            frameSize = streamLength;
        }

        //read stuff that ist stored in the "front" of the frame - encoding information
        int encodingByteRead = stream.ReadByte();
        _textEncoding = Id3V2Helpers.GetTextEncoding((byte)encodingByteRead);

        switch (_textEncoding)
        {
            case Id3V2TextEncoding.ASCII:
            case Id3V2TextEncoding.UTF8:
                if (frameSize > 1)
                {
                    Description = _textEncoding == Id3V2TextEncoding.ASCII ? ValviDexHelpers.GetNullTerminatedString(stream) : ValviDexHelpers.GetNullTerminatedStringUtf8(stream);
                    int descriptionLength = _textEncoding == Id3V2TextEncoding.ASCII ? ValviDexHelpers.GetZeroStringLength(Description) : ValviDexHelpers.GetZeroStringLengthUtf8(Description);
                    long contentLength = frameSize - descriptionLength;
                    if (contentLength > 0)
                    {
                        contentLength--;
                        Content = _textEncoding == Id3V2TextEncoding.UTF8 ? ValviDexHelpers.GetFixedSizeStringUtf8(stream, (int)contentLength) : ValviDexHelpers.GetFixedSizeString(stream, (int)contentLength);
                    }
                }
                else
                {
                    Content = string.Empty;
                }

                Content = !string.IsNullOrEmpty(Content) ? Content.Trim(['\0', ' ']) : string.Empty;
                break;
                
            case Id3V2TextEncoding.Unicode:
            {
                encodingByteRead = stream.ReadByte();
                //WELVAVIK-4893, some files have incorrect endianness read.
                int endianness = encodingByteRead;
                stream.Position -= 1;

                switch (frameSize)
                {
                    //WELVAVIK-4893, assume that if the frame size is less than 4 that it's corrupt unicode data, we don't want to incorrectly read ASCII data.
                    case <= 4 when frameSize != 1:
                        stream.Position += frameSize - 1; // -1 because this is an odd case where the encoding marker is after the frame size header
                        Content = string.Empty;
                        break;
                    case 1: // WELVAVIK-4375 if frameSize is 1 then there's nothing to read
                        Content = string.Empty;
                        break;
                    default:
                    {
                        int contentStreamLength;
                        if (endianness == 255)
                        {
                            Description = ValviDexHelpers.GetNullTerminatedStringUnicode(stream);
                            contentStreamLength = (int)frameSize - 1 - ValviDexHelpers.GetLengthOfUnicodeBomString(Description, true); // use our length function to accommodate for BOM 255/256s.
                        }
                        else
                        {
                            Description = ValviDexHelpers.GetNullTerminatedString(stream);
                            contentStreamLength = (int)frameSize - Description.Length - 2; // -2 for the encoding byte and the terminator; LATIN1 here, stream is 1 char = 1 byte
                        }
                        encodingByteRead = stream.ReadByte();
                        stream.Position -= 1;
                        Content = encodingByteRead == 255 ? ValviDexHelpers.GetFixedSizeUnicodeStringWithEndianCheck(stream, contentStreamLength) : ValviDexHelpers.GetFixedSizeString(stream, contentStreamLength);
                        break;
                    }
                }
                break;
            }
        }
        Description = Description.Trim([' ', '\0']);
        Content = Content.Trim([' ', '\0']);
        stream.Position = dataStartPosition + originalFrameSize;
    }

    /// <summary>
    /// Saves the TXXXWXXXFrame to a stream.
    /// </summary>
    /// <param name="stream">The stream to save the TXXXWXXXFrame to.</param>
    /// <param name="session"></param>
    public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
    {
        base.SaveToStream(stream, modes, session);
        _textEncoding = modes.SaveInUnicode ? Id3V2TextEncoding.Unicode : Id3V2TextEncoding.UTF8;
        stream.WriteByte((byte)_textEncoding);
        Id3V2Helpers.WriteEncodedStringNullTerminated(stream, Description, _textEncoding);
        Id3V2Helpers.WriteEncodedString(stream, Content, Key == "WXXX" ? Id3V2TextEncoding.UTF8 : _textEncoding);
    }

    //*************************************************
    //******************** Methods ********************
    //*************************************************
    /// <summary>
    /// This method is used internaly to update the size of the <see cref="Id3V2TXXXWXXXFrame"/>.
    /// </summary>
    protected override void UpdateFrameSize(Id3V2TagModes modes)
    {
        frameSize = 1;

        if (modes.SaveInUnicode)
        {
            if (Key == "WXXX")
            {
                frameSize += ValviDexHelpers.GetLengthOfUnicodeBomString(Description, true) + Id3V2Helpers.LengthOfUtf8String(Content);
            }
            else
            {
                frameSize += ValviDexHelpers.GetLengthOfUnicodeBomString(Description, true) + ValviDexHelpers.GetLengthOfUnicodeBomString(Content, false);
            }
        }
        else
        {
            frameSize += ValviDexHelpers.GetZeroStringLengthUtf8(Description) + Id3V2Helpers.LengthOfUtf8String(Content);
        }
    }

    protected override void Clear()
    {
        Description = string.Empty;
        Content = string.Empty;
    }

    /// <inheritdoc/>
    protected override bool GetExists()
    {
        switch (Key)
        {
            case "WXXX":
                return !string.IsNullOrEmpty(Content);
            default:
                if (string.Equals(Description, "#Helium Rating") && Content == "0")
                {
                    return false;
                }
                if (string.Equals(Description, "ReleaseType"))
                {
                    int.TryParse(Content, out int releaseType);
                    if (releaseType == 0 || releaseType > 20)
                    {
                        return false;
                    }
                }
                if (string.Equals(Description, "Obscure") && Content == "0")
                {
                    return false;
                }      
                if (string.Equals(Description, "Obscure") && Content == "-1")
                {
                    return false;
                }
                if (string.Equals(Description, "#Helium Obscure") && Content == "0")
                {
                    return false;
                }
                if (string.Equals(Description, "#Helium2 AlbumID"))
                {
                    return false;
                }

                return !string.IsNullOrEmpty(Description) && !string.IsNullOrEmpty(Content);
        }
    }
    
    /// <inheritdoc/>
    public bool IsNative(ICustomFieldMapper mapper)
    {
        if (mapper != null)
        {
            if (mapper.CustomFieldMap1 != string.Empty && string.Equals(Description, mapper.CustomFieldMap1, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (mapper.CustomFieldMap2 != string.Empty && string.Equals(Description, mapper.CustomFieldMap2, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (mapper.CustomFieldMap3 != string.Empty && string.Equals(Description, mapper.CustomFieldMap3, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (mapper.CustomFieldMap4 != string.Empty && string.Equals(Description, mapper.CustomFieldMap4, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (mapper.CustomFieldMap5 != string.Empty && string.Equals(Description, mapper.CustomFieldMap5, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (mapper.CustomFieldMap6 != string.Empty && string.Equals(Description, mapper.CustomFieldMap6, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (mapper.CustomFieldMap7 != string.Empty && string.Equals(Description, mapper.CustomFieldMap7, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (mapper.CustomFieldMap8 != string.Empty && string.Equals(Description, mapper.CustomFieldMap8, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (mapper.CustomFieldMap9 != string.Empty && string.Equals(Description, mapper.CustomFieldMap9, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (mapper.CustomFieldMap10 != string.Empty && string.Equals(Description, mapper.CustomFieldMap10, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
        }


        if (!string.Equals(Description, "#Helium Rating", StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "ReleaseType", StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Multiple Artists", StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "Comment", StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium2 MixTag" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "Obscure" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "PartOfSeries" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "AlbumArtist" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "Album Artist" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "AlbumVersion" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "PREFERENCE" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "SITUATION" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "TEMPO" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "CD Subtitle" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Album Artist Sort Order" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Custom Field 1" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Custom Field 2" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Custom Field 3" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Custom Field 4" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Custom Field 5" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Custom Field 6" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Custom Field 7" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Custom Field 8" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Custom Field 9" , StringComparison.InvariantCultureIgnoreCase)
            && !string.Equals(Description, "#Helium Custom Field 10" , StringComparison.InvariantCultureIgnoreCase))
        {
            return true;
        }
        return false;
    }
}
