/*
 * Picks one value for a tag field from several candidates, one per tag source, based on the audio
 * file type and a flag that decides whether APE outranks ID3v2. The methods take the sources in
 * the same parameter order and walk a fixed fallback chain for each file type, stopping at the
 * first value that counts as present. They differ in the value type and in what counts as missing:
 * a blank string after trimming, a non-positive or a negative int, an ImDate whose IsEmpty is
 * true, or a null or empty picture list. No fields are involved, so calls are independent and may
 * come in any order.
 */
using System.Collections.Generic;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.Helpers
{
    /// <summary>
    /// Holds only static methods and no fields; every result depends solely on the arguments passed
    /// in.
    /// </summary>
    public class ValviDexFieldHelper
    {
        #region BasicMethods

        /// <summary>
        /// Forwards with lyrics3 and id3V1 set to empty, so fallback steps to those two sources
        /// yield nothing. Ogg, Flac, MonkeysAudio and Wma then return an empty string whenever
        /// their primary source is blank, and the Lyrics3 file type always returns an empty string.
        /// </summary>
        public static string WeigthenedString(AudioFileTypes fileType, bool giveApePriority, string id3V2, string ape, string vorbis,
                                              string ogg, string wma, string m4A, string wav)
        {
            return WeigthenedStringExtended(fileType, giveApePriority, id3V2, ape, vorbis, ogg, wma, m4A, wav, "", "");
        }

        /// <summary>
        /// Returns the first non-blank source in the chain for fileType, with trailing spaces and
        /// NULs removed and any remaining NULs turned into spaces; unhandled file types return an
        /// empty string. The id3V2 and wma arguments are read through null-conditional access, so a
        /// null there just counts as blank.
        /// </summary>
        public static string WeigthenedStringExtended(AudioFileTypes fileType, bool giveApePriority, string id3V2, string ape, string vorbis,
                                              string ogg, string wma, string m4A, string wav, string lyrics3 = "", string id3V1 = "")
        {
            // Trailing spaces and NUL padding both count as blank, so a field made only of
            // padding, such as "\0\0  ", trims to empty and triggers the next fallback.
            char[] separator = [' ', '\0'];
            string result;
            switch (fileType)
            {
                case AudioFileTypes.Wav:
                    // For Wav and M4A, NULs are replaced before trimming, so "A\0B\0" becomes "A B
                    // " and then "A B"; these types have no fallback source.
                    result = wav.Replace('\0', ' ').TrimEnd(separator);
                    break;
                case AudioFileTypes.M4A:
                    result = m4A.Replace('\0', ' ').TrimEnd(separator);
                    break;
                case AudioFileTypes.Ogg:
                    // Trimming comes first so that a padded but empty Ogg value falls back to
                    // id3V1; the NUL replacement then applies to whichever value won. Example:
                    // "A\0B\0" trims to "A\0B" and is returned as "A B".
                    result = ogg.TrimEnd(separator);
                    if (string.IsNullOrEmpty(result))
                    {
                        result = id3V1.TrimEnd(separator);
                    }
                    result = result.Replace('\0', ' ');
                    break;
                case AudioFileTypes.Flac:
                    result = vorbis.TrimEnd(separator);
                    if (string.IsNullOrEmpty(result))
                    {
                        result = id3V1.TrimEnd(separator);
                    }
                    result = result.Replace('\0', ' ');
                    break;
                // The Lyrics3 file type reads only the lyrics3 argument, with no fallback.
                case AudioFileTypes.Lyrics3:
                    result = lyrics3.Replace('\0', ' ').TrimEnd(separator);
                    break;
                // Same chain as the six file types below, extended with vorbis and then m4A:
                // preferred one of ape and id3V2, the other one, lyrics3, id3V1, vorbis, m4A.
                case AudioFileTypes.VorbisComments:
                    if (giveApePriority)
                    {
                        result = ape.TrimEnd(separator);
                        if (string.IsNullOrEmpty(result))
                        {
                            // When id3V2 is null the result becomes null, which the IsNullOrEmpty
                            // checks below treat like a blank value.
                            result = id3V2?.TrimEnd(separator);
                        }
                    }
                    else
                    {
                        // The ?? keeps result non-null when id3V2 is null, so the ape check below
                        // sees an empty string.
                        result = id3V2?.TrimEnd(separator) ?? string.Empty;
                        if (string.IsNullOrEmpty(result))
                        {
                            result = ape.TrimEnd(separator);
                        }
                    }
                    if (string.IsNullOrEmpty(result))
                    {
                        result = lyrics3.TrimEnd(separator);
                    }
                    if (string.IsNullOrEmpty(result))
                    {
                        result = id3V1.TrimEnd(separator);
                    }
                    if (string.IsNullOrEmpty(result))
                    {
                        result = vorbis.TrimEnd(separator);
                    }

                    if (string.IsNullOrEmpty(result))
                    {
                        result = m4A.TrimEnd(separator);
                    }
                    // Interior NULs survive TrimEnd, so they are replaced only here, once the
                    // winning source is known.
                    result = result.Replace('\0', ' ');
                    break;
                // These six types share one chain: the preferred one of ape and id3V2, then the
                // other, then lyrics3, then id3V1. Example with giveApePriority false, id3V2 "  "
                // and ape "Title": id3V2 trims to empty, so "Title" is returned.
                case AudioFileTypes.Mp3:
                case AudioFileTypes.DSDIFF:
                case AudioFileTypes.DSF:
                case AudioFileTypes.APE:
                case AudioFileTypes.MusePack:
                case AudioFileTypes.WavPack:
                    if (giveApePriority)
                    {
                        result = ape.TrimEnd(separator);
                        if (string.IsNullOrEmpty(result))
                        {
                            result = id3V2?.TrimEnd(separator);
                        }
                    }
                    else
                    {
                        result = id3V2?.TrimEnd(separator) ?? string.Empty;
                        if (string.IsNullOrEmpty(result))
                        {
                            result = ape.TrimEnd(separator);
                        }
                    }
                    if (string.IsNullOrEmpty(result))
                    {
                        result = lyrics3.TrimEnd(separator);
                    }
                    if (string.IsNullOrEmpty(result))
                    {
                        result = id3V1.TrimEnd(separator);
                    }
                    result = result.Replace('\0', ' ');
                    break;
                // MonkeysAudio consults only ape and then id3V1, ignoring giveApePriority, id3V2
                // and lyrics3.
                case AudioFileTypes.MonkeysAudio:
                    result = ape.TrimEnd(separator);
                    if (string.IsNullOrEmpty(result))
                    {
                        result = id3V1.TrimEnd(separator);
                    }
                    result = result.Replace('\0', ' ');
                    break;
                case AudioFileTypes.Wma:
                    // A null wma yields a null result, which counts as missing, so id3V1 is used
                    // instead.
                    result = wma?.TrimEnd(separator);
                    if (string.IsNullOrEmpty(result))
                    {
                        result = id3V1.TrimEnd(separator);
                    }
                    result = result.Replace('\0', ' ');
                    break;
                // Unhandled file types return directly and skip the NUL replacement below.
                default:
                    return string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Integer form of the same chains, with the same file-type cases and order, where a value
        /// of zero or below counts as missing. If every source in a chain is missing, the value of
        /// the last source tried is returned unchanged, so the result can be 0 or negative.
        /// Unhandled file types return -1. Example for Mp3 with giveApePriority false, id3V2 0 and
        /// ape 7: the result is 7.
        /// </summary>
        public static int WeigthenedInt(AudioFileTypes fileType, bool giveApePriority, int id3V2, int ape, int vorbis,
                                              int ogg, int wma, int m4A, int wav, int lyrics3, int id3V1)
        {
            int result;
            switch (fileType)
            {
                case AudioFileTypes.Wav:
                    result = wav;
                    break;
                case AudioFileTypes.M4A:
                    result = m4A;
                    break;
                case AudioFileTypes.Ogg:
                    result = ogg;
                    // Zero counts as absent here, so an Ogg value of 0 is replaced by id3V1 even
                    // when id3V1 is itself 0 or negative.
                    if (result <= 0)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.Flac:
                    result = vorbis;
                    if (result <= 0)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.Lyrics3:
                    result = lyrics3;
                    break;
                // The order is the preferred one of ape and id3V2, the other one, lyrics3, id3V1,
                // vorbis, m4A, and the first positive value wins. Example with giveApePriority
                // true, ape -1, id3V2 0 and lyrics3 3: the first two count as missing, so the
                // result is 3.
                case AudioFileTypes.VorbisComments:
                    if (giveApePriority)
                    {
                        result = ape;
                        if (result <= 0)
                        {
                            result = id3V2;
                        }
                    }
                    else
                    {
                        result = id3V2;
                        if (result <= 0)
                        {
                            result = ape;
                        }
                    }
                    if (result <= 0)
                    {
                        result = lyrics3;
                    }
                    if (result <= 0)
                    {
                        result = id3V1;
                    }
                    if (result <= 0)
                    {
                        result = vorbis;
                    }

                    if (result <= 0)
                    {
                        result = m4A;
                    }

                    break;
                case AudioFileTypes.Mp3:
                case AudioFileTypes.DSDIFF:
                case AudioFileTypes.DSF:
                case AudioFileTypes.APE:
                case AudioFileTypes.MusePack:
                case AudioFileTypes.WavPack:
                    if (giveApePriority)
                    {
                        result = ape;
                        if (result <= 0)
                        {
                            result = id3V2;
                        }
                    }
                    else
                    {
                        result = id3V2;
                        if (result <= 0)
                        {
                            result = ape;
                        }
                    }
                    if (result <= 0)
                    {
                        result = lyrics3;
                    }
                    if (result <= 0)
                    {
                        result = id3V1;
                    }
                    break;
                // MonkeysAudio skips id3V2 and lyrics3 entirely.
                case AudioFileTypes.MonkeysAudio:
                    result = ape;
                    if (result <= 0)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.Wma:
                    result = wma;
                    if (result <= 0)
                    {
                        result = id3V1;
                    }
                    break;
                default:
                    return -1;
            }
            return result;
        }

        /// <summary>
        /// Uses the same chains as WeigthenedInt, but only negative values count as missing, so 0
        /// is accepted as a real value. Example for Mp3 with giveApePriority false, id3V2 0 and ape
        /// 5: WeigthenedInt returns 5, while this method returns 0. Unhandled file types still
        /// return -1.
        /// </summary>
        public static int WeigthenedIntEx(AudioFileTypes fileType, bool giveApePriority, int id3V2, int ape, int vorbis,
                                              int ogg, int wma, int m4A, int wav, int lyrics3, int id3V1)
        {
            int result;
            switch (fileType)
            {
                case AudioFileTypes.Wav:
                    result = wav;
                    break;
                case AudioFileTypes.M4A:
                    result = m4A;
                    break;
                case AudioFileTypes.Ogg:
                    result = ogg;
                    // The test is strictly less than zero, so an Ogg value of 0 stands and id3V1
                    // is not consulted.
                    if (result < 0)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.Flac:
                    result = vorbis;
                    if (result < 0)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.Lyrics3:
                    result = lyrics3;
                    break;
                // Uses the same order as in WeigthenedInt. Example with giveApePriority true, ape
                // -1 and id3V2 0: the result is 0 at once, because 0 is not negative.
                case AudioFileTypes.VorbisComments:
                    if (giveApePriority)
                    {
                        result = ape;
                        if (result < 0)
                        {
                            result = id3V2;
                        }
                    }
                    else
                    {
                        result = id3V2;
                        if (result < 0)
                        {
                            result = ape;
                        }
                    }
                    if (result < 0)
                    {
                        result = lyrics3;
                    }
                    if (result < 0)
                    {
                        result = id3V1;
                    }
                    if (result < 0)
                    {
                        result = vorbis;
                    }

                    if (result < 0)
                    {
                        result = m4A;
                    }

                    break;
                case AudioFileTypes.Mp3:
                case AudioFileTypes.DSDIFF:
                case AudioFileTypes.DSF:
                case AudioFileTypes.APE:
                case AudioFileTypes.MusePack:
                case AudioFileTypes.WavPack:
                    if (giveApePriority)
                    {
                        result = ape;
                        if (result < 0)
                        {
                            result = id3V2;
                        }
                    }
                    else
                    {
                        result = id3V2;
                        if (result < 0)
                        {
                            result = ape;
                        }
                    }
                    if (result < 0)
                    {
                        result = lyrics3;
                    }
                    if (result < 0)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.MonkeysAudio:
                    result = ape;
                    if (result < 0)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.Wma:
                    result = wma;
                    if (result < 0)
                    {
                        result = id3V1;
                    }
                    break;
                default:
                    return -1;
            }
            return result;
        }

        /// <summary>
        /// Date form of the chains, where a candidate counts as missing when its IsEmpty is true.
        /// If every candidate in a chain is empty, the last one tried is returned. Unhandled file
        /// types get a newly constructed ImDate instead of one of the inputs.
        /// </summary>
        public static ImDate WeigthenedDate(AudioFileTypes fileType, bool giveApePriority, ImDate id3V2, ImDate ape, ImDate vorbis,
                                      ImDate ogg, ImDate wma, ImDate m4A, ImDate wav, ImDate lyrics3, ImDate id3V1)
        {
            ImDate result;
            switch (fileType)
            {
                case AudioFileTypes.Wav:
                    result = wav;
                    break;
                case AudioFileTypes.M4A:
                    result = m4A;
                    break;
                case AudioFileTypes.Ogg:
                    result = ogg;
                    // Only IsEmpty decides. Nothing is merged between sources; the first non-empty
                    // date is taken as a whole.
                    if (result.IsEmpty)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.Flac:
                    result = vorbis;
                    if (result.IsEmpty)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.Lyrics3:
                    result = lyrics3;
                    break;
                // The order is the preferred one of ape and id3V2, the other one, lyrics3, id3V1,
                // vorbis, m4A.
                case AudioFileTypes.VorbisComments:
                    if (giveApePriority)
                    {
                        result = ape;
                        if (result.IsEmpty)
                        {
                            result = id3V2;
                        }
                    }
                    else
                    {
                        result = id3V2;
                        if (result.IsEmpty)
                        {
                            result = ape;
                        }
                    }
                    if (result.IsEmpty)
                    {
                        result = lyrics3;
                    }
                    if (result.IsEmpty)
                    {
                        result = id3V1;
                    }
                    if (result.IsEmpty)
                    {
                        result = vorbis;
                    }

                    if (result.IsEmpty)
                    {
                        result = m4A;
                    }

                    break;
                case AudioFileTypes.Mp3:
                case AudioFileTypes.DSDIFF:
                case AudioFileTypes.DSF:
                case AudioFileTypes.APE:
                case AudioFileTypes.MusePack:
                case AudioFileTypes.WavPack:
                    if (giveApePriority)
                    {
                        result = ape;
                        if (result.IsEmpty)
                        {
                            result = id3V2;
                        }
                    }
                    else
                    {
                        result = id3V2;
                        if (result.IsEmpty)
                        {
                            result = ape;
                        }
                    }
                    if (result.IsEmpty)
                    {
                        result = lyrics3;
                    }
                    if (result.IsEmpty)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.MonkeysAudio:
                    result = ape;
                    if (result.IsEmpty)
                    {
                        result = id3V1;
                    }
                    break;
                case AudioFileTypes.Wma:
                    result = wma;
                    if (result.IsEmpty)
                    {
                        result = id3V1;
                    }
                    break;
                default:
                    return new ImDate();
            }
            return result;
        }

        /// <summary>
        /// Picture form, where a list counts as missing when it is null or has no items. Unlike the
        /// other methods it has no lyrics3 or id3V1 sources. It returns one of the caller's list
        /// references itself, and it returns null for file types it does not handle, Lyrics3 among
        /// them. Wav, M4A, Ogg, Flac, MonkeysAudio and Wma take their own list with no fallback, so
        /// the result may be null or empty.
        /// </summary>
        public static List<ImPictureFrame> WeigthenedPics(AudioFileTypes fileType, bool giveApePriority, List<ImPictureFrame> id3V2, List<ImPictureFrame> ape, List<ImPictureFrame> vorbis,
                                      List<ImPictureFrame> ogg, List<ImPictureFrame> wma, List<ImPictureFrame> m4A, List<ImPictureFrame> wav)
        {
            List<ImPictureFrame> result;
            switch (fileType)
            {
                case AudioFileTypes.Wav:
                    result = wav;
                    break;
                case AudioFileTypes.M4A:
                    result = m4A;
                    break;
                case AudioFileTypes.Ogg:
                    result = ogg;
                    break;
                case AudioFileTypes.Flac:
                    result = vorbis;
                    break;
                case AudioFileTypes.VorbisComments:
                    // For VorbisComments only the preferred one of ape and id3V2 is tried, not
                    // both; the fallbacks are vorbis and then m4A. Example with giveApePriority
                    // false, id3V2 empty, ape holding one picture, vorbis null and m4A holding
                    // two: the m4A list is returned and ape is never looked at.
                    result = giveApePriority ? ape : id3V2;
                    if (result == null || result.Count == 0)
                    {
                        result = vorbis;
                    }
                    if (result == null || result.Count == 0)
                    {
                        result = m4A;
                    }
                    break;
                // Here both ape and id3V2 are tried in priority order, and nothing else. If both
                // are null or empty, the second one tried is returned as it is.
                case AudioFileTypes.Mp3:
                case AudioFileTypes.DSDIFF:
                case AudioFileTypes.DSF:
                case AudioFileTypes.APE:
                case AudioFileTypes.MusePack:
                case AudioFileTypes.WavPack:
                    if (giveApePriority)
                    {
                        result = ape;
                        if (result == null || result.Count == 0)
                        {
                            result = id3V2;
                        }
                    }
                    else
                    {
                        result = id3V2;

                        if (result == null || result.Count == 0)
                        {
                            result = ape;
                        }
                    }

                    break;
                case AudioFileTypes.MonkeysAudio:
                    result = ape;
                    break;
                case AudioFileTypes.Wma:
                    result = wma;
                    break;
                default:
                    return null;
            }
            return result;
        }

        #endregion 
    }
}
