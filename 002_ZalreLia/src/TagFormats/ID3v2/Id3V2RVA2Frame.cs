/*
 * Reads a relative-volume frame only as far as its null-terminated identification string, which it
 * keeps privately. Saving writes nothing to the stream.
 */
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.ID3v2;

public class Id3V2RVA2Frame : Id3V2BaseTagFrame
{
    private string Identification { get; set; } = string.Empty;
    
    public Id3V2RVA2Frame(Id3V2FrameHeader header, string key = "") : base(header, key)
    {
    }
    
    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        base.LoadFromStream(stream, unsynchroization);
        using var reader = new BinaryReader(stream, Encoding.ASCII, true);
        // Only the identification is read, and any bytes after it in the frame are left unread
        // here.
        this.Identification = ValviDexHelpers.GetNullTerminatedString(stream);
    }
    
    public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
    {
    }
}
