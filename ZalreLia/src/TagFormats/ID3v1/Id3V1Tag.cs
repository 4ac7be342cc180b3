using System.Collections.Generic;
using System.IO;
using System.Text;

using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Interfaces;

namespace ZalreLia.TagFormats.ID3v1;

/// <summary>
/// This class implement a representation of an ID3v1 Tag
/// The implementation is based of documentation found at
/// http://www.id3.org/
/// </summary>
public class Id3V1Tag : IBaseTag, ITagPropertyGetter, ITagDictionary
{
	#region PRIVATE STATIC FIELDS

	/// <summary>
	/// Size of the base ID3tag structure. It contains fixed record
	/// lenghts for each element in ID3Tag. It can be found at
	/// http://www.id3.org/
	/// http://www.id3.org/ID3v2.3.
	/// </summary>
	private const int TAG_SIZE = 128;

	/// <summary>
	/// Static preamble in a ID3v1 which is always at the end of an audio file.
	/// </summary>
	private const string TAG_ID = "TAG";
	#endregion PRIVATE STATIC FIELDS

	#region PRIVATE FIELDS

	/// <summary>
	/// Major version of the ID3v1 Tag
	/// </summary>
	private int _majorVersion;

	/// <summary>
	/// Minor version of the ID3v1 Tag
	/// </summary>
	private int _minorVersion;

	/// <summary>
	/// Boolean indicating if the tag is present in the audio file.
	/// </summary>
	private bool _exists;

	/// <summary>
	/// Stream position of the "TAG" marker, recorded when a tag is found.
	/// </summary>
	private long _offsetInStream;
	#endregion PRIVATE FIELDS

	#region PRIVATE STATIC METHODS

	/// <summary>
	/// Trim the string to length and return it with the header information
	/// then it can be written to the ID3v1 tag.
	/// </summary>
	private static string TrimToLength(string source, int length)
	{
		// The result is always exactly length characters: shorter input is padded with NULs,
		// longer input is cut at length.
		var trimmed = new StringBuilder();
		// Allocate a long enough string
		for (var i = 0; i < length; i++)
		{
			trimmed.Append('\0');
		}

		// Loop trough the string and put it into the trimmed string
		for (var i = 0; i < source.Length; i++)
		{
			trimmed[i] = source[i];

			if (i == length - 1)
			{
				break;
			}
		}

		return trimmed.ToString();
	}

	#endregion PRIVATE STATIC METHODS
	#region CONSTRUCTORS

