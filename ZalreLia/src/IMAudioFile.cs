/*
 * Wraps one audio file and every tag block it can carry behind a single getter and setter surface.
 * Loading takes a file type from the file name, resets all per-format state, then reads a leading
 * ID3v2 tag, the format's own container and native tag, and finally the trailing ID3v1, Lyrics3
 * and APEv2 blocks, whose positions are counted back from the end of the file. Getters merge the
 * same field across all tag objects through the ValviDexFieldHelper weighting, keyed on
 * ActiveFileType. Every setter writes only into the ID3v2 tag, which serves as the staging cache.
 * Writing and tag removal then branch on file type into helpers that rebuild the file from that
 * cache.
 */
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.AAC;
using ZalreLia.AudioFormats.Aiff;
using ZalreLia.AudioFormats.DSF;
using ZalreLia.AudioFormats.Flac;
using ZalreLia.AudioFormats.M4A;
using ZalreLia.AudioFormats.MPC;
using ZalreLia.AudioFormats.Monkey;
using ZalreLia.AudioFormats.Mpeg;
using ZalreLia.AudioFormats.Ogg;
using ZalreLia.AudioFormats.Wave;
using ZalreLia.AudioFormats.WavPack;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.APEv2;
using ZalreLia.TagFormats.ID3v1;
using ZalreLia.TagFormats.ID3v2;
using ZalreLia.TagFormats.Lyrics3;
using ZalreLia.TagFormats.M4A;
using ZalreLia.TagFormats.Vorbis;
using ZalreLia.TagFormats.Wave;
using ZalreLia.TagFormats.Wma;

namespace ZalreLia;

/// <summary>
/// All per-file state lives in these fields and is overwritten by each load, so one instance holds
/// one file at a time; load again to switch files rather than sharing an instance between files.
/// </summary>
public class IMAudioFile : ITagPropertyGetter, ITagPropertySetter, IIMAudioFile
{
   /// <summary>
   /// LoadFile rejects files shorter than this many bytes unless the extension is .id32. For
   /// example, a 1,500-byte .mp3 makes LoadFile return false and leaves IsValid false.
   /// </summary>
   private const int MIN_FILESIZE = 2048;

   public bool ValidApeHeader => APEv2Tag.ValidHeader;
   public bool ReadWmaPictures { get; set; }

   public string ActiveFileName { get; private set; }
   public AudioFileTypes ActiveFileType { get; private set; }

   public void SetActiveFileType(AudioFileTypes type) => ActiveFileType = type;

   /// <summary>
   /// In Id3V2Cache mode the weighting helpers see a cache type, and GetAudioProperties returns
   /// null, so AudioEndPosition reports 0 until the type is changed again.
   /// </summary>
   public void ForceId3V2CacheMode() => ActiveFileType = AudioFileTypes.Id3V2Cache;

   public IIMTagSettings ValviDexSettings => _iimTagSettings;
   public ICustomFieldMapper CustomFieldMapper => _customFieldMapper;

   public IValviDexLogger? Log { get; }

   public Id3V2Tag Id3V2Tag => _id3V2Tag;
   public Id3V1Tag Id3V1Tag => _id3V1Tag;
   public Lyrics3Tag Lyrics3Tag => _lyrics3Tag;
   public APEv2Tag APEv2Tag => _apev2Tag;
   public M4ATag M4ATag => _m4ATag;
   public VorbisTag VorbisTag => _vorbisTag;
   public WmaTagNet WmaTag => _wmaTag;
   public WaveTag WaveTag { get; }
   public OggAudioFileNet OggTag => _oggTag;
   public MpegAudioFile MpegAudioFile => _mpegAudioFile;
   public FlacAudioFile FlacAudioFile => _flacAudioFile;
   public AiffAudioFile AiffAudioFile => _aiffAudioFile;
   public WaveAudioFile WaveAudioFile => _waveAudioFile;
   public M4AAudioFile M4aAudioFile => _m4AAudioFile;

   public bool IsValid { get; private set; }
   public bool IsOpusFile { get; private set; }
   /// <summary>
   /// Set only by the MPEG loader, when audio frames are found behind a second ID3v2 block; every
   /// LoadFile call resets it to false first.
   /// </summary>
   public bool HasDoubleId3v2Tags { get; private set; }
   /// <summary>
   /// Requires an existing ID3v2 tag, so a leftover frame flag on an absent tag reads as false.
   /// </summary>
   public bool HasIncorrectApicMime => _id3V2Tag.Exists && _id3V2Tag.HasIncorrectApicMimeFrames;

   /// <summary>
   /// Checks the type first, so M4A parser state from an earlier file is never read while another
   /// format is active.
   /// </summary>
   public bool IsVideo => ActiveFileType == AudioFileTypes.M4A && M4aAudioFile.IsVideo;
   public bool IsId3v22 => ValviDexHelpers.SupportsId3V2(ActiveFileType) && Id3V2Tag.IsId3V22;

   /// <summary>
   /// The format parsers are created once and reused. ClearDataBeforeLoad resets their Exists flags
   /// on each load instead of replacing them, so references returned by the public properties stay
   /// the same object across loads.
   /// </summary>
   private readonly MpegAudioFile _mpegAudioFile = new();
   private readonly FlacAudioFile _flacAudioFile;
   private readonly WaveAudioFile _waveAudioFile = new();
   private readonly MPCAudioFile _mpcAudioFile = new();
   private readonly WavPackNetAudioFile _wavPackAudioFile = new();
   private readonly MonkeyAudioFile _monkeyAudioFile = new();
   private readonly AACAudioFileNet _aacAudioFile = new();
   private readonly M4AAudioFile _m4AAudioFile = new();
   private readonly AiffAudioFile _aiffAudioFile = new();
   private readonly DsfAudioFile _dsfAudioFile = new();
   /// <summary>
   /// Serves as the read tag for formats that carry ID3v2 and as the write cache that every Set
   /// method targets, whatever the file type.
   /// </summary>
   private readonly Id3V2Tag _id3V2Tag;
   private readonly Id3V1Tag _id3V1Tag = new();
   private readonly Lyrics3Tag _lyrics3Tag = new();
   private readonly APEv2Tag _apev2Tag = new();
   private readonly M4ATag _m4ATag;
   private readonly VorbisTag _vorbisTag;
   private readonly WmaTagNet _wmaTag;
   private readonly OggAudioFileNet _oggTag;
   private readonly IIMTagSettings? _iimTagSettings;
   private readonly ICustomFieldMapper _customFieldMapper;

   /// <summary>
   /// Copied into the ID3v2 tag on each load, so a value set through ForceFastDecoding lasts only
   /// until the next load.
   /// </summary>
   private readonly bool _fastDecoding;
   /// <summary>
   /// Running count of bytes at the end of the file taken by trailing tags found so far: 128 when
   /// an ID3v1 tag exists, plus the Lyrics3 size. APEv2 is then looked for just before that point.
   /// Example: ID3v1 plus a 300-byte Lyrics3 block gives 428, so the APEv2 read is anchored at -428
   /// from the end.
   /// </summary>
   private int _endOffset;

   /// <summary>
   /// Builds the tag objects that need settings and the field mapper, then applies the ID3v2 mode
   /// set last. The settings parameter is nullable; without settings the defaults apply.
   /// </summary>
   public IMAudioFile(Id3V2TagModes modes, IIMTagSettings? iimTagSettings, ICustomFieldMapper customFieldMapper, bool fastDecoding = false, IValviDexLogger? log = null)
   {
      _iimTagSettings = iimTagSettings;
      _customFieldMapper = customFieldMapper;
      _fastDecoding = fastDecoding;

      Log = log;

      ReadWmaPictures = true;

      _wmaTag = new WmaTagNet(iimTagSettings);
      _id3V2Tag = new Id3V2Tag(iimTagSettings, customFieldMapper);
      WaveTag = new WaveTag(iimTagSettings, customFieldMapper);
      _m4ATag = new M4ATag(iimTagSettings, customFieldMapper);
      _vorbisTag = new VorbisTag(iimTagSettings, customFieldMapper);
      _flacAudioFile = new FlacAudioFile(iimTagSettings);
      _oggTag = new OggAudioFileNet(iimTagSettings, customFieldMapper);
      _apev2Tag.BindInterfaces(iimTagSettings, customFieldMapper);
      _id3V2Tag.TagModes = modes;
   }

   /// <summary>
   /// Audio is taken to begin right after a leading ID3v2 tag, at the tag's Size; with no tag it
   /// begins at 0. A 4,106-byte tag gives 4106.
   /// </summary>
   public long AudioStartPosition
   {
      get
      {
         if (!_id3V2Tag.Exists)
         {
            return 0;
         }

         return _id3V2Tag.Size;
      }
   }

   public long AudioEndPosition => InternalAudioEndPosition();

   /// <summary>
   /// Byte count between the leading tag and the first trailing tag. Example: end 5,000,000 and
   /// start 4,106 give 4,995,894. InternalClearTags allocates a buffer of exactly this size.
   /// </summary>
   public long AudioDataSize => AudioEndPosition - AudioStartPosition;

   public string ITunesTso2 => _id3V2Tag.TunesTso2;

   /// <summary>
   /// Reads only an ID3v2 tag from the stream's current position; no container or trailing tags are
   /// parsed. forceCacheFileType makes the weighting treat the data as a cache whatever the
   /// extension. ActiveFileName must be set before ClearDataBeforeLoad, because that method copies
   /// the name into the settings.
   /// </summary>
   public void LoadFromMemoryStream(Stream stream, string filename, bool forceCacheFileType = false)
   {
      ActiveFileName = filename;
      ActiveFileType = ValviDexHelpers.ActiveFileTypeFromFilename(ActiveFileName);
      if (forceCacheFileType)
      {
         ActiveFileType = AudioFileTypes.Id3V2Cache;
      }

      ClearDataBeforeLoad();
      _id3V2Tag.FastDecoding = _fastDecoding;
      _id3V2Tag.LoadFromStream(stream, ActiveFileName, SeekOrigin.Current, 0);
   }

   public void ForceFastDecoding(bool state) => Id3V2Tag.FastDecoding = state;

   /// <summary>
   /// Returns false only for a missing file or a too-small non-.id32 file. Otherwise it returns
   /// true even when parsing fails: failure then shows as IsValid false (I/O errors, WMA or Ogg
   /// read errors) or as ActiveFileType Unknown (the container was not recognised).
   /// </summary>
   public bool LoadFile(string filename, bool skipId3V1 = false)
   {
      if (!File.Exists(filename))
      {
         return false;
      }

      // Written before the size check.
      if (_iimTagSettings != null)
      {
         _iimTagSettings.ActiveAudioFile = filename;
      }

      IsOpusFile = false;
      var fInfo = new FileInfo(filename);
      // The extension is lowercased before the comparison, so ".ID32" also skips the minimum-size
      // rule.
      if (Path.GetExtension(filename).ToLowerInvariant() != ".id32") // we can force id32 caches even with small files - but do not allow it for real files
      {
         if (fInfo.Length < MIN_FILESIZE)
         {
            IsValid = false;
            return false;
         }
      }

      // Marked valid before any parsing; the loaders set it back to false on read errors.
      IsValid = true;

      ActiveFileName = filename;
      ActiveFileType = ValviDexHelpers.ActiveFileTypeFromFilename(ActiveFileName);
      HasDoubleId3v2Tags = false;

      ClearDataBeforeLoad();
      InternalLoadFile(filename, skipId3V1);
      return true;
   }

   /// <summary>
   /// Maps the active type to the object that holds stream properties such as FileSize. For Ogg and
   /// WMA, the tag objects double as that object. Cache types, CDDb, Ape and Unknown yield null,
   /// which InternalAudioEndPosition checks before use.
   /// </summary>
   public IAudioFile? GetAudioProperties => ActiveFileType switch
   {
      AudioFileTypes.Ape => null,
      AudioFileTypes.Id3V2Cache => null,
      AudioFileTypes.CDDb => null,
      AudioFileTypes.M4A => _m4AAudioFile,
      AudioFileTypes.Aac => _aacAudioFile,
      AudioFileTypes.Ape5 => _monkeyAudioFile,
      AudioFileTypes.WavPack => _wavPackAudioFile,
      AudioFileTypes.Musepack => _mpcAudioFile,
      AudioFileTypes.Ogg => _oggTag,
      AudioFileTypes.Flac => _flacAudioFile,
      AudioFileTypes.Mpeg => _mpegAudioFile,
      AudioFileTypes.Wave => _waveAudioFile,
      AudioFileTypes.Wma => _wmaTag,
      AudioFileTypes.Aiff => _aiffAudioFile,
      AudioFileTypes.Dsf => _dsfAudioFile,
      _ => null
   };

