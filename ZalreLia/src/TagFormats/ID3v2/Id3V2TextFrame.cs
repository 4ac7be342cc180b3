using System.Globalization;
using ZalreLia.Helpers;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// ID3V2.3 and ID3V2.4 Text frame implementation,
/// Id3v2.4 doesn't have TYER and TDAT tags, so
/// if the year and the day of a track are needed
/// TDRC has to be used. Unlike the
/// picture frame, several text frames can occur in a tag
/// </summary>
public class Id3V2TextFrame : Id3V2BaseTagFrame
{
    //*************************************************
    //******************* Creators ********************
    //*************************************************
    /// <summary>
    /// TextFrame constructor
    /// </summary>
    public Id3V2TextFrame()
    {
    }

    /// <summary>
    /// TextFrame constructor.
    /// Two instances of TextFrame with the same key
    /// are considered to be equal.
    /// </summary>
    /// <param name="key">id3x key</param>
    public Id3V2TextFrame(string key)
        : base(key)
    {
    }

    /// <summary>
    /// TextFrame constructor.
    /// Used by TextFrame.LoadFromStream.
    /// </summary>
    /// <param name="header">A TagFrameHeader object</param>
    /// <param name="key"></param>
    public Id3V2TextFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
    {
        Content = string.Empty;
    }

    //*************************************************
    //******************** Methods ********************
    //*************************************************
    /// <summary>
    /// Loads the contents of the TextFrame from a stream
    /// </summary>
    /// <param name="stream">Stream contating  the TextFrame</param>
    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        base.LoadFromStream(stream, unsynchroization);
        if (frameSize == 0)
            return;

        long streamLength;
        MemoryStream resynchronizedStream = new MemoryStream();

        if (unsynchroization)
        {
            // copy the stream data to the memory stream for unsychronization
            int dataLengthCorrection = DataLengthIndicator == true ? 4 : 0;
            EnsureAvailable(stream, frameSize - dataLengthCorrection);
            byte[] data = new byte[frameSize - dataLengthCorrection];
            stream.ReadExactly(data, 0, data.Length);
            byte[] newData = Id3V2Helpers.ResynchronizeData(data, out streamLength);
            resynchronizedStream.Write(newData, 0, (int)streamLength);
            stream = resynchronizedStream;
            stream.Position = 0;
            frameSize = streamLength;
        }

        int encodingByteRead = stream.ReadByte();
        _textEncoding = Id3V2Helpers.GetTextEncoding((byte)encodingByteRead);
        long streamPosition = stream.Position;

        switch (_textEncoding)
        {
            case Id3V2TextEncoding.Undefined:
                stream.Seek(frameSize - 1, SeekOrigin.Current);
                break;

            case Id3V2TextEncoding.ASCII:
            case Id3V2TextEncoding.UTF8:
                Content = _textEncoding == Id3V2TextEncoding.UTF8 ? ValviDexHelpers.GetFixedSizeStringUtf8(stream, (int)frameSize - 1) : ValviDexHelpers.GetFixedSizeString(stream, (int)frameSize - 1);
                //check for embedded id3v2.4 and unsynchronized frames 
                string untrimmed = Content;
                Content = Content.Trim(['\0', ' ']);
                if (!string.IsNullOrEmpty(Content) && Content != "\0")
                {
                    if (untrimmed.Length > 6 && untrimmed[0] == 0 && untrimmed[1] == 0 && untrimmed[3] == 1 && untrimmed[4] == 255 &&
                                untrimmed[5] == 0 && untrimmed[6] == 254)
                    {
                        stream.Position = streamPosition + 4;
                        EnsureAvailable(stream, frameSize - 1 - 4);
                        byte[] data = new byte[frameSize - 1];
                        stream.ReadExactly(data, 0, (int)frameSize - 1 - 4);
                        byte[] newData = Id3V2Helpers.ResynchronizeData(data, out streamLength);
                        MemoryStream unsync = new MemoryStream();
                        unsync.Write(newData, 0, (int)streamLength);
                        unsync.Position = 0;
                        Content = ValviDexHelpers.GetFixedSizeStringUnicode(unsync, (int)streamLength);
                    }
                    if (Key == "TCON")
                    {
                        Content = Content.Replace('\0', ';');
                    }
                }
                //mul value can be split with nulls
                if (Key != "TMCL" && Key != "IPLS" && Key != "TPE1" && Key != "TIPL")
                {
                    if (Content.IndexOf('\0') > -1)
                    {
                        Content = Content.Replace("\0", "");
                    }
                }

                break;

            case Id3V2TextEncoding.Unicode:

                encodingByteRead = stream.ReadByte();
                stream.Position -= 1;

                // WELVAVIK-4375 Prevent OutOfMemoryException if there is no text after the encoding byte
                switch (frameSize)
                {
                    case 1:
                        Content = string.Empty;
                        break;
                    default:
                        switch (encodingByteRead)
                        {
                            case 254: // Used big-endian
                                Content = ValviDexHelpers.GetFixedSizeStringUnicodeBom(stream, (int)(frameSize - 1));
                                break;
                            case 255: //Used little-endian
                                if (Key == "TIPL" || Key == "TMCL")
                                {
                                    string temp = ValviDexHelpers.GetFixedSizeStringUnicodeKeepNulls(stream, (int)(frameSize - 1)); //with unicode line is empty it is not detected as such:
                                    Content = temp.Replace("\0", Environment.NewLine);
                                }
                                else
                                {
                                    Content = ValviDexHelpers.GetFixedSizeStringUnicode(stream, (int)(frameSize - 1));
                                }

                                break;
                            default:
                                Content = ValviDexHelpers.GetFixedSizeString(stream, (int)(frameSize - 1));
                                Content = ValviDexHelpers.ExtendedNullReplace(Content);
                                break;
                        }
                        break;
                }
                Content = Content.Trim(['\0', ' ']);
                break;
        }
        // Remove Byte Order Mark
        Content = Content.Replace("\uFEFF", "");
            
            
        //sanitize TBPM values            
        if (Key == "TBPM" && !string.IsNullOrEmpty(Content) && Content.Length == 5 && !Content.Contains('.') && !Content.Contains(','))
        {
            string wholePart = Content[..3];
            string fractionPart = Content[3..];
            Content = $"{wholePart}.{fractionPart}";
        }

