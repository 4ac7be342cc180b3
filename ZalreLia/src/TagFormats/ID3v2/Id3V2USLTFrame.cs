using System;
using System.IO;
using System.Linq;
using System.Text;

using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// Unsynchronized Lyric/text transcription frame implementation
/// based of TagLib Sharp code.
/// </summary>
public class Id3V2USLTFrame : Id3V2BaseTagFrame
{
	#region PRIVATE FIELDS

	/// <summary>
	/// ID3v2 encoding.
	/// </summary>
	Id3V2TextEncoding _textEncoding;
	#endregion PRIVATE FIELDS
	#region PUBLIC PROPERTIES

	/// <summary>
	/// Get/set Lyrics description.
	/// </summary>
	public string Description { get; set; }
	/// <summary>
	/// Get/set Lyrics content.
	/// </summary>
	public string Content { get; set; }
	/// <summary>
	/// Get/set language code.
	/// </summary>
	public string Language { get; private set; }

	/// <summary>
	/// Initializes a new instance of the <see cref="Id3V2USLTFrame"/> class.
	/// </summary>
	public Id3V2USLTFrame(string key)
	{
		Key = key;
		Language = "ENG";
		Description = string.Empty;
	}

	public Id3V2USLTFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
	{ }

	/// <summary>
	/// Loads a frame from a stream.
	/// </summary>
	/// <param name="stream">The stream containing the frame data.</param>
	public override void LoadFromStream(Stream stream, bool unsynchroization = false)
	{
		base.LoadFromStream(stream, unsynchroization);
		// When the frame is unsynchronised the payload is first read in full, de-unsynchronised
		// into a memory buffer, and the rest of the method then parses that buffer instead of the
		// source stream.
		var ms = new MemoryStream();
		if (unsynchroization)
		{
			// Four bytes are subtracted when a data length indicator is present, because they are
			// not part of the text payload.
			var dataLengthCorrection = DataLengthIndicator ? 4 : 0;
			var dataLength = frameSize - dataLengthCorrection;
			// A negative length or one running past the end of a seekable stream is rejected
			// before any allocation.
			if (dataLength < 0 || (stream.CanSeek && dataLength > stream.Length - stream.Position))
			{
				throw new EndOfStreamException();
			}
			var data = new byte[dataLength];
			stream.ReadExactly(data, 0, data.Length);
			var newData = Id3V2Helpers.ResynchronizeData(data, out var length);
			ms.Write(newData, 0, (int)length);
			stream = ms;
			stream.Position = 0;
			// frameSize now holds the decoded length, so the length arithmetic below works on the
			// buffer, not on the raw frame.
			frameSize = length;
		}

		var encodingByteRead = stream.ReadByte();
		_textEncoding = Id3V2Helpers.GetTextEncoding((byte)encodingByteRead);
		Language = Helpers.ValviDexHelpers.GetFixedSizeString(stream, length: 3);
		int len;
		switch (_textEncoding)
		{
			case Id3V2TextEncoding.ASCII:
			case Id3V2TextEncoding.UTF8:
				Description = Helpers.ValviDexHelpers.GetNullTerminatedString(stream);
				// Content length is the frame size minus the encoding byte (1), the language code
				// (3) and the terminated description. For example, a 20-byte frame with
				// description "ab" plus its terminator (3) leaves 13 bytes.
				len = (int)frameSize - 1 - 3 - Helpers.ValviDexHelpers.GetZeroStringLength(Description);
				// A length that is zero or less, or one that leaves no room for the header, yields
				// empty content instead of a read.
				if (len <= 0 || len >= frameSize - 4)
				{
					Content = string.Empty;
				} else
				{
					Content = Helpers.ValviDexHelpers.GetFixedSizeString(stream, ClampToRemaining(stream, len));
				}
				break;
			case Id3V2TextEncoding.Unicode:
				using (var br = new BinaryReader(stream, Encoding.Unicode, true))
				{
					var encodingCheck = br.ReadBytes(2);
					var noDescription = false;
					var nullTermLength = 0;
					// A zero first byte is taken to mean the description is empty and only its
					// two-byte terminator is present.
					if (encodingCheck[0] == 0)
					{
						Description = string.Empty;
						noDescription = true;
					} else
					{
						// Otherwise the two probe bytes belong to the description and are un-read
						// before it is parsed.
						br.BaseStream.Position -= 2;
						Description = Helpers.ValviDexHelpers.GetNullTerminatedStringUnicode(br.BaseStream);
					}


					if (noDescription)
					{
						// Header (1 + 3) and the two-byte empty terminator are subtracted from the
						// frame size.
						len = (int)frameSize - 1 - 3 - 2;
					} else
					{
						// The description takes a 2-byte BOM, 2 bytes per character and a 2-byte
						// terminator. For example, "abc" gives 2 + 6 + 2 = 10.
						var descriptionLength = 2 + Description.Length * 2 + 2;
						if (nullTermLength == 1)
						{
							descriptionLength -= 1;
						}

						len = (int)frameSize - 1 - 3 - descriptionLength;
					}

					if (len <= 0)
					{
						Content = string.Empty;
					} else
					{
						Content = Helpers.ValviDexHelpers.GetFixedSizeUnicodeStringWithEndianCheck(br.BaseStream, length: ClampToRemaining(br.BaseStream, len));
						Content = Content.Trim();
					}
				}
				break;
		}
		if (Description != null)
		{
			Description = Description.Trim(' ', '\0');
		}

		if (Content != null)
		{
			Content = Content.Trim(' ', '\0');
		}
	}