   /// <summary>
   /// A snapshot of Exists flags after loading. The Vorbis flag is true for either FLAC vorbis
   /// comments or an Ogg tag.
   /// </summary>
   public ContainedTags GetTags()
       => new()
       {
          ApeV2 = _apev2Tag.Exists,
          Id3V1 = _id3V1Tag.Exists,
          Id3V2 = _id3V2Tag.Exists,
          Lyrics3V2 = _lyrics3Tag.Exists,
          M4A = M4ATag.Exists,
          Vorbis = _vorbisTag.Exists || _oggTag.Exists,
          Wave = WaveTag.Exists,
          WMA = _wmaTag.Exists
       };

   /// <summary>
   /// Copies every field from the tag native to the active format into the ID3v2 cache, so a later
   /// write carries those values. Monkey's Audio, WavPack, Musepack and AAC all read from APEv2,
   /// and FLAC reads from its vorbis comments. Every type not listed leaves the cache unchanged.
   /// </summary>
   public void CopyActiveTagTypeToId3V2()
   {
      switch (ActiveFileType)
      {
         case AudioFileTypes.Wma:
            ValviDexHelpers.SetTagFieldsFromGetter(_wmaTag, _id3V2Tag);
            break;
         case AudioFileTypes.Ape5:
            ValviDexHelpers.SetTagFieldsFromGetter(_apev2Tag, _id3V2Tag);
            break;
         case AudioFileTypes.WavPack:
            ValviDexHelpers.SetTagFieldsFromGetter(_apev2Tag, _id3V2Tag);
            break;
         case AudioFileTypes.M4A:
            ValviDexHelpers.SetTagFieldsFromGetter(_m4ATag, _id3V2Tag);
            break;
         case AudioFileTypes.Ogg:
            ValviDexHelpers.SetTagFieldsFromGetter(_oggTag, _id3V2Tag);
            break;
         case AudioFileTypes.Flac:
            ValviDexHelpers.SetTagFieldsFromGetter(_vorbisTag, _id3V2Tag);
            break;
         case AudioFileTypes.Musepack:
            ValviDexHelpers.SetTagFieldsFromGetter(_apev2Tag, _id3V2Tag);
            break;
         case AudioFileTypes.Aac:
            ValviDexHelpers.SetTagFieldsFromGetter(_apev2Tag, _id3V2Tag);
            break;
         case AudioFileTypes.Wave:
            ValviDexHelpers.SetTagFieldsFromGetter(WaveTag, _id3V2Tag);
            break;
      }
   }

   public IEnumerable<IId3V2CommFrame> CommFrames => _id3V2Tag.CommFrames;
   public IEnumerable<IId3V2TxxxFrame> TxxxFrames => _id3V2Tag.TxxxFrames;

   public bool HasMultipleComments => Id3V2Tag.HasMultipleComments;

   public void ClearMultipleComments() => Id3V2Tag.ClearMultipleComments();

   public void SetCommFrames(IEnumerable<IId3V2CommFrame> frames) => _id3V2Tag.SetCommFrames(frames);

   public void SetTxxxFrames(List<Id3V2TXXXWXXXFrame> frames) => _id3V2Tag.SetTxxxFrames(frames);

   public void DeleteTemperatureFrame() => _id3V2Tag.DeleteTemperatureFrame();

   public void DeletePlayCounterFrame() => _id3V2Tag.DeletePlayCounterFrame();

   public List<Id3V2TXXXWXXXFrame> TxxxFramesAll => _id3V2Tag.TxxxFramesAll;

   /// <summary>
   /// Truncates the stream first, so bytes left from longer earlier content cannot trail the new
   /// tag.
   /// </summary>
   public void SaveId3V2Cache(Stream stream)
   {
      stream.SetLength(0);
      _id3V2Tag.SaveToStream(stream);
   }

   /// <summary>
   /// Creates or overwrites the file and writes the ID3v2 cache to it. Unless force is set, it
   /// deletes the file again when the result is only 10 bytes (a bare ID3v2 header) or the tag
   /// reports that an empty tag was written. Callers must therefore not assume the file exists
   /// afterwards.
   /// </summary>
   public void SaveId3V2CacheAsFile(string filename, bool force)
   {
      Log?.Debug("SaveId3V2CacheAsFile: " + filename);
      var nothingWritten = false;
      var saveStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
      // Applies only when compatible mode, v2.4 output and the settings flag are all on. In that
      // case the TDRC date is dropped in favour of TYER before serialising.
      if (_id3V2Tag.TagModes.CompatibleMode && _id3V2Tag.TagModes.SaveId3V24 && _iimTagSettings?.ConvertTdrcToTyer == true)
      {
         _id3V2Tag.RemoveTdrcAndKeepTyer(); // we have problems with Wmp..
      }

      SaveId3V2Cache(saveStream);
      if (!force)
      {
         nothingWritten = saveStream.Length == 10 || _id3V2Tag.EmptyTagWritten;
      }

      saveStream.Close();
      if (nothingWritten)
      {
         File.Delete(filename);
      }
   }

   /// <summary>
   /// Fills the ID3v1 tag field by field from the ID3v2 cache. The year is cleared before the
   /// release year and recording date are set. The track number is rebuilt from the separate
   /// current and total values.
   /// </summary>
   public void CopyToId3V1()
   {
      Id3V1Tag.ClearYear();
      Id3V1Tag.SetTitle(Id3V2Tag.Title);
      Id3V1Tag.SetArtist(Id3V2Tag.Artist);
      Id3V1Tag.SetAlbum(Id3V2Tag.Album);
      Id3V1Tag.SetReleaseYear(Id3V2Tag.ReleaseDate.Year);
      Id3V1Tag.SetRecordingDate(Id3V2Tag.RecordingDate);
      Id3V1Tag.SetTrack(new ImTrackNumber {Current = Id3V2Tag.CurrentTrack, Total = Id3V2Tag.TotalTracks});
      Id3V1Tag.SetGenre(Id3V2Tag.Genre);
      Id3V1Tag.SetComment(Id3V2Tag.Comment);
   }

   public void SaveId3V1Cache(Stream stream) => _id3V1Tag.SaveToStream(stream);

   /// <summary>
   /// copy defaults to true, so the file reflects the current ID3v2 cache. Pass false to write the
   /// ID3v1 tag as it was loaded.
   /// </summary>
   public void SaveId3V1CacheAsFile(string filename, bool copy = true)
   {
      if (copy)
      {
         CopyToId3V1();
      }

      var saveStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
      SaveId3V1Cache(saveStream);
      saveStream.Close();
   }

   private void SaveLyrics3V2Cache(Stream stream) => _lyrics3Tag.SaveToStream(stream);

   /// <summary>
   /// Fields are first copied from the ID3v2 cache into the Lyrics3 tag. Any failure while creating
   /// or writing the file is swallowed, so callers get no signal and the file may be absent.
   /// </summary>
   public void SaveLyrics3V2CacheAsFile(string filename)
   {
      ValviDexHelpers.SetTagFieldsFromGetter(_id3V2Tag, _lyrics3Tag);

      try
      {
         var saveStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
         SaveLyrics3V2Cache(saveStream);
         saveStream.Close();
      }
      catch
      {
         // not a problem or file not writable
      }
   }

   public void ClearWaveTag() => WaveTag.Clear();
   public void ClearWaveIntegerTags() => WaveTag.ClearWaveIntegerTags();

   /// <summary>
   /// These wrappers pass ActiveFileType and a fixed false flag to ValviDexFieldHelper. The
   /// seven-source forms never see Lyrics3 or ID3v1 values; the extended forms default those to
   /// empty strings or -1 when not supplied.
   /// </summary>
   private string WeigthenedString(string id3V2, string ape, string vorbis, string ogg, string wma, string m4A, string wav) => ValviDexFieldHelper.WeigthenedString(ActiveFileType, false, id3V2, ape, vorbis, ogg, wma, m4A, wav);
   private string WeigthenedStringExtended(string id3V2, string ape, string vorbis, string ogg, string wma, string m4A, string wav, string lyrics3 = "", string id3V1 = "")
      => ValviDexFieldHelper.WeigthenedStringExtended(ActiveFileType, false, id3V2, ape, vorbis, ogg, wma, m4A, wav, lyrics3, id3V1);
   private int WeigthenedInt(int id3V2, int ape, int vorbis, int ogg, int wma, int m4A, int wav, int lyrics3, int id3V1 = -1) => ValviDexFieldHelper.WeigthenedInt(ActiveFileType, false, id3V2, ape, vorbis, ogg, wma, m4A, wav, lyrics3, id3V1);
   private int WeigthenedIntEx(int id3V2, int ape, int vorbis, int ogg, int wma, int m4A, int wav, int lyrics3, int id3V1 = -1) => ValviDexFieldHelper.WeigthenedIntEx(ActiveFileType, false, id3V2, ape, vorbis, ogg, wma, m4A, wav, lyrics3, id3V1);
   private ImDate WeigthenedDate(ImDate id3V2, ImDate ape, ImDate vorbis, ImDate ogg, ImDate wma, ImDate m4A, ImDate wav, ImDate lyrics3, ImDate id3V1)
      => ValviDexFieldHelper.WeigthenedDate(ActiveFileType, false, id3V2, ape, vorbis, ogg, wma, m4A, wav, lyrics3, id3V1);

   private List<ImPictureFrame> WeigthenedPics(List<ImPictureFrame> id3V2, List<ImPictureFrame> ape, List<ImPictureFrame> vorbis, List<ImPictureFrame> ogg, List<ImPictureFrame> wma, List<ImPictureFrame> m4A, List<ImPictureFrame> wav) => ValviDexFieldHelper.WeigthenedPics(ActiveFileType, false, id3V2, ape, vorbis, ogg, wma, m4A, wav);

   /// <summary>
   /// A missing or unparsable gain string becomes 0.0 through GetGainFromString.
   /// </summary>
   public double TrackGain => GetGainFromString(InternalGetTrackGain());
   public double AlbumGain => GetGainFromString(InternalGetAlbumGain());

   /// <summary>
   /// Only Ogg and FLAC are handled: the five ReplayGain names are blanked in the vorbis-style tag.
   /// Every other type is left untouched here; their ID3v2 gain frames go through
   /// DeleteGainId3V2Tags.
   /// </summary>
   public void DeleteAllGainTags()
   {
      switch (ActiveFileType)
      {
         case AudioFileTypes.Ogg:
            _oggTag.SetNamedTag("REPLAYGAIN_ALBUM_GAIN", string.Empty);
            _oggTag.SetNamedTag("REPLAYGAIN_ALBUM_PEAK", string.Empty);
            _oggTag.SetNamedTag("REPLAYGAIN_REFERENCE_LOUDNESS", string.Empty);
            _oggTag.SetNamedTag("REPLAYGAIN_TRACK_GAIN", string.Empty);
            _oggTag.SetNamedTag("REPLAYGAIN_TRACK_PEAK", string.Empty);
            break;

         case AudioFileTypes.Flac:
            _vorbisTag.SetNamedTag("REPLAYGAIN_ALBUM_GAIN", string.Empty);
            _vorbisTag.SetNamedTag("REPLAYGAIN_ALBUM_PEAK", string.Empty);
            _vorbisTag.SetNamedTag("REPLAYGAIN_REFERENCE_LOUDNESS", string.Empty);
            _vorbisTag.SetNamedTag("REPLAYGAIN_TRACK_GAIN", string.Empty);
            _vorbisTag.SetNamedTag("REPLAYGAIN_TRACK_PEAK", string.Empty);
            break;
      }
   }

   public void DeleteGainId3V2Tags() => _id3V2Tag.DeleteGainId3V2Tags();

