/*
 * Reads and writes an ID3v2 frame whose payload is one URL string. The base class handles the
 * header, LoadFromStream reads the remaining frame bytes as text, and SaveToStream writes the
 * URL's ASCII bytes.
 */
using System;
using System.IO;
using System.Text;

using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.ID3v2;

public class Id3V2WebFrame : Id3V2BaseTagFrame
{
	#region PUBLIC PROPERTIES

	public string Url { get; set; }
	#endregion PUBLIC PROPERTIES

	#region CONSTRUCTORS

	public Id3V2WebFrame(string key)
	{
		Key = key;
	}

	public Id3V2WebFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
	{ }
	#endregion CONSTRUCTORS

	public override void LoadFromStream(Stream stream, bool unsynchroization = false)
	{
		base.LoadFromStream(stream, unsynchroization);
		// Caps the read at the bytes left in a seekable stream. For example, frameSize 50 with 20
		// bytes remaining reads 20.
		var size = stream.CanSeek ? Math.Min(frameSize, Math.Max(0L, stream.Length - stream.Position)) : frameSize;
		Url = ValviDexHelpers.GetFixedSizeString(stream, (int)Math.Max(0L, size));
		Url = Url.Trim(' ', '\0');
	}

	public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
	{
		base.SaveToStream(stream, modes, session);
		var bytes = Encoding.ASCII.GetBytes(Url);
		stream.Write(bytes, 0, bytes.Length);
	}

	/// <summary>
	/// The character count equals the bytes SaveToStream writes for plain ASCII URLs.
	/// </summary>
	protected override void UpdateFrameSize(Id3V2TagModes modes) => frameSize = Url.Length;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	protected override void Clear() => Url = string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	protected override bool GetExists() => !string.IsNullOrEmpty(Url);
}