	/// <summary>
	/// Saves a frame to a stream.
	/// </summary>
	/// <param name="stream">The stream to which the frame data will be saved in rendered form.</param>
	public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
	{
		base.SaveToStream(stream, modes, session);
		// The encoding byte written here decides how Description and Content are encoded below, so
		// it must match the mode used by UpdateFrameSize.
		_textEncoding = modes.SaveInUnicode ? Id3V2TextEncoding.Unicode : Id3V2TextEncoding.ASCII;
		stream.WriteByte((byte)_textEncoding);
		var bytes = Encoding.ASCII.GetBytes(Language);
		stream.Write(bytes, 0, bytes.Length);
		Id3V2Helpers.WriteEncodedStringNullTerminated(stream, Description, _textEncoding);
		Id3V2Helpers.WriteEncodedString(stream, Content, _textEncoding);
	}

	/// <summary>
	/// For a seekable stream the length is capped at the bytes left, so a length taken from the
	/// header cannot read past the end; a non-seekable stream gets the length unchanged.
	/// </summary>
	private static int ClampToRemaining(Stream stream, int length) =>
		stream.CanSeek ? (int)Math.Min(length, Math.Max(0L, stream.Length - stream.Position)) : length;

	protected override void UpdateFrameSize(Id3V2TagModes modes)
	{
		// The starting 4 counts the encoding byte and the three-byte language code.
		frameSize = 4L;
		if (modes.SaveInUnicode)
		{
			// Only the description is sized with its terminator, matching the null-terminated
			// write in SaveToStream.
			frameSize += Helpers.ValviDexHelpers.GetLengthOfUnicodeBomString(Description, true);
			frameSize += Helpers.ValviDexHelpers.GetLengthOfUnicodeBomString(Content);
		} else
		{
			frameSize += Helpers.ValviDexHelpers.GetZeroStringLength(Description);
			frameSize += Id3V2Helpers.LengthOfASCIIString(Content);
		}
		
	}

	
	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	protected override void Clear()
	{
		_textEncoding = Id3V2TextEncoding.Undefined;
		Language = string.Empty;
		Content = string.Empty;
		Description = string.Empty;
	}

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	protected override bool GetExists() => !string.IsNullOrEmpty(Content);
	#endregion PUBLIC PROPERTIES

}