   /// <summary>
   /// The branch is chosen from the extension of ActiveFileName, not from ActiveFileType. A forced
   /// cache mode, or an Unknown type after a failed parse, therefore still routes by extension. The
   /// id3V2 argument reaches every branch, while id3V1 and lyrics3 are used only by MPEG.
   /// </summary>
   public void WriteTagsToFile(string filename, string id3V2, string id3V1, string lyrics3, bool copyOriginalFields = false)
   {
      var tagFormat = ValviDexHelpers.ActiveFileTypeFromFilename(ActiveFileName);
      switch (tagFormat)
      {
         case AudioFileTypes.Aiff:
            ImGeneralHelper.WriteId3TagsForAiffFileFromId3v2Cache(this, filename, id3V2);
            break;

         case AudioFileTypes.Mpeg:
            ImGeneralHelper.WriteId3TagsForMpegFileFromId3v2Cache(this, filename, id3V2, id3V1, lyrics3, _iimTagSettings?.ClearId3v1 ?? false);
            break;

         case AudioFileTypes.Ogg:
            ImGeneralHelper.WriteOggTagFromId3V2Cache(this, filename, id3V2);
            break;

         case AudioFileTypes.Flac:
            // A fresh instance loads the target file only to read its current vorbis vendor name,
            // which is handed to the FLAC writer together with the ID3v2 cache.
            var iimFile = new IMAudioFile(ImGeneralHelper.DefaultTagModes, _iimTagSettings, _customFieldMapper);
            iimFile.LoadFile(filename);

            ImGeneralHelper.WriteVorbisTagForFlacFileFromId3V2Cache(this, filename, id3V2, iimFile.VorbisTag.VendorName, copyOriginalFields);
            break;

         case AudioFileTypes.Aac:
            // aac does not have an official file format - we will use apev2
            ImGeneralHelper.WriteApeTagToFileFromId3V2Tag(this, filename, string.Empty, id3V2, false);
            break;

         case AudioFileTypes.M4A:
            ImGeneralHelper.WriteM4ATagToFileFromId3V2Tag(this, filename, id3V2);
            break;

         case AudioFileTypes.Wave:
            ImGeneralHelper.WriteWaveTagFromId3V2Cache(this, filename, id3V2, false, Log);
            break;

         case AudioFileTypes.Wma:
            ImGeneralHelper.WriteWmaTagFromId3V2Cache(this, filename, id3V2);
            break;

         case AudioFileTypes.WavPack: // it is using ape..
            ImGeneralHelper.WriteApeTagToFileFromId3V2Tag(this, filename, string.Empty, id3V2, false);
            break;

         case AudioFileTypes.Musepack: // ape
            ImGeneralHelper.WriteApeTagToFileFromId3V2Tag(this, filename, string.Empty, id3V2, false);
            break;

         case AudioFileTypes.Ape5: //ape
            ImGeneralHelper.WriteApeTagToFileFromId3V2Tag(this, filename, string.Empty, id3V2, false);
            break;

         case AudioFileTypes.Dsf:
            ImGeneralHelper.WriteId3TagsForDsfFileFromId3v2Cache(this, filename, id3V2);
            break;
      }
   }

   /// <summary>
   /// Clears the given bits. For example, ReadOnly|Archive with ReadOnly removed gives Archive.
   /// </summary>
   private static FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
   {
      return attributes & ~attributesToRemove;
   }

   /// <summary>
   /// Empties the in-memory vorbis tag, then gives it to the FLAC writer along with whether an
   /// ID3v1 tag exists.
   /// </summary>
   private void InternalClearFlacTags(string filename)
   {
      _vorbisTag.Clear();
      FlacAudioFile.ClearTags(filename, _vorbisTag, _id3V1Tag.Exists);
   }

   private static void InternalClearOggTags(string filename) => OggAudioFileNet.RemoveAllTags(filename);

