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
    #region Properties

    private string Identification { get; set; } = string.Empty;

    #endregion

    public Id3V2RVA2Frame(Id3V2FrameHeader header, string key = "") : base(header, key)
    {
    }

    #region Public Methods

    /// <summary>
    /// Only the identification string is consumed. The adjustment bytes after it are left unread in
    /// the stream.
    /// </summary>
    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        base.LoadFromStream(stream, unsynchroization);
        using var reader = new BinaryReader(stream, Encoding.ASCII, true);
        // Only the identification is read, and any bytes after it in the frame are left unread
        // here.
        // Read the first null terminated string for Identification.
        this.Identification = ValviDexHelpers.GetNullTerminatedString(stream);
    }

    /// <summary>
    /// Writes nothing, not even the header, so this frame is dropped from saved tags.
    /// </summary>
    public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
    {
        // We will never save these as this frame is only for reading.
    }

    #endregion
}
