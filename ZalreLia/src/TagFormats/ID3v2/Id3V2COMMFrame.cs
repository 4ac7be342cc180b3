/*
 * The ID3v2 comment frame (COMM): an encoding byte, a three-letter language code, a terminated
 * description and the comment text, the same layout as the lyrics frame (USLT). Besides the
 * user's own comments, Id3V2Tag keeps several fields in COMM frames named by their description
 * (MusicMatch_*, Songs-DB_Preference, Catalog Number); IsNative tells the two kinds apart. The
 * static helpers at the bottom read a frame's payload and its encoded strings; the picture frame
 * (APIC) uses them too.
 */
using System.Text;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// Comment frame implementation.
/// </summary>
public class Id3V2COMMFrame : Id3V2BaseTagFrame, IId3V2CommFrame
{
	#region PRIVATE FIELDS

	/// <summary>
	/// Descriptions of the COMM frames that hold other tag fields rather than a comment.
	/// </summary>
	private static readonly string[] FieldDescriptions =
	[
		"MusicMatch_Bio",
		"MusicMatch_Mood",
		"MusicMatch_Preference",
		"MusicMatch_Situation",
		"MusicMatch_Tempo",
		"Songs-DB_Preference",
		"Catalog Number"
	];
	#endregion PRIVATE FIELDS
	#region PUBLIC PROPERTIES

	/// <summary>
	/// Get/set comment description.
	/// </summary>
	public string Description { get; set; }
	/// <summary>
	/// Get/set comment content.
	/// </summary>
	public string Content { get; set; }
	/// <summary>
	/// Get/set the three-letter language code.
	/// </summary>
	public string Language { get; set; }
	/// <summary>
	/// Size of the tag the frame is read from (without the tag header); a frame that claims more
	/// is rejected on load. Zero or less means unknown.
	/// </summary>
	public int TagSize { get; set; }

	/// <summary>
	/// True for a plain comment; false when the description names one of the tag fields that
	/// Id3V2Tag stores in a COMM frame (compared without regard to case).
	/// </summary>
	public bool IsNative => !FieldDescriptions.Any(d => string.Equals(d, Description, StringComparison.OrdinalIgnoreCase));

	/// <summary>
	/// Initializes a new COMM frame with language "ENG" and empty description and content.
	/// </summary>
	public Id3V2COMMFrame() : this("COMM")
	{ }

	/// <summary>
	/// Initializes a new instance of the <see cref="Id3V2COMMFrame"/> class.
	/// </summary>
	public Id3V2COMMFrame(string key) : base(key)
	{
		Language = "ENG";
		Description = string.Empty;
		Content = string.Empty;
	}

	public Id3V2COMMFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
	{ }

	/// <summary>
	/// Loads a frame from a stream positioned at the frame data (after any data length indicator).
	/// </summary>
	/// <param name="stream">The stream containing the frame data.</param>
	/// <param name="unsynchroization">Whether the frame data is unsynchronised.</param>
	public override void LoadFromStream(Stream stream, bool unsynchroization = false)
	{
		base.LoadFromStream(stream, unsynchroization);
		if (TagSize > 0 && frameSize > TagSize)
		{
			throw new InvalidDataException("COMM frame is larger than its tag.");
		}

		var data = ReadFrameData(stream, frameSize, DataLengthIndicator, unsynchroization);
		Language = string.Empty;
		Description = string.Empty;
		Content = string.Empty;
		if (data.Length < 4)
		{
			return;
		}

		var encoding = data[0];
		Language = Encoding.Latin1.GetString(data, 1, 3);
		var position = 4;
		Description = ReadTerminatedText(data, ref position, encoding).Trim(' ', '\0');
		Content = DecodeText(data, position, data.Length - position, encoding).Trim(' ', '\0');
	}