        Content = Content.Trim();
    }

    /// <inheritdoc/>
    public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
    {
        string content = Content;
        if (Key == "TDRC" && !modes.SaveId3V24 && IsMp3File)
        {
            //fallback but we still need this info - so use TYER to save as wel..
            Key = "TYER";
        }
        else if (Key == "TIPL" && !modes.SaveId3V24)
        {
            Key = "IPLS";
        }
        else if (Key == "TBPM")
        {
            if (modes.SavePCDJBPM)
            {
                SetContent(Content + "00");
            }
            else if (session is {StoreITunesTags: true})
            {
                SetContent(Content + "\0");
            }
            
            
        }
        base.SaveToStream(stream, modes, session);
        _textEncoding = modes.SaveInUnicode ? Id3V2TextEncoding.Unicode : Id3V2TextEncoding.UTF8;
        stream.WriteByte((byte)_textEncoding);
        Id3V2Helpers.WriteEncodedString(stream, Content, _textEncoding);
        Content = content;
    }

    /// <summary>
    /// This method ist used internally to update the size of the <see cref="Id3V2TextFrame"/>.
    /// This method assumes that the Unicode-Format is one of IsoLatin1, UTF8 or Unicode and not one
    /// of the undefined. 
    /// </summary>
    protected override void UpdateFrameSize(Id3V2TagModes modes)
    {
        if (modes.SaveInUnicode)
        {
            frameSize = 1 + ValviDexHelpers.GetLengthOfUnicodeBomString(Content, false);
        }
        else
        {
            frameSize = 1 + Id3V2Helpers.LengthOfUtf8String(Content);
        }
    }

    /// <summary>
    /// Sets the text of the current frame
    /// </summary>
    /// <param name="data"></param>
    public void SetContent(string data)
    {
        Content = data;
    }

    /// <inheritdoc/>
    protected override bool GetExists()
    {
        switch (Key)
        {
            case "TBPM":
                if (string.IsNullOrEmpty(Content))
                    return false;
                string decSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                NumberFormatInfo tempFormat = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
                tempFormat.NumberDecimalSeparator = ".";
                float.TryParse(Content, NumberStyles.Any, CultureInfo.InvariantCulture, out float result);
                tempFormat.NumberDecimalSeparator = decSep;
                return result > 0;
            default:
                return !string.IsNullOrEmpty(Content);
        }
      
    }

    /// <summary>
    /// The actual txt content of the frame
    /// </summary>
    public string Content { get; set; }

    private Id3V2TextEncoding _textEncoding;

    private static void EnsureAvailable(Stream stream, long length)
    {
        if (length < 0 || (stream.CanSeek && length > stream.Length - stream.Position))
            throw new EndOfStreamException();
    }
}
