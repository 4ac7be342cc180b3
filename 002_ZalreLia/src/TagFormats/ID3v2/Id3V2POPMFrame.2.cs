using System.Text;

using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.ID3v2;

public class Id3V2POPMFrame : Id3V2BaseTagFrame, IId3V2POPMFrame
{
    #region Variables

    /// <summary>
    /// Raw counter bytes, kept as read and written back unchanged. This stays null when the frame
    /// has no bytes after the rating.
    /// </summary>
    private byte[]? _counter;

    #endregion
    #region Properties

    public byte Rating { get; set; }
    public string EMail { get; set; }
    #endregion
    public Id3V2POPMFrame(string key)
    {
        Key = key;
    }

    public Id3V2POPMFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
    {
    }

    #region Public Methods

    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        base.LoadFromStream(stream, unsynchroization);
        EMail = ValviDexHelpers.GetNullTerminatedString(stream);

        // Taken before the two-character byte-order mark is stripped, so the size arithmetic below
        // uses the length as it was read.
        var eMailSize = EMail.Length;
        var eMailNullGap = 0;
        if (!string.IsNullOrEmpty(EMail))
        {
            switch (EMail[0])
            {
                case (char)254:
                    if (EMail.Length > 1 && EMail[1] == (char)255)
                    {
                        eMailNullGap = 1;
                        EMail = EMail.Substring(2);
                    }

                    break;
                case (char)255:
                    if (EMail.Length > 1 && EMail[1] == (char)254)
                    {
                        eMailNullGap = 1;
                        EMail = EMail.Substring(2);
                    }

                    break;
            }
        }

        var possibleRating = stream.ReadByte();
        Rating = (byte)possibleRating;

        // Counter bytes are whatever follows the email, its terminator and the rating byte. For
        // example, a frameSize of 20 with a 10-character email leaves 20 - 12 = 8 counter bytes.
        var counterSize = frameSize - (eMailSize + 1 + 1) - eMailNullGap;
        if (counterSize > 0)
        {
            // Throws rather than making a short read when the counter would run past the end of
            // the stream.
            if (counterSize > int.MaxValue || (stream.CanSeek && counterSize > stream.Length - stream.Position))
            {
                throw new EndOfStreamException();
            }

            _counter = new byte[counterSize];
            stream.ReadExactly(_counter, 0, (int)counterSize);
        }

        // An empty email and this one sender name both become "Default", so saving writes
        // "Default" in their place.
        if (string.Equals(EMail, "Helium Music Manager"))
        {
            EMail = "Default";
        }

        if (string.IsNullOrEmpty(EMail))
        {
            EMail = "Default";
        }

        // Maps the common 1/64/128/196/255 ratings onto the 51-step scale 51/102/153/204/255.
        // Other values are left unchanged.
        switch (Rating)
        {
            case 64:
                Rating = (byte)102;
                break;
            case 1:
                Rating = (byte)51;
                break;
            case 196:
                Rating = (byte)204;
                break;
            case 128:
                Rating = (byte)153;
                break;
            case 255:
                Rating = (byte)255;
                break;
        }
    }

    public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
    {
        base.SaveToStream(stream, modes, session);

        // ASCII is used, so non-ASCII characters are written as '?'. The stripped byte-order mark
        // is not restored.
        var emailText = Encoding.ASCII.GetBytes(EMail);
        stream.Write(emailText, 0, emailText.Length);
        ValviDexHelpers.WriteNullTermination(stream);

        // Rating
        stream.WriteByte(Rating);

        if (_counter != null)
        {
            // Counter
            stream.Write(_counter, 0, _counter.Length);
        }
    }

    #endregion

    #region Protected Methods (Extended)

    /// <summary>
    /// The size must match what SaveToStream writes: email, terminator, rating and counter.
    /// </summary>
    protected override void UpdateTagSize(Id3V2TagModes modes)
    {
        frameSize = ValviDexHelpers.GetZeroStringLength(EMail) + 1;
        if (_counter != null)
        {
            frameSize += _counter.Length;
        }
    }

    /// <summary>
    /// Only the rating is reset. The email and counter stay, but GetExists then reports the frame
    /// as absent.
    /// </summary>
    protected override void Clear()
    {
        Rating = 0;
    }

    protected override bool GetExists()
    {
        return Rating > 0;
    }

    #endregion
}