	/// <summary>
	/// Saves a frame to a stream: UTF-16 with BOM when the modes ask for Unicode, else ISO-8859-1.
	/// </summary>
	/// <param name="stream">The stream to which the frame data will be saved in rendered form.</param>
	public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
	{
		base.SaveToStream(stream, modes, session);
		// The encoding byte written here decides how Description and Content are encoded below, so
		// it must match the mode used by UpdateFrameSize.
		var textEncoding = modes.SaveInUnicode ? Id3V2TextEncoding.Unicode : Id3V2TextEncoding.ASCII;
		stream.WriteByte((byte)textEncoding);
		var bytes = Encoding.ASCII.GetBytes(LanguageCode);
		stream.Write(bytes, 0, bytes.Length);
		Id3V2Helpers.WriteEncodedStringNullTerminated(stream, Description, textEncoding);
		Id3V2Helpers.WriteEncodedString(stream, Content, textEncoding);
	}

	/// <summary>
	/// The language field is always three bytes: a shorter code is padded with spaces, a longer
	/// one cut.
	/// </summary>
	private string LanguageCode => (Language ?? string.Empty).PadRight(3)[..3];

	protected override void UpdateFrameSize(Id3V2TagModes modes)
	{
		// The starting 4 counts the encoding byte and the three-byte language code.
		frameSize = 4L;
		if (modes.SaveInUnicode)
		{
			frameSize += Helpers.ValviDexHelpers.GetLengthOfUnicodeBomString(Description, true);
			frameSize += Helpers.ValviDexHelpers.GetLengthOfUnicodeBomString(Content);
		} else
		{
			frameSize += Id3V2Helpers.LengthOfASCIIString(Description) + 1;
			frameSize += Id3V2Helpers.LengthOfASCIIString(Content);
		}
	}

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	protected override bool GetExists() => !string.IsNullOrEmpty(Content);
	#endregion PUBLIC PROPERTIES

	#region FRAME DATA HELPERS

	/// <summary>
	/// Reads the frame data that follows the header: the header size less the four bytes of a data
	/// length indicator (already skipped by the caller), with unsynchronisation undone when the
	/// frame is flagged. A size running past the end of a seekable stream throws before anything
	/// is read.
	/// </summary>
	internal static byte[] ReadFrameData(Stream stream, long frameSize, bool dataLengthIndicator, bool unsynchronization)
	{
		var dataLength = frameSize - (dataLengthIndicator ? 4 : 0);
		if (dataLength < 0 || (stream.CanSeek && dataLength > stream.Length - stream.Position))
		{
			throw new EndOfStreamException();
		}

		var data = new byte[dataLength];
		stream.ReadExactly(data, 0, data.Length);
		return unsynchronization ? Id3V2Helpers.ResynchronizeData(data, out _) : data;
	}

	/// <summary>
	/// Reads a string that ends with a terminator (one zero byte, or two at an even offset for the
	/// UTF-16 encodings 1 and 2) and moves position past the terminator. Without a terminator the
	/// string runs to the end of the data and position ends at data.Length.
	/// </summary>
	internal static string ReadTerminatedText(byte[] data, ref int position, byte encoding)
	{
		var width = encoding is 1 or 2 ? 2 : 1;
		var end = position;
		while (end + width <= data.Length && !(data[end] == 0 && (width == 1 || data[end + 1] == 0)))
		{
			end += width;
		}

		end = Math.Min(end, data.Length);
		var text = DecodeText(data, position, end - position, encoding);
		position = Math.Min(end + width, data.Length);
		return text;
	}

	/// <summary>
	/// Decodes text by the ID3v2 encoding byte: 0 ISO-8859-1, 1 UTF-16 (a BOM picks the byte order,
	/// little-endian without one), 2 UTF-16 big-endian, 3 UTF-8. Other values are read as
	/// ISO-8859-1.
	/// </summary>
	internal static string DecodeText(byte[] data, int index, int count, byte encoding)
	{
		switch (encoding)
		{
			case 1 when count >= 2 && data[index] == 0xFE && data[index + 1] == 0xFF:
				return Encoding.BigEndianUnicode.GetString(data, index + 2, count - 2);
			case 1 when count >= 2 && data[index] == 0xFF && data[index + 1] == 0xFE:
				return Encoding.Unicode.GetString(data, index + 2, count - 2);
			case 1:
				return Encoding.Unicode.GetString(data, index, count);
			case 2:
				return Encoding.BigEndianUnicode.GetString(data, index, count);
			case 3:
				return Encoding.UTF8.GetString(data, index, count);
			default:
				return Encoding.Latin1.GetString(data, index, count);
		}
	}
	#endregion FRAME DATA HELPERS
}