	/// <summary>
	/// If a ID3v1 header is present the ID3v1 information are read and stored in
	/// Artist, Title, Album, Year, Comment, TrackNumber
	/// </summary>
	/// <argument name="stream">Stream that the ID3v1 tags are read from</argument>
	public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current,
		int offset = 0)
	{
		// Fields are reset first so that a stream without a tag leaves no values from an earlier
		// load.
		_artistFrame.Content = string.Empty;
		_titleFrame.Content = string.Empty;
		_albumFrame.Content = string.Empty;
		_yearFrame.Content = -1;
		_commentFrame.Content = string.Empty;
		_trackFrame.Content = -1;
		_genreFrame.Content = string.Empty;
		_exists = false;
		// The tag is always read from the last 128 bytes, whatever the seekOrigin and offset
		// arguments say.
		stream.Seek(-TAG_SIZE, SeekOrigin.End);
		using (var reader = new BinaryReader(stream, Encoding.GetEncoding("iso-8859-1"), true))
		{
			var id = new string(reader.ReadChars(3));
			if (id == TAG_ID)
			{
				_majorVersion = 1;
				_offsetInStream = reader.BaseStream.Position - 3;
				_exists = true;
				var data = reader.ReadBytes(30);
				var title = Encoding.GetEncoding("iso-8859-1").GetString(data);
				_titleFrame.SetContent(title);
				data = reader.ReadBytes(30);
				var artist = Encoding.GetEncoding("iso-8859-1").GetString(data);
				_artistFrame.SetContent(artist);
				data = reader.ReadBytes(30);
				var album = Encoding.GetEncoding("iso-8859-1").GetString(data);
				_albumFrame.SetContent(album);
				// Year is four characters; SetByString turns them into the numeric year.
				var year = new string(reader.ReadChars(4));
				_yearFrame.SetByString(year);
				data = reader.ReadBytes(30);
				var comment = Encoding.GetEncoding("iso-8859-1").GetString(data);
				// A NUL at comment byte 28 marks the 1.1 layout: 28 comment bytes, a zero byte,
				// then the track number in byte 29.
				if (comment[28] == 0)
				{
					var newcomment = comment.Substring(0, 28);
					_commentFrame.SetContent(newcomment);
					_minorVersion = 1;
					var track = (byte)comment[29];
					// A track byte of 0 means no track and is stored as -1.
					if (track > 0)
					{
						_trackFrame.Content = track;
					} else
					{
						_trackFrame.Content = -1;
					}
				} else
				{
					_minorVersion = 0;
					_trackFrame.Content = -1;
					_commentFrame.SetContent(comment);
				}

				_genreFrame.GenreIndex = reader.ReadByte();
			} else
			{
				_exists = false;
			}
		}
	}

	/// <summary>
	/// Write length nuber of zeros
	/// </summary>
	///<argument name="writer">Writer to the stream</argument>
	///<argument name="length">Length of the empty string</argument>
	private static void WriteEmptyData(BinaryWriter writer, int length)
	{
		var emptyData = new byte[length];
		for (var i = 0; i < length; i++)
		{
			emptyData[i] = 0x00;
		}

		writer.Write(emptyData);
	}

	/// <summary>
	/// This function writes a new ID3v1 at the end of a stream
	/// </summary>
	/// <argument name="stream">Stream to write the ID3v1 tag to</argument>
	public void SaveToStream(Stream stream)
	{
		var encoding = Encoding.GetEncoding("ISO-8859-1");

		using (var writer = new BinaryWriter(stream, encoding, true))
		{
			// Field order and widths make up the 128-byte layout: 3 + 30 + 30 + 30 + 4 + 30 + 1 =
			// 128. The caller has to position the stream, because writing starts at the current
			// position.
			writer.Write(Encoding.ASCII.GetBytes(TAG_ID));
			if (_titleFrame.Exists)
			{
				writer.Write(encoding.GetBytes(TrimToLength(_titleFrame.Content, 30)));
			} else
			{
				WriteEmptyData(writer, 30);
			}

			if (_artistFrame.Exists)
			{
				writer.Write(encoding.GetBytes(TrimToLength(_artistFrame.Content, 30)));
			} else
			{
				WriteEmptyData(writer, 30);
			}

			if (_albumFrame.Exists)
			{
				writer.Write(encoding.GetBytes(TrimToLength(_albumFrame.Content, 30)));
			} else
			{
				WriteEmptyData(writer, 30);
			}

			if (_yearFrame.Exists)
			{
				writer.Write(Encoding.ASCII.GetBytes(TrimToLength(_yearFrame.Content.ToString(), 4)));
			} else
			{
				WriteEmptyData(writer, 4);
			}

			// With a track the comment shrinks to 28 bytes, followed by a zero byte and the track
			// byte, which is the 1.1 layout the loader detects.
			if (_trackFrame.Exists)
			{
				if (_commentFrame.Exists)
				{
					writer.Write(encoding.GetBytes(TrimToLength(_commentFrame.Content, 28)));
				} else
				{
					WriteEmptyData(writer, 28);
				}

				writer.Write((byte)0);
				// Tracks above 255 wrap when cast to a byte.
				writer.Write((byte)_trackFrame.Content);
			} else
			{
				if (_commentFrame.Exists)
				{
					writer.Write(encoding.GetBytes(TrimToLength(_commentFrame.Content, 30)));
				} else
				{
					WriteEmptyData(writer, 30);
				}
			}

			writer.Write(_genreFrame.GenreIndex);
		}
	}
	#endregion CONSTRUCTORS

	public long OffsetInStream => _offsetInStream;

	public bool Exists => _exists;

	#region PUBLIC PROPERTIES

	private readonly Id3V1TextFrame _titleFrame = new();

	private readonly Id3V1TextFrame _artistFrame = new();

	private readonly Id3V1TextFrame _albumFrame = new();

	private readonly Id3V1ValueFrame _yearFrame = new();

	private readonly Id3V1TextFrame _commentFrame = new();

	private readonly Id3V1ValueFrame _trackFrame = new();

	private readonly Id3V1GenreFrame _genreFrame = new();

	public string Name => "ID3v1";


	public string Version => $"{_majorVersion}.{_minorVersion}";


	/// <summary>
	/// Size is the fixed 128 bytes when the tag exists, and 0 otherwise.
	/// </summary>
	public long Size => _exists ? TAG_SIZE : 0;

	#endregion

	#region PUBLIC METHODS

	public void Clear()
	{
		_exists = false;
		_titleFrame.Content = string.Empty;
		_artistFrame.Content = string.Empty;
		_albumFrame.Content = string.Empty;
		_yearFrame.Content = -1;
		_commentFrame.Content = string.Empty;
		_trackFrame.Content = -1;
		_genreFrame.Content = string.Empty;
	}

	public void ClearYear() => _yearFrame.Content = -1;


	public string Artist => _artistFrame.Content;

	public string Title => _titleFrame.Content;

	public string Album => _albumFrame.Content;

	public string Comment => _commentFrame.Content;

	public int CurrentTrack => _trackFrame.Content;

	/// <summary>
	///  This property contains the genre string - based on the integer index parsed by id3v1
	/// </summary>
	/// <returns>Returns a genre string</returns>
	public string Genre
	{
		get
		{
			var genre = _genreFrame.Content;
			if (string.IsNullOrEmpty(genre))
			{
				genre = string.Empty;
			}

			return genre;
		}
	}

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string ISRC => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Lyrics => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Subtitle => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string AlbumArtist => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Remix => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string ArtistSortOrder => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string AlbumSortOrder => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string TitleSortOrder => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string BandOrchestra => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Biography => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Bpm => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Composer => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Conductor => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Copyright => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string EncodedBy => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Lyricist => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Mood => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string OriginalFilename => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Preference => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Publisher => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Situation => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Studio => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Tempo => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string OriginalTitle => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string OriginalArtist => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string ArtistUrl => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string AudioFileUrl => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string OriginalLyricist => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Language => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string PartOfSeries => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Subtracks => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public int TotalTracks => -1;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public int CurrentCd => -1;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public int TotalCds => -1;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public int Rating => -1;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public IEnumerable<IId3V2POPMFrame> Ratings => null;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public int Obscure => -1;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string AlbumSubtitle => string.Empty;

	public static string AlbumId => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Media => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string SoftwareSettings => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string AlbumArtistSortOrder => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CustomTagField1 => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CustomTagField2 => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CustomTagField3 => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CustomTagField4 => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CustomTagField5 => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CustomTagField6 => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CustomTagField7 => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CustomTagField8 => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CustomTagField9 => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CustomTagField10 => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string InitialKey => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Albumversion => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string ContentGroupDescription => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CommercialUrl => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string RadioStationUrl => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string PublisherUrl => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string InvolvedPeoples => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string MusicianCreditsList => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Owner => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string ProducedNotice => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CatalogNumber => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string MultipleArtists => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string Puid => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string MusicBrainzArtistId => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string MusicBrainzAlbumId => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string MusicBrainzRecordingId => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string DiscogsReleaseId => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string DiscogsArtistId => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string CdSubtitle => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string AcoustIdFingerprint => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string AcoustId => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public string AccurateRipId => string.Empty;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public ReleaseTypes ReleaseType => ReleaseTypes.Unspecified;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public TrackQuality Quality => TrackQuality.Unspecified;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public List<ImPictureFrame> Pictures => null;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public ImDate OriginalRecordingDate => new ImDate();

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public ImDate RecordingDate => new ImDate();

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public ImDate TaggingTime => new ImDate();

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public ImDate ReleaseDate => new ImDate { Year = _yearFrame.Content };

	/// <summary>
	/// ID3v1 has no temperature field.
	/// </summary>
	public float Temperature => 0f;
	#endregion

	#region PUBLIC METHODS

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public void SetArtist(string artist) => _artistFrame.SetContent(artist);

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public void SetTitle(string title) => _titleFrame.SetContent(title);

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public void SetAlbum(string album) => _albumFrame.SetContent(album);

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public void SetComment(string comment) => _commentFrame.SetContent(comment);

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public void SetReleaseYear(int year) => _yearFrame.Content = year;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public void SetTrack(ImTrackNumber track) => _trackFrame.Content = track.Current;

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public void SetGenre(string genre) => _genreFrame.SetContent(genre);

	/// <summary>
	/// <inheritdoc/>
	/// </summary>
	public void SetRecordingDate(ImDate recordingDate) => _yearFrame.Content = recordingDate.Year;

	/// <summary>
	/// Gets all Id3V1 meta data as plain text frames
	/// </summary>
	/// <returns>Id3V1 content as Plain Text Frames</returns>
	public List<PlainTagFrame> Frames
	{
		get
		{
			// Only the six text and year fields are listed; the track number is left out.
			var frames = new List<PlainTagFrame>
			{
				new("Title", _titleFrame.Content),

				new("Artist", _artistFrame.Content),

				new("Album", _albumFrame.Content),

				new("Year", _yearFrame.Content.ToString()),

				new("Comment", _commentFrame.Content),

				new("Genre", _genreFrame.Content)
			};

			return frames;
		}
	}

	#endregion
}