   /// <summary>
   /// Rebuilds the file by hand. It reads the audio bytes between AudioStartPosition and
   /// AudioEndPosition into memory, deletes the file, recreates it, and writes ID3v2, audio, APEv2,
   /// Lyrics3 and ID3v1 in that order, skipping excluded types. Kept tags are serialised from
   /// memory, so edits made through the Set methods also land in the rewritten ID3v2 tag. The whole
   /// audio payload is held in one array.
   /// </summary>
   private void InternalClearTags(string filename, TagDeleteTypes[] tagsToDelete)
   {
      var buffer = new byte[AudioDataSize];
      // copy the data between the tags to a buffer
      using (var readStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
      {
         readStream.Position = AudioStartPosition;
         readStream.ReadExactly(buffer, 0, buffer.Length);
      }

      var attributes = File.GetAttributes(filename);
      // Clears the read-only flag so File.Delete below can succeed.
      if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
      {
         attributes = RemoveAttribute(attributes, FileAttributes.ReadOnly);
         File.SetAttributes(filename, attributes);
      }

      // delete the file
      try
      {
         File.Delete(filename);

         // create new file with sufficient privileges
         using var writeStream = new FileStream(filename, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
         // A kept tag type is written back only if it was found at load time, so this step never
         // creates a new tag.
         if (!tagsToDelete.Contains(TagDeleteTypes.Id3V2))
         {
            if (_id3V2Tag.Exists)
            {
               _id3V2Tag.SaveToStream(writeStream);
            }
         }

         writeStream.Write(buffer, 0, buffer.Length);
         if (!tagsToDelete.Contains(TagDeleteTypes.Apev2))
         {
            if (_apev2Tag.Exists)
            {
               _apev2Tag.SaveToStream(writeStream);
            }
         }

         if (!tagsToDelete.Contains(TagDeleteTypes.Lycics3V2))
         {
            if (_lyrics3Tag.Exists)
            {
               _lyrics3Tag.SaveToStream(writeStream);
            }
         }

         if (!tagsToDelete.Contains(TagDeleteTypes.Id3V1))
         {
            if (_id3V1Tag.Exists)
            {
               _id3V1Tag.SaveToStream(writeStream);
            }
         }
      }
      catch (Exception ex)
      {
         Log?.Info("Error clear tags: " + ex.Message);
         throw;
      }
   }

   /// <summary>
   /// Saves the WMA tag from the empty ID3v2 cache of a fresh instance in cache mode, so every WMA
   /// field is emptied. This instance keeps its type and its own cache.
   /// </summary>
   private void ClearWmaTags(string filename)
   {
      var iimFile = new IMAudioFile(ImGeneralHelper.DefaultTagModes, _iimTagSettings, _customFieldMapper);
      iimFile.SetRating(Array.Empty<IId3V2POPMFrame>());
      iimFile.ForceId3V2CacheMode();
      iimFile.Id3V2Tag.ForceSetExists();
      _wmaTag.SaveTag(filename, iimFile.Id3V2Tag);
   }

   /// <summary>
   /// First removes tags native to the container when asked. WMA, Ogg, WAV, AIFF and DSF return
   /// straight after their own clear and skip the rebuild. Every other type then goes through InternalClearTags
   /// for ID3v2, APEv2, Lyrics3 and ID3v1 removal, where exceptions are logged and rethrown.
   /// </summary>
   public void RemoveSpecificTags(string filename, TagDeleteTypes[] tagTypes)
   {
      switch (ActiveFileType)
      {
         case AudioFileTypes.Wma:
            if (tagTypes.Contains(TagDeleteTypes.Wma))
            {
               ClearWmaTags(filename);
            }
            return;

         case AudioFileTypes.Aiff:
            AiffAudioFile.ClearTags(filename);
            return;

         case AudioFileTypes.Dsf:
            DsfAudioFile.ClearTags(filename);
            return;

         case AudioFileTypes.Wave:
            if (tagTypes.Contains(TagDeleteTypes.Riff))
            {
               WaveAudioFile.DeleteWaveTag(filename, Log);
            }
            return;

         case AudioFileTypes.Ogg:
            if (tagTypes.Contains(TagDeleteTypes.OggVorbis))
            {
               InternalClearOggTags(filename);
            }
            return;

         case AudioFileTypes.Flac:
            if (tagTypes.Contains(TagDeleteTypes.OggVorbis))
            {
               InternalClearFlacTags(filename);
            }
            break;

         case AudioFileTypes.Musepack:
         case AudioFileTypes.WavPack:
         case AudioFileTypes.Ape5:
         case AudioFileTypes.Mpeg:
         case AudioFileTypes.M4A:
         case AudioFileTypes.Id3V2Cache:
         default:
            break;
      }

      try
      {
         InternalClearTags(filename, tagTypes);
      }
      catch (Exception ex)
      {
         Log?.Info("Error clear tags(3): " + ex.Message);
         throw;
      }
   }

   /// <summary>
   /// Empties the cached pictures and writes the ID3v2 cache to tempFilename with force set, so the
   /// file is kept even when the tag ends up empty. An ID3v1 cache is regenerated only when the
   /// file had an ID3v1 tag.
   /// </summary>
   public void ClearPictures(string tempFilename, string tempFilenameId3V1)
   {
      SetPictures([]);
      SaveId3V2CacheAsFile(tempFilename, true);
      if (Id3V1Tag.Exists)
      {
       CopyToId3V1();
       SaveId3V1CacheAsFile(tempFilenameId3V1, true);
      }
   }

   public string ExtractOptimalFrontPicture
      => InternalGetOptimalFrontPicture();

   public string ExtractOptimalArtistPicture => InternalGetOptimalArtistPicture();

   /// <summary>
   /// Delegates the album-artist adjustment to the ID3v2 cache.
   /// </summary>
   public void AdjustAlbumArtistAndBandOrch() => Id3V2Tag?.AdjustAlbumArtistForCompatibleMode();

   /// <summary>
   /// Starts from the file size, moves to the ID3v1 offset if that tag exists, then lets the lower
   /// of the APEv2 and Lyrics3 offsets override it. Example: size 5,000,000, ID3v1 at 4,999,872,
   /// APEv2 at 4,998,000 gives 4,998,000. With no audio-properties object the result is 0.
   /// </summary>
   private long InternalAudioEndPosition()
   {
      if (GetAudioProperties == null)
      {
         return 0;
      }

      var end = GetAudioProperties.FileSize;

      if (_id3V1Tag.Exists)
      {
         end = _id3V1Tag.OffsetInStream;
      }

      if (_apev2Tag.Exists && _lyrics3Tag.Exists)
      {
         end = Math.Min(_apev2Tag.OffsetInStream, _lyrics3Tag.OffsetInStream);
      }
      else if (_apev2Tag.Exists)
      {
         end = _lyrics3Tag.Exists
             ? Math.Min(_apev2Tag.OffsetInStream, _lyrics3Tag.OffsetInStream)
             : _apev2Tag.OffsetInStream;
      }
      else if (_lyrics3Tag.Exists)
      {
         end = _apev2Tag.Exists
             ? Math.Min(_apev2Tag.OffsetInStream, _lyrics3Tag.OffsetInStream)
             : _lyrics3Tag.OffsetInStream;
      }

      return end;
   }

   /// <summary>
   /// Resets every parser's Exists flag and clears every tag object. This keeps the getters, which
   /// weigh all tag objects together, from picking values left over from the previous file. It also
   /// publishes the current file name to the settings.
   /// </summary>
   private void ClearDataBeforeLoad()
   {
      if (_flacAudioFile != null)
      {
         _flacAudioFile.Exists = false;
      }

      _mpegAudioFile.Exists = false;

      if (_wmaTag != null)
      {
         _wmaTag.Exists = false;
      }

      _waveAudioFile.Exists = false;
      _mpcAudioFile.Exists = false;
      _wavPackAudioFile.Exists = false;
      _monkeyAudioFile.Exists = false;
      _aacAudioFile.Exists = false;
      _m4AAudioFile.Exists = false;
      _aiffAudioFile.Exists = false;
      _dsfAudioFile.Exists = false;

      if (_iimTagSettings != null)
      {
         _iimTagSettings.ActiveAudioFile = ActiveFileName;
      }

      _vorbisTag?.Clear();
      _wmaTag?.Clear();
      _oggTag?.Clear();
      WaveTag?.Clear();
      _m4ATag?.Clear();
      _apev2Tag?.Clear();
      _id3V2Tag?.Clear();
      Id3V2Tag?.Clear();
      _id3V1Tag?.Clear();
      _lyrics3Tag?.Clear();
   }

   /// <summary>
   /// WMA is read straight from the file name with no shared stream. A failure is logged and marks
   /// the instance invalid instead of throwing.
   /// </summary>
   private void InternalLoadWmaTag(string filename)
   {
      try
      {
         _wmaTag.LoadFromStream(null, filename, SeekOrigin.Current, 0);
      }
      catch (Exception ex)
      {
         Log?.Info("Could not read file: " + ActiveFileName + " error: " + ex.Message);
         IsValid = false;
      }
   }

   /// <summary>
   /// Ogg follows the same rule as WMA: it opens the file itself, and a read error only logs and
   /// clears IsValid.
   /// </summary>
   private void InternalLoadOggTag(string filename)
   {
      try
      {
         _oggTag.LoadFromStream(null, filename, 0);
      }
      catch (Exception ex)
      {
         Log?.Info("Could not read file: " + ActiveFileName + " error: " + ex.Message);
         IsValid = false;
      }
   }

   /// <summary>
   /// The head ID3v2 tag is read only for types that support it, plus AAC. Every other type gets a
   /// cleared tag, so later steps that use _id3V2Tag.Size or Exists see no ID3v2 data.
   /// </summary>
   private void InternalLoadId3V2Tags(Stream stream)
   {
      if (ValviDexHelpers.SupportsId3V2(ActiveFileType) || ActiveFileType == AudioFileTypes.Aac)
      {
       _id3V2Tag.FastDecoding = _fastDecoding;
       _id3V2Tag.LoadFromStream(stream, ActiveFileName, SeekOrigin.Current, 0);
      }
      else
      {
       _id3V2Tag.Clear();
      }
   }

   /// <summary>
   /// Frame search starts right after the first ID3v2 tag. If no frames are found there, a second
   /// ID3v2 block is assumed to follow directly. It is parsed with fast decoding only to learn its
   /// extent, and the search is retried at OffsetInStream + Size - 10. Example: a block at 4,096
   /// with Size 2,048 gives a retry at 6,134. The second block's fields are not kept. If it is
   /// absent, or frames still are not found, the type becomes Unknown.
   /// </summary>
   private void InternalLoadMpegFile(FileStream stream)
   {
      _mpegAudioFile.LoadFromStream(stream, ActiveFileName, (int)_id3V2Tag.Size);
      if (!_mpegAudioFile.Exists)
      {
         // The file may have a 2nd id3v2 block
         stream.Position = _id3V2Tag.Size;
         var newId3V2Block = new Id3V2Tag(_iimTagSettings, _customFieldMapper);
         newId3V2Block.FastDecoding = true;
         newId3V2Block.GlobalTagOffset = stream.Position;
         newId3V2Block.LoadFromStream(stream, ActiveFileName, SeekOrigin.Current, 0);
         var audioStart = newId3V2Block.OffsetInStream + newId3V2Block.Size - 10;
         if (newId3V2Block.Exists)
         {
             _mpegAudioFile.LoadFromStream(stream, ActiveFileName, (int)audioStart);
             if (!_mpegAudioFile.Exists)
             {
                 ActiveFileType = AudioFileTypes.Unknown;
             }
             else
             {
                 HasDoubleId3v2Tags = true;
             }
         }
         else
         {
             ActiveFileType = AudioFileTypes.Unknown;
         }
      }
   }

   /// <summary>
   /// Musepack parsing starts after the ID3v2 tag; failure marks the type Unknown.
   /// </summary>
   private void InternalLoadMpegPlusFile(Stream stream)
   {
      _mpcAudioFile.LoadFromStream(stream, ActiveFileName, (int)_id3V2Tag.Size);
      if (!_mpcAudioFile.Exists)
      {
       ActiveFileType = AudioFileTypes.Unknown;
      }
   }

   /// <summary>
   /// Reads ID3v2 from the stream's current position, then parses FLAC metadata starting after that
   /// tag's size. Vorbis comments are read at their absolute offset, and a negative offset means
   /// the block is absent. Picture blocks are loaded separately from their recorded offsets. A
   /// stream that FLAC parsing rejects becomes Unknown.
   /// </summary>
   private void InternalLoadFlacFile(Stream stream)
   {
      _id3V2Tag.LoadFromStream(stream, ActiveFileName, SeekOrigin.Current, 0);
      _flacAudioFile.LoadFromStream(stream, ActiveFileName, (int)_id3V2Tag.Size);
      if (_flacAudioFile.Exists)
      {
       if (FlacAudioFile.VorbisCommentsOffset >= 0)
       {
           _vorbisTag.LoadFromStream(stream, ActiveFileName, SeekOrigin.Begin, (int)FlacAudioFile.VorbisCommentsOffset);
       }
       if (FlacAudioFile.PictureOffsets.Count > 0)
       {
           _vorbisTag.LoadVorbisPictures(stream, FlacAudioFile.PictureOffsets);
       }
      }
      else
      {
       ActiveFileType = AudioFileTypes.Unknown;
      }
   }

   /// <summary>
   /// Exceptions from the WavPack parser are logged. The outcome is then decided only by the
   /// WavPack Exists flag.
   /// </summary>
   private void InternalLoadWavPackFile(Stream stream, string filename)
   {
      try
      {
         _wavPackAudioFile.LoadFromStream(stream, filename, (int)_id3V2Tag.Size);
      }
      catch (Exception ex)
      {
         Log?.Info("WavePackFile not ok: " + ex.Message);
         _waveAudioFile.Exists = false;
      }

      if (!_wavPackAudioFile.Exists)
      {
       ActiveFileType = AudioFileTypes.Unknown;
      }
   }

   /// <summary>
   /// Like FLAC, reads ID3v2 at the current position first, then parses Monkey's Audio data after
   /// that tag's size.
   /// </summary>
   private void InternalLoadMonkeyFile(Stream stream, string filename)
   {
      _id3V2Tag.LoadFromStream(stream, ActiveFileName, SeekOrigin.Current, 0);
      _monkeyAudioFile.LoadFromStream(stream, filename, (int)_id3V2Tag.Size);
      if (!_monkeyAudioFile.Exists)
      {
       ActiveFileType = AudioFileTypes.Unknown;
      }
   }

   /// <summary>
   /// AAC parsing starts after any ID3v2 tag; failure marks the type Unknown.
   /// </summary>
   private void InternalLoadAacFile(Stream stream, string filename)
   {
      _aacAudioFile.LoadFromStream(stream, filename, (int)_id3V2Tag.Size);
      if (!_aacAudioFile.Exists)
      {
       ActiveFileType = AudioFileTypes.Unknown;
      }
   }

   /// <summary>
   /// The M4A tag is read 8 bytes past the meta atom's start offset. A file without a meta atom
   /// gets an empty tag, and any exception while parsing turns the type into Unknown.
   /// </summary>
   private void InternalLoadM4AFile(Stream stream, string filename)
   {
      try
      {
         _m4AAudioFile.LoadFromStream(stream, filename, (int)_id3V2Tag.Size);
         var metaAtom = M4aAudioFile.MetaAtom;
         if (!_m4AAudioFile.Exists)
         {
             ActiveFileType = AudioFileTypes.Unknown;
         }
         else if (metaAtom != null)
         {
             _m4ATag.LoadFromStream(stream, filename, SeekOrigin.Begin, (int)metaAtom.Offset + 8);
         }
         else
         {
             _m4ATag.Clear();
         }
      }
      catch (Exception)
      {
         ActiveFileType = AudioFileTypes.Unknown;
      }
   }

   /// <summary>
   /// The parser scans from offset 0 and records where the LIST chunk is, and the tag is read from
   /// there with the recorded ListSize. When an embedded ID3v2 block is found, its position is
   /// taken from the tag's Id3V2Pos, else from the parser's Id3Position. In that case the native
   /// LIST values are snapshotted first, the ID3v2 fields are copied onto the wave tag, and then
   /// the snapshot is laid back over the result.
   /// </summary>
   private void InternalLoadWaveFile(FileStream stream)
   {
      // Wave files tags can be stored in list chunks..
      // but only extract the tag part
      try
      {
         _waveAudioFile.LoadFromStream(stream, ActiveFileName, 0);
         if (!_waveAudioFile.Exists)
         {
             _waveAudioFile.Exists = false;
             ActiveFileType = AudioFileTypes.Unknown;
         }
         else
         {
             WaveTag.Logger = Log;
             WaveTag.ListSize = WaveAudioFile.ListSize;
             WaveTag.SkipClearFields = false;
             WaveTag.LoadFromStream(stream, ActiveFileName, SeekOrigin.Begin, (int)WaveAudioFile.ListPosition);
             if (WaveTag.Id3V2Pos > 0 || _waveAudioFile.Id3Position > 0)
             {
                 var fields = WaveTag.SnapshotFields();
                 var filepos = (int)WaveTag.Id3V2Pos > 0 ? (int)WaveTag.Id3V2Pos : _waveAudioFile.Id3Position;
                 var localId3V2 = new Id3V2Tag(_iimTagSettings, _customFieldMapper);
                 localId3V2.LoadFromStream(stream, ActiveFileName, SeekOrigin.Current, (int)filepos);
                 ValviDexHelpers.SetTagFieldsFromGetter(localId3V2, WaveTag);
                 WaveTag.OverlayNativeFields(fields);
             }
         }
      }
      catch (Exception ex)
      {
         ActiveFileType = AudioFileTypes.Unknown;
         Log?.Info($"Cannot load file: {ActiveFileName}, ex:{ex.Message}, st:{ex.StackTrace}");
      }
   }

   /// <summary>
   /// The ID3v2 read starts 8 bytes past the recorded chunk offset, past the IFF chunk ID and
   /// length. GlobalTagOffset is set to that absolute position before loading.
   /// </summary>
   private void InternalLoadAiffFile(FileStream stream, string filename)
   {
      // Aiff files can have an ID3v2 Chunk (only!)
      _aiffAudioFile.LoadFromStream(stream, filename, (int)_id3V2Tag.Size);
      if (!_aiffAudioFile.Exists)
      {
       ActiveFileType = AudioFileTypes.Unknown;
      }
      else
      {
       if (AiffAudioFile.HasId3V2)
       {
           stream.Position = AiffAudioFile.Id3V2Offset + 8;
           _id3V2Tag.FastDecoding = _fastDecoding;
           _id3V2Tag.GlobalTagOffset = stream.Position;
           _id3V2Tag.LoadFromStream(stream, ActiveFileName, SeekOrigin.Current, 0);
       }
      }
   }

   /// <summary>
   /// The recorded DSF offset points directly at the ID3v2 data, so the read starts there with no
   /// header skip.
   /// </summary>
   private void InternalLoadDsfFile(FileStream stream, string filename)
   {
      _dsfAudioFile.LoadFromStream(stream, filename, (int)_id3V2Tag.Size);
      if (!_dsfAudioFile.Exists)
      {
       ActiveFileType = AudioFileTypes.Unknown;
      }
      else
      {
       if (_dsfAudioFile.HasId3V2)
       {
           stream.Position = _dsfAudioFile.Id3V2Offset;
           _id3V2Tag.FastDecoding = _fastDecoding;
           _id3V2Tag.GlobalTagOffset = stream.Position;
           _id3V2Tag.LoadFromStream(stream, ActiveFileName, SeekOrigin.Current, 0);
       }
      }
   }

   /// <summary>
   /// ID3v1 is a fixed 128-byte block at the file's end. _endOffset becomes 128 when it is found
   /// and 0 when it is not, is skipped or is not supported. An IOException, as on a file shorter
   /// than the block, also leaves 0 instead of failing the load.
   /// </summary>
   private void InternalLoadId3V1(Stream stream, bool skipId3v1)
   {
      _endOffset = 0;
      if (ValviDexHelpers.SupportsId3V1(ActiveFileType) && !skipId3v1)
      {
         try
         {
             _endOffset = 128;
             _id3V1Tag.LoadFromStream(stream, ActiveFileName, SeekOrigin.End, -_endOffset);
             if (!_id3V1Tag.Exists)
             {
                 _endOffset = 0;
             }
         }
         catch (IOException)
         {
             // Indicative of a file too small to hold the metadata.  We don't want to throw at this point
             _endOffset = 0;
         }
      }
   }

   /// <summary>
   /// Lyrics3 is read ending at -_endOffset, so it sits just before ID3v1 when one exists. Its size
   /// is added so that the APEv2 read starts before it. An IOException is ignored and _endOffset
   /// stays unchanged.
   /// </summary>
   private void InternalLoadLyrics3(Stream stream)
   {
      if (ValviDexHelpers.SupportsLyrics3V2(ActiveFileType))
      {
         try
         {
             _lyrics3Tag.LoadFromStream(stream, ActiveFileName, SeekOrigin.End, -_endOffset);
             if (_lyrics3Tag.Exists)
             {
                 _endOffset += (int)_lyrics3Tag.Size;
             }
         }
         catch (IOException)
         {
             // Indicative of a file too small to hold the metadata.  We don't want to throw at this point
         }
      }
   }

   /// <summary>
   /// Reads APEv2 ending just before whatever trailing tags were counted in _endOffset, so this
   /// call must follow the ID3v1 and Lyrics3 reads.
   /// </summary>
   private void InternalLoadApev2Tags(Stream stream)
   {
      if (ValviDexHelpers.SupportsApev2(ActiveFileType))
      {
       _apev2Tag.LoadFromStream(stream, ActiveFileName, SeekOrigin.End, -_endOffset);
      }
   }

   /// <summary>
   /// Runs after all tags are read, because it needs the final ID3v2, APEv2 and ID3v1 sizes to
   /// correct the bitrate.
   /// </summary>
   private void InternalRecalculateMpcBitrate()
   {
      if (ActiveFileType == AudioFileTypes.Musepack)
      {
       _mpcAudioFile.RecalculateBitrate((int)_id3V2Tag.Size, (int)_apev2Tag.Size, (int)_id3V1Tag.Size);
      }
   }

   /// <summary>
   /// Same correction for Monkey's Audio, fed the same three tag sizes.
   /// </summary>
   private void InternalRecalculateMonkeyBitrate()
   {
      if (ActiveFileType == AudioFileTypes.Ape5)
      {
       _monkeyAudioFile.RecalculateBitrate((int)_id3V2Tag.Size, (int)_apev2Tag.Size, (int)_id3V1Tag.Size);
      }
   }

   #region####Loading

   /// <summary>
   /// Opens one shared read stream and runs the steps in a fixed order: head ID3v2, the container
   /// parser, ID3v1, Lyrics3, APEv2, then the bitrate corrections. The trailing steps depend on one
   /// another through _endOffset. Only IOException is caught here; other exceptions propagate out
   /// of LoadFile unless a per-format loader handles them.
   /// </summary>
   private void InternalLoadFileTags(string filename, bool skipId3V1)
   {
      try
      {
         using var stream = new FileStream(ActiveFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
         InternalLoadId3V2Tags(stream);
         switch (ActiveFileType)
         {
             case AudioFileTypes.Mpeg:
                 InternalLoadMpegFile(stream);
                 break;
             case AudioFileTypes.Musepack:
                 InternalLoadMpegPlusFile(stream);
                 break;
             case AudioFileTypes.Flac:
                 InternalLoadFlacFile(stream);
                 break;
             case AudioFileTypes.WavPack:
                 InternalLoadWavPackFile(stream, filename);
                 break;
             case AudioFileTypes.Ape5:
                 InternalLoadMonkeyFile(stream, filename);
                 break;
             case AudioFileTypes.Aac:
                 InternalLoadAacFile(stream, filename);
                 break;
             case AudioFileTypes.M4A:
                 InternalLoadM4AFile(stream, filename);
                 break;
             case AudioFileTypes.Wave:
                 InternalLoadWaveFile(stream);
                 break;
             case AudioFileTypes.Aiff:
                 InternalLoadAiffFile(stream, filename);
                 break;
             case AudioFileTypes.Dsf:
                 InternalLoadDsfFile(stream, filename);
                 break;
         }

         InternalLoadId3V1(stream, skipId3V1);
         InternalLoadLyrics3(stream);
         InternalLoadApev2Tags(stream);
         InternalRecalculateMpcBitrate();
         InternalRecalculateMonkeyBitrate();
      }
      catch (IOException ex)
      {
         Log?.Info("Could not read file: " + ActiveFileName + " error: " + ex.Message);
         IsValid = false;
      }
   }

   /// <summary>
   /// Ogg and WMA open the file through their own readers and return early. For them, no ID3v2,
   /// ID3v1, Lyrics3 or APEv2 reading takes place.
   /// </summary>
   private void InternalLoadFile(string filename, bool skipId3V1)
   {
      switch (ActiveFileType)
      {
         case AudioFileTypes.Ogg:
            { InternalLoadOggTag(filename); return; }
         case AudioFileTypes.Wma:
            { InternalLoadWmaTag(filename); return; }
      }

      InternalLoadFileTags(filename, skipId3V1);
   }
   #endregion

   #region####Gain###
   /// <summary>
   /// Track- and album gain calculations
   /// </summary>
   private string InternalGetTrackGain()
   {
      // Ogg and FLAC return their vorbis field directly. For other types, the ID3v2 TXXX
      // REPLAYGAIN_TRACK_GAIN frame wins, and APEv2 is consulted when that frame is empty or there
      // is no ID3v2 tag at all.
      switch (ActiveFileType)
      {
         case AudioFileTypes.Ogg: return _oggTag.GetNamedTag("REPLAYGAIN_TRACK_GAIN");
         case AudioFileTypes.Flac: return _vorbisTag.GetNamedTag("REPLAYGAIN_TRACK_GAIN");
      }

      var gain = string.Empty;
      if (_id3V2Tag.Exists)
      {
         var txxxFrame = _id3V2Tag.FindTxxxFrame("REPLAYGAIN_TRACK_GAIN");
         if (txxxFrame != null)
         {
             gain = txxxFrame.Content;
         }

         if (string.IsNullOrEmpty(gain))
         {
             if (_apev2Tag.Exists)
             {
                 gain = _apev2Tag.GetNamedTag("REPLAYGAIN_TRACK_GAIN");
             }
         }
      }
      else if (_apev2Tag.Exists)
      {
          gain = _apev2Tag.GetNamedTag("REPLAYGAIN_TRACK_GAIN");
      }

      return gain;
   }

   /// <summary>
   /// Parses with the current culture, so " dB" is removed and '.' is swapped for the culture's
   /// decimal separator. Example: "-6.48 dB" becomes "-6,48" under a comma culture and parses to
   /// -6.48. Values above 100 are replaced by 1.0. Text that still fails to parse gives 0, since
   /// TryParse sets its out value to 0.
   /// </summary>
   private static double GetGainFromString(string s)
   {
      if (string.IsNullOrEmpty(s))
      {
         return 0.0;
      }
      s = s.Replace(" dB", ""); // invariant culture does not understand dB
      s = s.Replace('.', Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
      if (double.TryParse(s, out var result))
      {
         if (result > 100)
         {
             result = 1.0;
         }
      }

      return result;
   }

   /// <summary>
   /// Same lookup order as the track gain, applied to the REPLAYGAIN_ALBUM_GAIN name.
   /// </summary>
   private string InternalGetAlbumGain()
   {
      switch (ActiveFileType)
      {
         case AudioFileTypes.Ogg: return _oggTag.GetNamedTag("REPLAYGAIN_ALBUM_GAIN");
         case AudioFileTypes.Flac: return _vorbisTag.GetNamedTag("REPLAYGAIN_ALBUM_GAIN");
      }

      var gain = string.Empty;
      if (_id3V2Tag.Exists)
      {
         var txxxFrame = _id3V2Tag.FindTxxxFrame("REPLAYGAIN_ALBUM_GAIN");
         if (txxxFrame != null)
         {
             gain = txxxFrame.Content;
         }

         if (string.IsNullOrEmpty(gain))
         {
             if (_apev2Tag.Exists)
             {
                 gain = _apev2Tag.GetNamedTag("REPLAYGAIN_ALBUM_GAIN");
             }
         }
      }
      else if (_apev2Tag.Exists)
      {
          gain = _apev2Tag.GetNamedTag("REPLAYGAIN_ALBUM_GAIN");
      }

      return gain;
   }
   #endregion

   #region####Graphics##
   /// <summary>
   /// Pictures is re-weighted on every access, since each read of the property calls the helper
   /// again. M4A simply takes the first picture. Other types prefer FrontCover, then BackCover,
   /// then Other, then any picture. The chosen frame is saved through SaveToFile and its path
   /// returned; no picture or a failed save gives an empty string.
   /// </summary>
   private string InternalGetOptimalFrontPicture()
   {
      if (Pictures == null)
      {
         return string.Empty;
      }

      ImPictureFrame? pic = null;
      if (ActiveFileType == AudioFileTypes.M4A)
      {
         if (Pictures.Count > 0)
         {
             pic = Pictures.First();
         }
      }
      else
      {
            // classical mapping from id3v2 tag...
            pic = Pictures.FirstOrDefault(p => p.PictureType == ImPictureTypes.FrontCover)
            ?? Pictures.FirstOrDefault(p => p.PictureType == ImPictureTypes.BackCover);
            pic ??= Pictures.FirstOrDefault(p => p.PictureType == ImPictureTypes.Other);
         // nothing? take the first frame
            pic ??= Pictures.FirstOrDefault();
      }

      if (pic == null)
      {
         return string.Empty;
      }

        string filepath;
      try
      {
         filepath = pic.SaveToFile(string.Empty);
      }
      catch
      {
         filepath = string.Empty;
      }

      return filepath;
   }

   /// <summary>
   /// Prefers Artist, then Band, then Composer pictures; M4A takes the first picture. Unlike the
   /// front-cover search there is no any-picture fallback, so a file with only covers yields an
   /// empty string.
   /// </summary>
   private string InternalGetOptimalArtistPicture()
   {
      if (Pictures == null)
      {
         return string.Empty;
      }

      ImPictureFrame? pic = null;
      if (ActiveFileType == AudioFileTypes.M4A)
      {
         if (Pictures.Count > 0)
         {
             pic = Pictures.First();
         }
      }
      else
      {
            // classical mapping from id3v2 tag...
            pic = Pictures.FirstOrDefault(p => p.PictureType == ImPictureTypes.Artist)
            ?? Pictures.FirstOrDefault(p => p.PictureType == ImPictureTypes.Band);
            pic ??= Pictures.FirstOrDefault(p => p.PictureType == ImPictureTypes.Composer);
      }

      if (pic == null)
      {
         return string.Empty;
      }

      try
      {
         return pic.SaveToFile(string.Empty);
      }
      catch
      {
         return string.Empty;
      }
   }
   #endregion

   /// <summary>
   /// Clears the tag objects only. Unlike ClearDataBeforeLoad, it leaves parser Exists flags and
   /// the settings' active file untouched.
   /// </summary>
   public void ClearAllocatedData()
   {
      _vorbisTag?.Clear();
      _wmaTag?.Clear();
      _oggTag?.Clear();
      WaveTag?.Clear();
      _m4ATag?.Clear();
      _apev2Tag?.Clear();
      _id3V2Tag?.Clear();
      _id3V1Tag?.Clear();
      _lyrics3Tag?.Clear();
   }

   #region#####Getter properties
   /// <summary>
   /// A null weighting result is normalised to an empty string here; Title and Genre return the
   /// helper's value as-is.
   /// </summary>
   public string Artist
   {
      get
      {
         var artist = WeigthenedStringExtended(_id3V2Tag.Artist, _apev2Tag.Artist, _vorbisTag.Artist, _oggTag.Artist, _wmaTag.Artist, _m4ATag.Artist, WaveTag.Artist, _lyrics3Tag.Artist, _id3V1Tag.Artist);
         if (string.IsNullOrEmpty(artist))
         {
             return string.Empty;
         }

         return artist;
      }
   }

   public string Title => WeigthenedStringExtended(_id3V2Tag.Title, _apev2Tag.Title, _vorbisTag.Title, _oggTag.Title, _wmaTag.Title, _m4ATag.Title, WaveTag.Title, _lyrics3Tag.Title, _id3V1Tag.Title);

   public string Album
   {
      get
      {
         var album = WeigthenedStringExtended(_id3V2Tag.Album, _apev2Tag.Album, _vorbisTag.Album, _oggTag.Album, _wmaTag.Album, _m4ATag.Album, WaveTag.Album, _lyrics3Tag.Album, _id3V1Tag.Album);
         if (string.IsNullOrEmpty(album))
         {
             return string.Empty;
         }

         return album;
      }
   }

   /// <summary>
   /// When an ID3v2 tag exists it decides alone, with only ID3v1 as a fallback for an empty
   /// comment. The cross-format weighting is used only when no ID3v2 tag is present.
   /// </summary>
   public string Comment
   {
      get
      {
         if (_id3V2Tag.Exists)
         {
             var comment = _id3V2Tag.Comment;
             if (string.IsNullOrEmpty(comment) && string.IsNullOrEmpty(comment))
             {
                 comment = _id3V1Tag.Exists ? _id3V1Tag.Comment : string.Empty;
             }

             return comment;
         }

         return WeigthenedStringExtended(_id3V2Tag.Comment, _apev2Tag.Comment, _vorbisTag.Comment, _oggTag.Comment, _wmaTag.Comment, _m4ATag.Comment, WaveTag.Comment, _lyrics3Tag.Comment, _id3V1Tag.Comment);
      }
   }

   public string Genre => WeigthenedStringExtended(_id3V2Tag.Genre, _apev2Tag.Genre, _vorbisTag.Genre, _oggTag.Genre, _wmaTag.Genre, _m4ATag.Genre, WaveTag.Genre, _lyrics3Tag.Genre, _id3V1Tag.Genre);

   /// <summary>
   /// The seven-source fields from here on ignore Lyrics3 and ID3v1 values entirely.
   /// </summary>
   public string ISRC => WeigthenedString(_id3V2Tag.ISRC, _apev2Tag.ISRC, _vorbisTag.ISRC, _oggTag.ISRC, _wmaTag.ISRC, _m4ATag.ISRC, WaveTag.ISRC);

   public string Lyrics => WeigthenedString(_id3V2Tag.Lyrics, _apev2Tag.Lyrics, _vorbisTag.Lyrics, _oggTag.Lyrics, _wmaTag.Lyrics, _m4ATag.Lyrics, WaveTag.Lyrics);

   public string Subtitle => WeigthenedString(_id3V2Tag.Subtitle, _apev2Tag.Subtitle, _vorbisTag.Subtitle, _oggTag.Subtitle, _wmaTag.Subtitle, _m4ATag.Subtitle, WaveTag.Subtitle);

   public string AlbumArtist => WeigthenedString(_id3V2Tag.AlbumArtist, _apev2Tag.AlbumArtist, _vorbisTag.AlbumArtist, _oggTag.AlbumArtist, _wmaTag.AlbumArtist, _m4ATag.AlbumArtist, WaveTag.AlbumArtist);

   public string Remix => WeigthenedString(_id3V2Tag.Remix, _apev2Tag.Remix, _vorbisTag.Remix, _oggTag.Remix, _wmaTag.Remix, _m4ATag.Remix, WaveTag.Remix);

   public string ArtistSortOrder => WeigthenedString(_id3V2Tag.ArtistSortOrder, _apev2Tag.ArtistSortOrder, _vorbisTag.ArtistSortOrder, _oggTag.ArtistSortOrder, _wmaTag.ArtistSortOrder, _m4ATag.ArtistSortOrder, WaveTag.ArtistSortOrder);

   public string AlbumSortOrder => WeigthenedString(_id3V2Tag.AlbumSortOrder, _apev2Tag.AlbumSortOrder, _vorbisTag.AlbumSortOrder, _oggTag.AlbumSortOrder, _wmaTag.AlbumSortOrder, _m4ATag.AlbumSortOrder, WaveTag.AlbumSortOrder);

   public string TitleSortOrder => WeigthenedString(_id3V2Tag.TitleSortOrder, _apev2Tag.TitleSortOrder, _vorbisTag.TitleSortOrder, _oggTag.TitleSortOrder, _wmaTag.TitleSortOrder, _m4ATag.TitleSortOrder, WaveTag.TitleSortOrder);

   public string BandOrchestra => WeigthenedString(_id3V2Tag.BandOrchestra, _apev2Tag.BandOrchestra, _vorbisTag.BandOrchestra, _oggTag.BandOrchestra, _wmaTag.BandOrchestra, _m4ATag.BandOrchestra, WaveTag.BandOrchestra);

   public string Biography => WeigthenedString(_id3V2Tag.Biography, _apev2Tag.Biography, _vorbisTag.Biography, _oggTag.Biography, _wmaTag.Biography, _m4ATag.Biography, WaveTag.Biography);

   public string Bpm => WeigthenedString(_id3V2Tag.Bpm, _apev2Tag.Bpm, _vorbisTag.Bpm, _oggTag.Bpm, _wmaTag.Bpm, _m4ATag.Bpm, WaveTag.Bpm);

   public string Composer => WeigthenedString(_id3V2Tag.Composer, _apev2Tag.Composer, _vorbisTag.Composer, _oggTag.Composer, _wmaTag.Composer, _m4ATag.Composer, WaveTag.Composer);

   public string Conductor => WeigthenedString(_id3V2Tag.Conductor, _apev2Tag.Conductor, _vorbisTag.Conductor, _oggTag.Conductor, _wmaTag.Conductor, _m4ATag.Conductor, WaveTag.Conductor);

   public string Copyright => WeigthenedString(_id3V2Tag.Copyright, _apev2Tag.Copyright, _vorbisTag.Copyright, _oggTag.Copyright, _wmaTag.Copyright, _m4ATag.Copyright, WaveTag.Copyright);

   public string EncodedBy => WeigthenedString(_id3V2Tag.EncodedBy, _apev2Tag.EncodedBy, _vorbisTag.EncodedBy, _oggTag.EncodedBy, _wmaTag.EncodedBy, _m4ATag.EncodedBy, WaveTag.EncodedBy);

   public string Lyricist => WeigthenedString(_id3V2Tag.Lyricist, _apev2Tag.Lyricist, _vorbisTag.Lyricist, _oggTag.Lyricist, _wmaTag.Lyricist, _m4ATag.Lyricist, WaveTag.Lyricist);

   public string Mood => WeigthenedString(_id3V2Tag.Mood, _apev2Tag.Mood, _vorbisTag.Mood, _oggTag.Mood, _wmaTag.Mood, _m4ATag.Mood, WaveTag.Mood);

   public string OriginalFilename => WeigthenedString(_id3V2Tag.OriginalFilename, _apev2Tag.OriginalFilename, _vorbisTag.OriginalFilename, _oggTag.OriginalFilename, _wmaTag.OriginalFilename, _m4ATag.OriginalFilename, WaveTag.OriginalFilename);

   public string Preference => WeigthenedString(_id3V2Tag.Preference, _apev2Tag.Preference, _vorbisTag.Preference, _oggTag.Preference, _wmaTag.Preference, _m4ATag.Preference, WaveTag.Preference);

   public string Publisher => WeigthenedString(_id3V2Tag.Publisher, _apev2Tag.Publisher, _vorbisTag.Publisher, _oggTag.Publisher, _wmaTag.Publisher, _m4ATag.Publisher, WaveTag.Publisher);

   public string Situation => WeigthenedString(_id3V2Tag.Situation, _apev2Tag.Situation, _vorbisTag.Situation, _oggTag.Situation, _wmaTag.Situation, _m4ATag.Situation, WaveTag.Situation);

   public string Studio => WeigthenedString(_id3V2Tag.Studio, _apev2Tag.Studio, _vorbisTag.Studio, _oggTag.Studio, _wmaTag.Studio, _m4ATag.Studio, WaveTag.Studio);

   public string Tempo => WeigthenedString(_id3V2Tag.Tempo, _apev2Tag.Tempo, _vorbisTag.Tempo, _oggTag.Tempo, _wmaTag.Tempo, _m4ATag.Tempo, WaveTag.Tempo);

   public string OriginalTitle => WeigthenedString(_id3V2Tag.OriginalTitle, _apev2Tag.OriginalTitle, _vorbisTag.OriginalTitle, _oggTag.OriginalTitle, _wmaTag.OriginalTitle, _m4ATag.OriginalTitle, WaveTag.OriginalTitle);

   public string OriginalArtist => WeigthenedString(_id3V2Tag.OriginalArtist, _apev2Tag.OriginalArtist, _vorbisTag.OriginalArtist, _oggTag.OriginalArtist, _wmaTag.OriginalArtist, _m4ATag.OriginalArtist, WaveTag.OriginalArtist);

   public string ArtistUrl => WeigthenedString(_id3V2Tag.ArtistUrl, _apev2Tag.ArtistUrl, _vorbisTag.ArtistUrl, _oggTag.ArtistUrl, _wmaTag.ArtistUrl, _m4ATag.ArtistUrl, WaveTag.ArtistUrl);

   public string AudioFileUrl => WeigthenedString(_id3V2Tag.AudioFileUrl, _apev2Tag.AudioFileUrl, _vorbisTag.AudioFileUrl, _oggTag.AudioFileUrl, _wmaTag.AudioFileUrl, _m4ATag.AudioFileUrl, WaveTag.AudioFileUrl);

   public string OriginalLyricist => WeigthenedString(_id3V2Tag.OriginalLyricist, _apev2Tag.OriginalLyricist, _vorbisTag.OriginalLyricist, _oggTag.OriginalLyricist, _wmaTag.OriginalLyricist, _m4ATag.OriginalLyricist, WaveTag.OriginalLyricist);

   public string Language => WeigthenedString(_id3V2Tag.Language, _apev2Tag.Language, _vorbisTag.Language, _oggTag.Language, _wmaTag.Language, _m4ATag.Language, WaveTag.Language);

   public byte PresentTagsAsByte => ImGeneralHelper.PresentTagsAsByte(this);

   public string PartOfSeries => WeigthenedString(_id3V2Tag.PartOfSeries, _apev2Tag.PartOfSeries, _vorbisTag.PartOfSeries, _oggTag.PartOfSeries, _wmaTag.PartOfSeries, _m4ATag.PartOfSeries, WaveTag.PartOfSeries);

   public string Subtracks => WeigthenedString(_id3V2Tag.Subtracks, _apev2Tag.Subtracks, _vorbisTag.Subtracks, _oggTag.Subtracks, _wmaTag.Subtracks, _m4ATag.Subtracks, WaveTag.Subtracks);

   /// <summary>
   /// Unlike the other integer fields, the current track goes through the Ex variant of the
   /// weighting.
   /// </summary>
   public int CurrentTrack => WeigthenedIntEx(_id3V2Tag.CurrentTrack, _apev2Tag.CurrentTrack, _vorbisTag.CurrentTrack, _oggTag.CurrentTrack, _wmaTag.CurrentTrack, _m4ATag.CurrentTrack, WaveTag.CurrentTrack, _lyrics3Tag.CurrentTrack, _id3V1Tag.CurrentTrack);

   public int TotalTracks => WeigthenedInt(_id3V2Tag.TotalTracks, _apev2Tag.TotalTracks, _vorbisTag.TotalTracks, _oggTag.TotalTracks, _wmaTag.TotalTracks, _m4ATag.TotalTracks, WaveTag.TotalTracks, _lyrics3Tag.TotalTracks, _id3V1Tag.TotalTracks);

   public int CurrentCd => WeigthenedInt(_id3V2Tag.CurrentCd, _apev2Tag.CurrentCd, _vorbisTag.CurrentCd, _oggTag.CurrentCd, _wmaTag.CurrentCd, _m4ATag.CurrentCd, WaveTag.CurrentCd, _lyrics3Tag.CurrentCd, _id3V1Tag.CurrentCd);

   public int TotalCds => WeigthenedInt(_id3V2Tag.TotalCds, _apev2Tag.TotalCds, _vorbisTag.TotalCds, _oggTag.TotalCds, _wmaTag.TotalCds, _m4ATag.TotalCds, WaveTag.TotalCds, _lyrics3Tag.TotalCds, _id3V1Tag.TotalCds);

   public int Rating => WeigthenedInt(_id3V2Tag.Rating, _apev2Tag.Rating, _vorbisTag.Rating, _oggTag.Rating, _wmaTag.Rating, _m4ATag.Rating, WaveTag.Rating, _lyrics3Tag.Rating, _id3V1Tag.Rating);

   /// <summary>
   /// Not weighted: exactly one source is chosen by file type. Every type not listed gets APEv2
   /// ratings when the format supports APEv2, and null otherwise.
   /// </summary>
   public IEnumerable<IId3V2POPMFrame>? Ratings
   {
      get
      {
         return ActiveFileType switch
         {
            AudioFileTypes.Mpeg => _id3V2Tag.Ratings,
            AudioFileTypes.Ogg => _oggTag.Ratings,
            AudioFileTypes.Flac => _vorbisTag.Ratings,
            AudioFileTypes.Wave => WaveTag.Ratings,
            AudioFileTypes.Wma => _wmaTag.Ratings,
            _ => ValviDexHelpers.SupportsApev2(ActiveFileType) ? _apev2Tag.Ratings : null
         };
      }
   }

   public int Obscure => WeigthenedInt(_id3V2Tag.Obscure, _apev2Tag.Obscure, _vorbisTag.Obscure, _oggTag.Obscure, _wmaTag.Obscure, _m4ATag.Obscure, WaveTag.Obscure, _lyrics3Tag.Obscure, _id3V1Tag.Obscure);

   /// <summary>
   /// The weighted integer is narrowed to a byte before the enum cast, so only its low 8 bits
   /// survive; 257, for example, becomes 1.
   /// </summary>
   public ReleaseTypes ReleaseType => (ReleaseTypes)(byte)WeigthenedInt((int)_id3V2Tag.ReleaseType, (int)_apev2Tag.ReleaseType, (int)_vorbisTag.ReleaseType, (int)_oggTag.ReleaseType, (int)_wmaTag.ReleaseType, (int)_m4ATag.ReleaseType, (int)WaveTag.ReleaseType, (int)_lyrics3Tag.ReleaseType, (int)_id3V1Tag.ReleaseType);

   public TrackQuality Quality => (TrackQuality)(byte)WeigthenedInt((int)_id3V2Tag.Quality, (int)_apev2Tag.Quality, (int)_vorbisTag.Quality, (int)_oggTag.Quality, (int)_wmaTag.Quality, (int)_m4ATag.Quality, (int)WaveTag.Quality, (int)_lyrics3Tag.Quality, (int)_id3V1Tag.Quality);

   public string AlbumSubtitle => WeigthenedString(_id3V2Tag.AlbumSubtitle, _apev2Tag.AlbumSubtitle, _vorbisTag.AlbumSubtitle, _oggTag.AlbumSubtitle, _wmaTag.AlbumSubtitle, _m4ATag.AlbumSubtitle, WaveTag.AlbumSubtitle);

   public string Media => WeigthenedString(_id3V2Tag.Media, _apev2Tag.Media, _vorbisTag.Media, _oggTag.Media, _wmaTag.Media, _m4ATag.Media, WaveTag.Media);

   public string SoftwareSettings => WeigthenedString(_id3V2Tag.SoftwareSettings, _apev2Tag.SoftwareSettings, _vorbisTag.SoftwareSettings, _oggTag.SoftwareSettings, _wmaTag.SoftwareSettings, _m4ATag.SoftwareSettings, WaveTag.SoftwareSettings);

   public string AlbumArtistSortOrder => WeigthenedString(_id3V2Tag.AlbumArtistSortOrder, _apev2Tag.AlbumArtistSortOrder, _vorbisTag.AlbumArtistSortOrder, _oggTag.AlbumArtistSortOrder, _wmaTag.AlbumArtistSortOrder, _m4ATag.AlbumArtistSortOrder, WaveTag.AlbumArtistSortOrder);

   public string CustomTagField1 => WeigthenedString(_id3V2Tag.CustomTagField1, _apev2Tag.CustomTagField1, _vorbisTag.CustomTagField1, _oggTag.CustomTagField1, _wmaTag.CustomTagField1, _m4ATag.CustomTagField1, WaveTag.CustomTagField1);

   public string CustomTagField2 => WeigthenedString(_id3V2Tag.CustomTagField2, _apev2Tag.CustomTagField2, _vorbisTag.CustomTagField2, _oggTag.CustomTagField2, _wmaTag.CustomTagField2, _m4ATag.CustomTagField2, WaveTag.CustomTagField2);

   public string CustomTagField3 => WeigthenedString(_id3V2Tag.CustomTagField3, _apev2Tag.CustomTagField3, _vorbisTag.CustomTagField3, _oggTag.CustomTagField3, _wmaTag.CustomTagField3, _m4ATag.CustomTagField3, WaveTag.CustomTagField3);

   public string CustomTagField4 => WeigthenedString(_id3V2Tag.CustomTagField4, _apev2Tag.CustomTagField4, _vorbisTag.CustomTagField4, _oggTag.CustomTagField4, _wmaTag.CustomTagField4, _m4ATag.CustomTagField4, WaveTag.CustomTagField4);

   public string CustomTagField5 => WeigthenedString(_id3V2Tag.CustomTagField5, _apev2Tag.CustomTagField5, _vorbisTag.CustomTagField5, _oggTag.CustomTagField5, _wmaTag.CustomTagField5, _m4ATag.CustomTagField5, WaveTag.CustomTagField5);

   public string CustomTagField6 => WeigthenedString(_id3V2Tag.CustomTagField6, _apev2Tag.CustomTagField6, _vorbisTag.CustomTagField6, _oggTag.CustomTagField6, _wmaTag.CustomTagField6, _m4ATag.CustomTagField6, WaveTag.CustomTagField6);

   public string CustomTagField7 => WeigthenedString(_id3V2Tag.CustomTagField7, _apev2Tag.CustomTagField7, _vorbisTag.CustomTagField7, _oggTag.CustomTagField7, _wmaTag.CustomTagField7, _m4ATag.CustomTagField7, WaveTag.CustomTagField7);

   public string CustomTagField8 => WeigthenedString(_id3V2Tag.CustomTagField8, _apev2Tag.CustomTagField8, _vorbisTag.CustomTagField8, _oggTag.CustomTagField8, _wmaTag.CustomTagField8, _m4ATag.CustomTagField8, WaveTag.CustomTagField8);

   public string CustomTagField9 => WeigthenedString(_id3V2Tag.CustomTagField9, _apev2Tag.CustomTagField9, _vorbisTag.CustomTagField9, _oggTag.CustomTagField9, _wmaTag.CustomTagField9, _m4ATag.CustomTagField9, WaveTag.CustomTagField9);

   public string CustomTagField10 => WeigthenedString(_id3V2Tag.CustomTagField10, _apev2Tag.CustomTagField10, _vorbisTag.CustomTagField10, _oggTag.CustomTagField10, _wmaTag.CustomTagField10, _m4ATag.CustomTagField10, WaveTag.CustomTagField10);

   public string InitialKey => WeigthenedString(_id3V2Tag.InitialKey, _apev2Tag.InitialKey, _vorbisTag.InitialKey, _oggTag.InitialKey, _wmaTag.InitialKey, _m4ATag.InitialKey, WaveTag.InitialKey);

   public string Albumversion => WeigthenedString(_id3V2Tag.Albumversion, _apev2Tag.Albumversion, _vorbisTag.Albumversion, _oggTag.Albumversion, _wmaTag.Albumversion, _m4ATag.Albumversion, WaveTag.Albumversion);

   public string ContentGroupDescription => WeigthenedString(_id3V2Tag.ContentGroupDescription, _apev2Tag.ContentGroupDescription, _vorbisTag.ContentGroupDescription, _oggTag.ContentGroupDescription, _wmaTag.ContentGroupDescription, _m4ATag.ContentGroupDescription, WaveTag.ContentGroupDescription);

   public string CommercialUrl => WeigthenedString(_id3V2Tag.CommercialUrl, _apev2Tag.CommercialUrl, _vorbisTag.CommercialUrl, _oggTag.CommercialUrl, _wmaTag.CommercialUrl, _m4ATag.CommercialUrl, WaveTag.CommercialUrl);

   public string RadioStationUrl => WeigthenedString(_id3V2Tag.RadioStationUrl, _apev2Tag.RadioStationUrl, _vorbisTag.RadioStationUrl, _oggTag.RadioStationUrl, _wmaTag.RadioStationUrl, _m4ATag.RadioStationUrl, WaveTag.RadioStationUrl);

   public string PublisherUrl => WeigthenedString(_id3V2Tag.PublisherUrl, _apev2Tag.PublisherUrl, _vorbisTag.PublisherUrl, _oggTag.PublisherUrl, _wmaTag.PublisherUrl, _m4ATag.PublisherUrl, WaveTag.PublisherUrl);

   public string InvolvedPeoples => WeigthenedString(_id3V2Tag.InvolvedPeoples, _apev2Tag.InvolvedPeoples, _vorbisTag.InvolvedPeoples, _oggTag.InvolvedPeoples, _wmaTag.InvolvedPeoples, _m4ATag.InvolvedPeoples, WaveTag.InvolvedPeoples);

   public string MusicianCreditsList => WeigthenedString(_id3V2Tag.MusicianCreditsList, _apev2Tag.MusicianCreditsList, _vorbisTag.MusicianCreditsList, _oggTag.MusicianCreditsList, _wmaTag.MusicianCreditsList, _m4ATag.MusicianCreditsList, WaveTag.MusicianCreditsList);

   public string Owner => WeigthenedString(_id3V2Tag.Owner, _apev2Tag.Owner, _vorbisTag.Owner, _oggTag.Owner, _wmaTag.Owner, _m4ATag.Owner, WaveTag.Owner);

   public string ProducedNotice => WeigthenedString(_id3V2Tag.ProducedNotice, _apev2Tag.ProducedNotice, _vorbisTag.ProducedNotice, _oggTag.ProducedNotice, _wmaTag.ProducedNotice, _m4ATag.ProducedNotice, WaveTag.ProducedNotice);

   public string CatalogNumber => WeigthenedString(_id3V2Tag.CatalogNumber, _apev2Tag.CatalogNumber, _vorbisTag.CatalogNumber, _oggTag.CatalogNumber, _wmaTag.CatalogNumber, _m4ATag.CatalogNumber, WaveTag.CatalogNumber);

   public string MultipleArtists => WeigthenedString(_id3V2Tag.MultipleArtists, _apev2Tag.MultipleArtists, _vorbisTag.MultipleArtists, _oggTag.MultipleArtists, _wmaTag.MultipleArtists, _m4ATag.MultipleArtists, WaveTag.MultipleArtists);

   public ImDate OriginalRecordingDate => WeigthenedDate(_id3V2Tag.OriginalRecordingDate, _apev2Tag.OriginalRecordingDate, _vorbisTag.OriginalRecordingDate, _oggTag.OriginalRecordingDate, _wmaTag.OriginalRecordingDate, _m4ATag.OriginalRecordingDate, WaveTag.OriginalRecordingDate, _lyrics3Tag.OriginalRecordingDate, _id3V1Tag.OriginalRecordingDate);

   public ImDate RecordingDate => WeigthenedDate(_id3V2Tag.RecordingDate, _apev2Tag.RecordingDate, _vorbisTag.RecordingDate, _oggTag.RecordingDate, _wmaTag.RecordingDate, _m4ATag.RecordingDate, WaveTag.RecordingDate, _lyrics3Tag.RecordingDate, _id3V1Tag.RecordingDate);

   public ImDate TaggingTime => WeigthenedDate(_id3V2Tag.TaggingTime, _apev2Tag.TaggingTime, _vorbisTag.TaggingTime, _oggTag.TaggingTime, _wmaTag.TaggingTime, _m4ATag.TaggingTime, WaveTag.TaggingTime, _lyrics3Tag.TaggingTime, _id3V1Tag.TaggingTime);

   /// <summary>
   /// If the weighted release date has no positive year and the settings' FallbackYear is on, the
   /// weighted recording date is returned instead. A file with only a recording date of 1998 then
   /// reports a release year of 1998.
   /// </summary>
   public ImDate ReleaseDate
   {
      get
      {
         var date = WeigthenedDate(_id3V2Tag.ReleaseDate, _apev2Tag.ReleaseDate, _vorbisTag.ReleaseDate, _oggTag.ReleaseDate, _wmaTag.ReleaseDate, _m4ATag.ReleaseDate, WaveTag.ReleaseDate, _lyrics3Tag.ReleaseDate, _id3V1Tag.ReleaseDate);
         if (date.Year <= 0 && _iimTagSettings?.FallbackYear == true)
         {
             // if we do not have a year as release date, take recording date
             date = WeigthenedDate(_id3V2Tag.RecordingDate, _apev2Tag.RecordingDate, _vorbisTag.RecordingDate, _oggTag.RecordingDate, _wmaTag.RecordingDate, _m4ATag.RecordingDate, WaveTag.RecordingDate, _lyrics3Tag.RecordingDate, _id3V1Tag.RecordingDate);
         }

         return date;
      }
   }

   public string Puid => WeigthenedString(_id3V2Tag.Puid, _apev2Tag.Puid, _vorbisTag.Puid, _oggTag.Puid, _wmaTag.Puid, _m4ATag.Puid, WaveTag.Puid);

   public string MusicBrainzArtistId => WeigthenedString(_id3V2Tag.MusicBrainzArtistId, _apev2Tag.MusicBrainzArtistId, _vorbisTag.MusicBrainzArtistId, _oggTag.MusicBrainzArtistId, _wmaTag.MusicBrainzArtistId, _m4ATag.MusicBrainzArtistId, WaveTag.MusicBrainzArtistId);

   public string MusicBrainzAlbumId => WeigthenedString(_id3V2Tag.MusicBrainzAlbumId, _apev2Tag.MusicBrainzAlbumId, _vorbisTag.MusicBrainzAlbumId, _oggTag.MusicBrainzAlbumId, _wmaTag.MusicBrainzAlbumId, _m4ATag.MusicBrainzAlbumId, WaveTag.MusicBrainzAlbumId);

   public string MusicBrainzRecordingId => WeigthenedString(_id3V2Tag.MusicBrainzRecordingId, _apev2Tag.MusicBrainzRecordingId, _vorbisTag.MusicBrainzRecordingId, _oggTag.MusicBrainzRecordingId, _wmaTag.MusicBrainzRecordingId, _m4ATag.MusicBrainzRecordingId, WaveTag.MusicBrainzRecordingId);

   public string AcoustIdFingerprint => WeigthenedString(_id3V2Tag.AcoustIdFingerprint, _apev2Tag.AcoustIdFingerprint, _vorbisTag.AcoustIdFingerprint, _oggTag.AcoustIdFingerprint, _wmaTag.AcoustIdFingerprint, _m4ATag.AcoustIdFingerprint, WaveTag.AcoustIdFingerprint);

   public string AcoustId => WeigthenedString(_id3V2Tag.AcoustId, _apev2Tag.AcoustId, _vorbisTag.AcoustId, _oggTag.AcoustId, _wmaTag.AcoustId, _m4ATag.AcoustId, WaveTag.AcoustId);

   public string AccurateRipId => WeigthenedString(_id3V2Tag.AccurateRipId, _apev2Tag.AccurateRipId, _vorbisTag.AccurateRipId, _oggTag.AccurateRipId, _wmaTag.AccurateRipId, _m4ATag.AccurateRipId, WaveTag.AccurateRipId);

   public string DiscogsReleaseId => WeigthenedString(_id3V2Tag.DiscogsReleaseId, _apev2Tag.DiscogsReleaseId, _vorbisTag.DiscogsReleaseId, _oggTag.DiscogsReleaseId, _wmaTag.DiscogsReleaseId, _m4ATag.DiscogsReleaseId, WaveTag.DiscogsReleaseId);

   public string DiscogsArtistId => WeigthenedString(_id3V2Tag.DiscogsArtistId, _apev2Tag.DiscogsArtistId, _vorbisTag.DiscogsArtistId, _oggTag.DiscogsArtistId, _wmaTag.DiscogsArtistId, _m4ATag.DiscogsArtistId, WaveTag.DiscogsArtistId);

   public string CdSubtitle => WeigthenedString(_id3V2Tag.CdSubtitle, _apev2Tag.CdSubtitle, _vorbisTag.CdSubtitle, _oggTag.CdSubtitle, _wmaTag.CdSubtitle, _m4ATag.CdSubtitle, WaveTag.CdSubtitle);

   /// <summary>
   /// Ignores the active type and returns the first positive value in the fixed order ID3v2, APEv2,
   /// Vorbis, Ogg, WMA, M4A, Wave. Zero and negative values count as absent, so a negative
   /// temperature is never returned.
   /// </summary>
   public float Temperature
   {
      get
      {
         float[] vals = [_id3V2Tag.Temperature, _apev2Tag.Temperature, _vorbisTag.Temperature, _oggTag.Temperature, _wmaTag.Temperature, _m4ATag.Temperature, WaveTag.Temperature];
         foreach (var val in vals)
         {
             if (val > 0.0)
             {
                 return val;
             }
         }

         return 0;
      }
   }

   /// <summary>
   /// A new weighted list is built on every access, so callers that read it repeatedly should keep
   /// a local copy.
   /// </summary>
   public List<ImPictureFrame>? Pictures => WeigthenedPics(_id3V2Tag.Pictures, _apev2Tag.Pictures, _vorbisTag.Pictures, _oggTag.Pictures, _wmaTag.Pictures, _m4ATag.Pictures, WaveTag.Pictures);

   /// <summary>
   /// Taken only from ID3v2 and cast to int; with no ID3v2 tag the result is 0.
   /// </summary>
   public int PlayCounter => !_id3V2Tag.Exists ? 0 : (int)_id3V2Tag.PlayCounter;
   #endregion

   #region#####Setter properties
   /// <summary>
   /// Every Set method from here on writes only to the ID3v2 cache, regardless of file type.
   /// Changes reach the audio file only through WriteTagsToFile or the cache save methods.
   /// </summary>
   public void SetArtist(string artist) => _id3V2Tag.SetArtist(artist);

   public void SetTitle(string title) => _id3V2Tag.SetTitle(title);

   public void SetAlbum(string album) => _id3V2Tag.SetAlbum(album);

   public void SetComment(string comment) => _id3V2Tag.SetComment(comment);

   public void SetGenre(string genre) => _id3V2Tag.SetGenre(genre);

   public void SetIsrc(string isrc) => _id3V2Tag.SetIsrc(isrc);

   public void SetLyrics(string lyrics) => _id3V2Tag.SetLyrics(lyrics);

   public void SetSubtitle(string subtitle) => _id3V2Tag.SetSubtitle(subtitle);

   public void SetAlbumArtist(string albumArtist) => _id3V2Tag.SetAlbumArtist(albumArtist);

   public void SetRemix(string remix) => _id3V2Tag.SetRemix(remix);

   public void SetArtistSortOrder(string artistSortOrder) => _id3V2Tag.SetArtistSortOrder(artistSortOrder);

   public void SetAlbumSortOrder(string albumSortOrder) => _id3V2Tag.SetAlbumSortOrder(albumSortOrder);

   public void SetTitleSortOrder(string titleSortOrder) => _id3V2Tag.SetTitleSortOrder(titleSortOrder);

   public void SetBandOrchestra(string bandOrchestra) => _id3V2Tag.SetBandOrchestra(bandOrchestra);

   public void SetBiography(string biography) => _id3V2Tag.SetBiography(biography);

   public void SetBpm(string bpm) => _id3V2Tag.SetBpm(bpm);

   public void SetComposer(string composer) => _id3V2Tag.SetComposer(composer);

   public void SetConductor(string conductor) => _id3V2Tag.SetConductor(conductor);

   public void SetCopyright(string copyright) => _id3V2Tag.SetCopyright(copyright);

   public void SetEncodedBy(string encodedBy) => _id3V2Tag.SetEncodedBy(encodedBy);

   public void SetLyricist(string lyricist) => _id3V2Tag.SetLyricist(lyricist);

   public void SetMood(string mood) => _id3V2Tag.SetMood(mood);

   public void SetOriginalFilename(string originalFilename) => _id3V2Tag.SetOriginalFilename(originalFilename);

   public void SetPreference(string preference) => _id3V2Tag.SetPreference(preference);

   public void SetPublisher(string publisher) => _id3V2Tag.SetPublisher(publisher);

   public void SetSituation(string situation) => _id3V2Tag.SetSituation(situation);

   public void SetStudio(string studio) => _id3V2Tag.SetStudio(studio);

   public void SetTempo(string tempo) => _id3V2Tag.SetTempo(tempo);

   public void SetOriginalTitle(string originalTitle) => _id3V2Tag.SetOriginalTitle(originalTitle);

   public void SetOriginalArtist(string originalArtist) => _id3V2Tag.SetOriginalArtist(originalArtist);

   public void SetArtistUrl(string artistUrl) => _id3V2Tag.SetArtistUrl(artistUrl);

   public void SetAudioFileUrl(string audioFileUrl) => _id3V2Tag.SetAudioFileUrl(audioFileUrl);

   public void SetOriginalLyricist(string originalLyricist) => _id3V2Tag.SetOriginalLyricist(originalLyricist);

   public void SetLanguage(string language) => _id3V2Tag.SetLanguage(language);

   public void SetPartOfSeries(string partOfSeries) => _id3V2Tag.SetPartOfSeries(partOfSeries);

   public void SetSubtracks(string subtracks) => _id3V2Tag.SetSubtracks(subtracks);

   public void SetTrack(ImTrackNumber track) => _id3V2Tag.SetTrack(track);

   public void SetCd(ImTrackNumber cd) => _id3V2Tag.SetCd(cd);

   public void SetRating(int rating) => _id3V2Tag.SetRating(rating);

   public void SetRating(IEnumerable<IId3V2POPMFrame> ratings) => _id3V2Tag.SetRating(ratings);

   public void SetObscure(int obscure) => _id3V2Tag.SetObscure(obscure);

   public void SetReleaseType(ReleaseTypes releaseType) => _id3V2Tag.SetReleaseType(releaseType);

   public void SetQuality(TrackQuality quality) => _id3V2Tag.SetQuality(quality);

   public void SetAlbumSubtitle(string albumSubtitle) => _id3V2Tag.SetAlbumSubtitle(albumSubtitle);

   public void SetMedia(string media) => _id3V2Tag.SetMedia(media);

   public void SetSoftwareSettings(string softwareSettings) => _id3V2Tag.SetSoftwareSettings(softwareSettings);

   public void SetAlbumArtistSortOrder(string albumArtistSortOrder) => _id3V2Tag.SetAlbumArtistSortOrder(albumArtistSortOrder);

   public void SetCustomTagField1(string customTagField1) => _id3V2Tag.SetCustomTagField1(customTagField1);

   public void SetCustomTagField2(string customTagField2) => _id3V2Tag.SetCustomTagField2(customTagField2);

   public void SetCustomTagField3(string customTagField3) => _id3V2Tag.SetCustomTagField3(customTagField3);

   public void SetCustomTagField4(string customTagField4) => _id3V2Tag.SetCustomTagField4(customTagField4);

   public void SetCustomTagField5(string customTagField5) => _id3V2Tag.SetCustomTagField5(customTagField5);

   public void SetCustomTagField6(string customTagField6) => _id3V2Tag.SetCustomTagField6(customTagField6);

   public void SetCustomTagField7(string customTagField7) => _id3V2Tag.SetCustomTagField7(customTagField7);

   public void SetCustomTagField8(string customTagField8) => _id3V2Tag.SetCustomTagField8(customTagField8);

   public void SetCustomTagField9(string customTagField9) => _id3V2Tag.SetCustomTagField9(customTagField9);

   public void SetCustomTagField10(string customTagField10) => _id3V2Tag.SetCustomTagField10(customTagField10);

   public void SetInitialKey(string initialKey) => _id3V2Tag.SetInitialKey(initialKey);

   public void SetAlbumversion(string albumversion) => _id3V2Tag.SetAlbumversion(albumversion);

   public void SetContentGroupDescription(string contentGroupDescription) => _id3V2Tag.SetContentGroupDescription(contentGroupDescription);

   public void SetCommercialUrl(string commercialUrl) => _id3V2Tag.SetCommercialUrl(commercialUrl);

   public void SetRadioStationUrl(string radioStationUrl) => _id3V2Tag.SetRadioStationUrl(radioStationUrl);

   public void SetPublisherUrl(string publisherUrl) => _id3V2Tag.SetPublisherUrl(publisherUrl);

   public void SetInvolvedPeoples(string involvedPeoples) => _id3V2Tag.SetInvolvedPeoples(involvedPeoples);

   public void SetMusicianCreditsList(string musicianCreditsList) => _id3V2Tag.SetMusicianCreditsList(musicianCreditsList);

   public void SetOwner(string owner) => _id3V2Tag.SetOwner(owner);

   public void SetProducedNotice(string producedNotice) => _id3V2Tag.SetProducedNotice(producedNotice);

   public void SetCatalogNumber(string catalogNumber) => _id3V2Tag.SetCatalogNumber(catalogNumber);

   public void SetMultipleArtists(string multipleArtists) => _id3V2Tag.SetMultipleArtists(multipleArtists);

   public void SetOriginalRecordingDate(ImDate originalRecordingDate) => _id3V2Tag.SetOriginalRecordingDate(originalRecordingDate);

   public void SetRecordingDate(ImDate recordingDate) => _id3V2Tag.SetRecordingDate(recordingDate);

   public void SetTaggingTime(ImDate taggingTime) => _id3V2Tag.SetTaggingTime(taggingTime);

   public void SetReleaseDate(ImDate releaseDate) => _id3V2Tag.SetReleaseDate(releaseDate);

   public void SetPuid(string puid) => _id3V2Tag.SetPuid(puid);

   public void SetMusicBrainzArtistId(string musicBrainzArtistId) => _id3V2Tag.SetMusicBrainzArtistId(musicBrainzArtistId);

   public void SetMusicBrainzAlbumId(string musicBrainzAlbumId) => _id3V2Tag.SetMusicBrainzAlbumId(musicBrainzAlbumId);

   public void SetMusicBrainzRecordingId(string musicBrainzRecordingId) => _id3V2Tag.SetMusicBrainzRecordingId(musicBrainzRecordingId);

   public void SetDiscogsReleaseId(string id) => _id3V2Tag.SetDiscogsReleaseId(id);

   public void SetDiscogsArtistId(string id) => _id3V2Tag.SetDiscogsArtistId(id);

   public void SetAcoustIdFingerprint(string acoustIdFingerprint) => _id3V2Tag.SetAcoustIdFingerprint(acoustIdFingerprint);

   public void SetAcoustId(string acoustId) => _id3V2Tag.SetAcoustId(acoustId);

   public void SetAccurateRipId(string accurateRipId) => _id3V2Tag.SetAccurateRipId(accurateRipId);

   public void SetCdSubtitle(string id) => _id3V2Tag.SetCdSubtitle(id);

   public void SetTemperature(float temperature) => _id3V2Tag.SetTemperature(temperature);

   public void SetPictures(List<ImPictureFrame> pictures) => _id3V2Tag.SetPictures(pictures);

   /// <summary>
   /// Unlike the other setters, this one does nothing when no ID3v2 tag exists.
   /// </summary>
   public void SetPlayCounter(int value)
   {
      if (_id3V2Tag.Exists)
      {
         _id3V2Tag.SetPlayCounter(value);
      }
   }
   #endregion
}
