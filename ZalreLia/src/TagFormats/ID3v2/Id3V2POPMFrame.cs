/*
 * Reads and writes a popularity frame made of a null-terminated email, one rating byte and
 * optional trailing counter bytes. Loading strips a two-character byte-order mark from the email
 * and replaces an empty or one named email with "Default". It also maps five rating values onto a
 * scale with steps of 51. The counter bytes are kept raw, written back unchanged and included in
 * the size.
 */
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.ID3v2;

public class Id3V2POPMFrame : Id3V2BaseTagFrame, IId3V2POPMFrame
{
    #region Variables

    /// <summary>
    /// Holds the raw counter bytes as read, and stays null when the frame had none.
    /// Raw counter bytes, kept as read and written back unchanged. This stays null when the frame
    /// has no bytes after the rating.
    /// </summary>
    private byte[]? _counter;

    #endregion
    #region Properties

    public byte Rating { get; set; }

    public string? EMail  { get; set; }
    #endregion

    public Id3V2POPMFrame(string key) => this.Key = key;
    public Id3V2POPMFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
    {
    }

    #region Public Methods

    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        base.LoadFromStream(stream, unsynchroization);
        this.EMail = ValviDexHelpers.GetNullTerminatedString(stream);

        // Keeps the length as read, before any mark is stripped, so the counter size below matches
        // the bytes actually consumed.
        // Taken before the two-character byte-order mark is stripped, so the size arithmetic below
        // uses the length as it was read.
        var originalMail = this.EMail;

        var mailLength = 0;
        if (!string.IsNullOrEmpty(this.EMail))
        {
            var bom = this.EMail[0];
            switch (bom)
            {
                case (char)0xfe when this.EMail.Length > 1 && this.EMail[1] == (char)0xff:
                    mailLength = 1;
                    this.EMail = this.EMail[2..];
                    break;
                case (char)0xff when this.EMail.Length > 1 && this.EMail[1] == (char)0xfe:
                    mailLength = 1;
                    this.EMail = this.EMail[2..];
                    break;
            }
        }

        this.Rating = (byte)stream.ReadByte();

        // This is what is left after the email, terminator and rating. For frameSize 10 and email
        // "a@b" it is 10 - (3 + 2) - 0 = 5 counter bytes.
        // Counter bytes are whatever follows the email, its terminator and the rating byte. For
        // example, a frameSize of 20 with a 10-character email leaves 20 - 12 = 8 counter bytes.
        var counterLength = this.frameSize - (originalMail.Length + (1 + 1)) - mailLength;
        if (counterLength > 0)
        {
            // Refuses a counter that would run past the end of a seekable stream.
            // Throws rather than making a short read when the counter would run past the end of
            // the stream.
            if (counterLength > int.MaxValue || (stream.CanSeek && counterLength > stream.Length - stream.Position))
            {
                throw new EndOfStreamException();
            }

            this._counter = new byte[counterLength];
            stream.ReadExactly(this._counter, 0, (int)counterLength);
        }

        // An empty email and this one sender name both become "Default", so saving writes
        // "Default" in their place.
        if (string.Equals(this.EMail, "Helium Music Manager"))
        {
            this.EMail = "Default";
        }
        if (string.IsNullOrEmpty(this.EMail))
        {
            this.EMail = "Default";
        }
        // Other values are kept as read; for example, 196 becomes 204 and 100 stays 100.
        // Maps the common 1/64/128/196/255 ratings onto the 51-step scale 51/102/153/204/255.
        // Other values are left unchanged.
        switch (this.Rating)
        {
            case 1:
                this.Rating = 51;
                break;
            case 64:
                this.Rating = 102;
                break;
            case 128:
                this.Rating = 153;
                break;
            case 196:
                this.Rating = 204;
                break;
            case 255:
                this.Rating = 255;
                break;
        }
    }

    public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
    {
        base.SaveToStream(stream, modes, session);
        // Writes the email, terminator, rating and counter in the same order that LoadFromStream
        // reads them.
        // ASCII is used, so non-ASCII characters are written as '?'. The stripped byte-order mark
        // is not restored.
        var emBytes = System.Text.Encoding.ASCII.GetBytes(this.EMail!);
        stream.Write(emBytes, 0, emBytes.Length);
        ValviDexHelpers.WriteNullTermination(stream);

        // Rating
        stream.WriteByte(this.Rating);
        if (this._counter != null)
        {
            // Counter
            stream.Write(this._counter, 0, this._counter.Length);
        }
    }

    #endregion

    #region Protected Methods (Extended)

    /// <summary>
    /// The size must match what SaveToStream writes: email, terminator, rating and counter.
    /// </summary>
    protected override void UpdateFrameSize(Id3V2TagModes modes)
    {
        // Email + '0x0' + (Rating)
        this.frameSize = ValviDexHelpers.GetZeroStringLength(this.EMail!) + 1;
        if (this._counter != null)
        {
            this.frameSize += this._counter.Length;
        }
    }

    /// <summary>
    /// Only the rating is reset. The email and counter stay, but GetExists then reports the frame
    /// as absent.
    /// </summary>
    protected override void Clear()
    {
        // Only the rating is reset, which is enough for GetExists to report the frame as absent.
        this.Rating = 0;
    }

    protected override bool GetExists()
    {
        return this.Rating > 0;
    }

    #endregion
}
