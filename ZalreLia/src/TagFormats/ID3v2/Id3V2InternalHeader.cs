using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// The Id3V2Header implements the Header of the ID3 tag. Its total amount of bytes is 10.
/// </summary>
public class Id3V2InternalHeader
{
    // ID3v2 header
    private bool _exists;
    private byte _majorVersion;
    private byte _minorVersion;
    private int _tagSize;
    private bool _unsynchronization;
    private bool _extendedHeader;
    private bool _experimental;
    private bool _footerPresent;
    private bool _brokenHeader;

    private bool ValidVersion => _majorVersion is >= 2 and <= 4;

    //*************************************************
    //****************** constructur  *****************
    //*************************************************       

    public Id3V2InternalHeader()
    {
        _exists = false;
        _majorVersion = 4;
        _minorVersion = 0;
        _tagSize = -1;
        _unsynchronization = false;
        _extendedHeader = false;
        _experimental = false;
        _footerPresent = false;
    }

    //*************************************************
    //******************* Methods  ********************
    //************************************************* 
    /// <summary>
    /// This method is used internally to update the <see cref="Id3V2InternalHeader"/>.
    /// </summary>
    public void Update(int newTagSize, Id3V2TagModes tagModes)
    {
        _tagSize = newTagSize;
        
        _majorVersion = tagModes.SaveId3V24 ? (byte)4 : (byte)3;
        _minorVersion = 0;
        _unsynchronization = false;
        _extendedHeader = false;
        _experimental = false;
        _footerPresent = false;
    }

    /// <summary>
    /// If any new data are added or previous data are removed the header
    /// ID3V2TagSize must be updated.
    /// </summary>
    public void UpdateHeaderSize(int newTagSize)
    {
        _tagSize = newTagSize;
    }

    /// <summary>
    /// Loads the Header from a buffer
    /// </summary>
    /// <param name="buffer">A 10 byte buffer</param>
    public void LoadFromBuffer(byte[] buffer)
    {
        using var ms = new MemoryStream();
        ms.Write(buffer, 0, 10);
        ms.Position = 0;            
        LoadFromStream(ms, false);
    }

    /// <summary>
    /// Loads the Header from a stream.
    /// </summary>
    /// <param name="stream">A Stream to load the Header from.</param>
    public void LoadFromStream(Stream stream, bool checkEnd = true)
    {
        _brokenHeader = false;
        using var reader = new BinaryReader(stream, System.Text.Encoding.ASCII, true);
        string id3 = new(reader.ReadChars(3));
        _exists = id3 == "ID3";
        if (_exists)
        {
            _majorVersion = reader.ReadByte();
            _minorVersion = reader.ReadByte();

            byte flags = reader.ReadByte();                    
            //  bit 7 (big summary bit) indicates unsynchronisation
            _unsynchronization = flags.GetBit(7);
            // bit 6 indicates extended header
            _extendedHeader = flags.GetBit(6);
            // bit 5 indicates the tag is experimental
            _experimental = flags.GetBit(5);
            _footerPresent = flags.GetBit(4);
                           
            byte[] sizeData = reader.ReadBytes(4);
            _tagSize = Id3V2Helpers.DecodeSyncSafeInteger(sizeData);

            //broken tag check
            if(checkEnd && _tagSize >= stream.Length)
            {
                _tagSize = 0;
                _brokenHeader = true; //WELVAVIK-4375 This is the cleanest solution I could find without needing to throw exceptions.
            }
        }
    }

    /// <summary>
    /// Saves the Header to a stream.
    /// </summary>
    /// <param name="stream">The stream to save the Header to.</param>
    public void SaveToStream(Stream stream)
    {
        byte[] headerId3 = System.Text.Encoding.ASCII.GetBytes("ID3");
        stream.Write(headerId3, 0, headerId3.Length);
        stream.WriteByte(_majorVersion);
        stream.WriteByte(_minorVersion);
        byte flags = 0;
        if (_unsynchronization)
        {
            flags += 0x80;
        }
        if (_extendedHeader)
        {
            flags += 0x40;
        }
        if (_experimental)
        {
            flags += 0x20;
        }
        if (_footerPresent)
        {
            flags += 0x10;
        }
        stream.WriteByte(flags);
        stream.WriteSyncSafeInteger(_tagSize);
    }

    /// <summary>
    /// Returns the number of bytes the ID3V2 tag will occupy.
    /// </summary>
    /// <value>The size of the tag or 0 if the tag doesn't exist yet.</value>
    public int SizeOnDisc => _exists ? _tagSize + 10 : 0;

    /// <inheritdoc cref="AbstractValviDex.ValidTag"/>
    public bool ValidTag => _exists && ValidVersion && _tagSize > 0 && !_brokenHeader;

    /// <summary>
    /// Adjusts the tag size variable
    /// </summary>
    /// <param name="newSize"></param>
    public void AdjustTagSize(int newSize)
    {
        _tagSize = newSize;
    }

    //*************************************************
    //******************** Property *******************
    //*************************************************

    /// <summary>
    /// Gets a value indicating whether Id3V2 metadata in the stream exists.
    /// </summary>
    /// <value>
    /// If true, Id3V2 metadata in the stream exists.
    /// </value>
    public bool Exists => _exists;

    /// <summary>
    /// Returns the major version number of the ID3V2 Tag.
    /// </summary>
    /// <value>The major version number.</value>
    public int MajorVersion => _majorVersion;

    /// <summary>
    /// Return the minor version number of the ID3V2 Tag.
    /// </summary>
    /// <value>The minor version number.</value>
    public int MinorVersion => _minorVersion;

    /// <summary>
    /// Gets a value indicating whether unsynchronization is used.
    /// </summary>
    /// <value>
    ///     <c>true</c> if unsynchronization; otherwise if synchronization, <c>false</c> .
    /// </value>;
    public bool Unsynchronization => _unsynchronization;

    /// <summary>
    /// Gets a value indicating whether 
    /// </summary>
    /// <value>
    ///     <c>true</c> if an extended header exists otherwise, <c>false</c> .
    /// </value>
    public bool ExtendedHeader => _extendedHeader;

    /// <summary>
    /// Gets a value indicating whether the current tag is an experimental one.
    /// </summary>
    /// <value>
    ///     <c>true</c> if experimental otherwise, <c>false</c> .
    /// </value>
    public bool Experimental => _experimental;

    /// <summary>
    /// Gets a value indicating whether [footer present].
    /// </summary>
    /// <value>
    /// 	<c>true</c> if [footer present]; otherwise, <c>false</c>.
    /// </value>
    public bool FooterPresent => _footerPresent;

    /// <summary>
    /// Whether the header was detected in the stream but was clearly invalid (generally a truncated/corrupt tag).
    /// </summary>
    public bool BrokenHeader => _brokenHeader;

    /// <summary>
    /// Gets the size of the full tag in bytes excluding the header.
    /// </summary>
    /// <value>The size of the tag excluding the header.</value>
    public int TagSize => _tagSize;
}
