namespace ZalreLia.TagFormats.ID3v1;
/// <summary>
/// Implementation of Id3V1TextFrames.
/// </summary>
public class Id3V1TextFrame : BaseTextFrame
{
	#region PUBLIC METHODS

	/// <summary>
	/// Removes null characters and trailing whitespace before the content is set.
	/// </summary>
	/// <param name="content">Content to be put in the frame</param>
	public override void SetContent(string content) => base.SetContent(content == null ? string.Empty : content.Replace("\0", "").TrimEnd());
	#endregion
}

public class Id3V1ValueFrame : BaseValueFrame
{
	#region PUBLIC METHODS
	#endregion

}

public class Id3V1GenreFrame : Id3V1TextFrame
{
	#region PRIVATE FIELDS

	private byte _genreIndex;

	/// <summary>
	/// A genre index of 255 means no genre, so the frame then reports that it does not exist.
	/// </summary>
	protected override bool GetExists() => _genreIndex != 255;
	#endregion PRIVATE FIELDS
	#region PUBLIC PROPERTIES

	public byte GenreIndex
	{
		get => _genreIndex;
		// Setting the index also sets Content to the matching genre name, which keeps the two in
		// step.
		set
		{
			_genreIndex = value;
			Id3V1GenreObject genreObject = new();
			base.SetContent(genreObject.Genre(_genreIndex));
		}
	}

	/// <summary>
	/// Sets the Content, and based of the Content the GenreIndex is being set.
	/// </summary>
	/// <param name="genre">Genre to be set defined as the string ID3v1 handle.</param>
	public override void SetContent(string genre)
	{
		// Setting the name also sets the index looked up from it, so SaveToStream writes the index
		// that matches this name.
		base.SetContent(genre);
		Id3V1GenreObject genreObject = new();
		_genreIndex = genreObject.Index(genre);
	}
	#endregion PUBLIC PROPERTIES

}
