using ZalreLia.Helpers;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// ID3V2.3  atbstract base tag frame
/// </summary>
public class Id3V2BaseTagFrame : BaseTagField
{
    //*************************************************
    //******************* Creators ********************
    //*************************************************
    /// <summary>
    /// BaseTagframe constructor
    /// </summary>
    public Id3V2BaseTagFrame()
    {
    }

    public Id3V2BaseTagFrame(string key)
    {
        Key = key;
    }

    public Id3V2BaseTagFrame(Id3V2FrameHeader header, string key = "")
    {
        Key = string.IsNullOrEmpty(key) ? header.Key : key;
        if (header != null)
        {
            _dataLengthIndicator = header.DataLengthIndicator;
            frameSize = header.Size;
        }
    }
    
    protected long frameSize;
    private readonly bool _dataLengthIndicator;

    //*************************************************
    //********************** File *********************
    //*************************************************
    public bool IsMp3File { get; set; }
    
    //*************************************************
    //******************* Methods *********************
    //*************************************************
    //Abstract methods or properties are problematic since each derived id3v2 frame has other but not fixed attributes
        
    //Atm for ID3Tag that's the only way detect writing a field
    protected virtual void UpdateFrameSize(Id3V2TagModes modes)
    {}

    protected override long GetFrameSize()
    {
        return frameSize;
    }

    public long TotalFrameSize => frameSize + 10;

    public bool DataLengthIndicator => _dataLengthIndicator;

    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        offsetInStream = stream.Position;
    }
        
    /// <inheritdoc/>
    public virtual void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
    {
        UpdateFrameSize(modes);
        byte[] frameId = System.Text.Encoding.ASCII.GetBytes(Key);
        stream.Write(frameId, 0, Key.Length);
        if (modes.SaveId3V24)
            stream.WriteSyncSafeInteger((int)frameSize);
        else
            stream.WriteSize((int)frameSize);

        //Flags that's we don't need atm.
        stream.WriteByte(0);
        stream.WriteByte(0);
    }
}
