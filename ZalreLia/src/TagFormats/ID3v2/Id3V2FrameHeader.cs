using ZalreLia.Helpers;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// This class abstracts a Frame header within a ID3V2 tag.
/// </summary>
public class Id3V2FrameHeader
{
    private bool _exists;

    private string _key;

    private long _size;
    private bool _tagAlterPreservation;
    private bool _fileAlterPreservation;
    private bool _readOnly;
    private bool _compression;
    private bool _encryption;
    private bool _groupingIdentity;
    private string _firstFourBytesAsString;
    private bool _unsynchronization;
    private bool _dataLengthIndicator;

    public bool DataLengthIndicator => _dataLengthIndicator;

    public bool Compression => _compression;
    
    public bool Unsynchronization => _unsynchronization;

    //*************************************************
    //******************** Methods ********************
    //*************************************************
    /// <summary>
    /// Loads the TagFrameHeader from a stream.
    /// </summary>
    /// <param name="reader">A Stream containing the TagFrameHeader.</param>
    /// <param name="tagModes">Current tag model</param>
    public void LoadFromStream(BinaryReader reader, Id3V2TagModes tagModes)
    {
        _exists = true;

        _key = new string(reader.ReadChars(4)); //4 bytes

        _size = tagModes.TrueId3V24 ? Id3V2Helpers.GetId3V2SyncSafeSizeFromStream(reader.BaseStream, out _firstFourBytesAsString) : Id3V2Helpers.GetId3V2SizeFromStream(reader.BaseStream, out _firstFourBytesAsString);

        //the first bit of the byte
        byte flags = reader.ReadByte();
        _tagAlterPreservation = flags.GetBit(7);
        _fileAlterPreservation = flags.GetBit(6);
        _readOnly = flags.GetBit(5);

        //the second bit of the byte
        flags = reader.ReadByte();
        _groupingIdentity = flags.GetBit(6);
        _compression = flags.GetBit(3);
        _encryption = flags.GetBit(2);
        _unsynchronization = flags.GetBit(1);
        _dataLengthIndicator = flags.GetBit(0);
    }

    public bool IsPadding => _key == "\0\0\0\0" && _size == 0;

    /// <summary>
    /// Invalidates the current header into a data container
    /// that can't be saved to a stream.
    /// </summary>
    public void Invalidate() //this method has the effect that this header _exists = false but still can be used as a data container e.g. to read a stream the next time
    {
        _exists = false;
        _key = string.Empty;
        _size = -1;
        _tagAlterPreservation = false;
        _fileAlterPreservation = false;
        _readOnly = false;
        _compression = false;
        _encryption = false;
        _groupingIdentity = false;
        _unsynchronization = false;
        _dataLengthIndicator = false;
    }

    //*************************************************
    //******************** Properties *****************
    //*************************************************
    /// <summary>
    /// Gets a value indicating whether the Frame Header exists.
    /// </summary>
    /// <value>
    ///     <c>true</c> if [exists]; otherwise, <c>false</c> .
    /// </value>
    public bool Exists => _exists;

    /// <summary>
    /// Gets or sets the key.
    /// </summary>
    /// <value>The key.</value>
    public string Key
    {
        get => _key;
        set => _key = value;
    }

    /// <summary>
    /// Gets the raw size.
    /// </summary>
    /// <value>The raw size.</value>
    public long Size => _size;
    public string FirstFourBytesAsString => _firstFourBytesAsString;
}
