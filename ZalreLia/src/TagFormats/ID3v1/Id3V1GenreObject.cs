/*
 * Maps between genre names and one-byte genre codes using a fixed table of 148 names, built once
 * per instance. The constructor fills the table by position, so a name's index is its code. Genre
 * reads a code directly, ITunesGenre reads it with a one-based offset, and Index looks a name up
 * the other way. Codes past the table return an empty string, and names that are not found return
 * 255.
 */
using System.Runtime.InteropServices;

namespace ZalreLia.TagFormats.ID3v1
{
    public class Id3V1GenreObject
    {
        /// <summary>
        /// Holds the 148 names in code order and is not changed after the constructor, so every
        /// code keeps pointing at the same name.
        /// </summary>
        private readonly List<string> _genreList;

        public Id3V1GenreObject()
        {
            // The capacity and SetCount both use 148, so the list already has 148 null slots
            // before any name is written, which lets the span below be indexed directly. This
            // count must match the number of assignments that follow: a missing one leaves a null
            // slot, and an extra one throws.
            List<string> genres = new List<string>(148);
            CollectionsMarshal.SetCount(genres, 148);
            // The span writes straight into the list's backing array, and it stays valid because
            // the list is not resized while the span is in use.
            Span<string> list = CollectionsMarshal.AsSpan(genres);
            int i = 0;
            // Each entry's position is its code: Blues is 0 and the last entry, Synthpop, is 147.
            list[i++] = "Blues";
            list[i++] = "Classic Rock";
            list[i++] = "Country";
            list[i++] = "Dance";
            list[i++] = "Disco";
            list[i++] = "Funk";
            list[i++] = "Grunge";
            list[i++] = "Hip-Hop";
            list[i++] = "Jazz";
            list[i++] = "Metal";
            list[i++] = "New Age";
            list[i++] = "Oldies";
            list[i++] = "Other";
            list[i++] = "Pop";
            list[i++] = "R&B";
            list[i++] = "Rap";
            list[i++] = "Reggae";
            list[i++] = "Rock";
            list[i++] = "Techno";
            list[i++] = "Industrial";
            list[i++] = "Alternative";
            list[i++] = "Ska";
            list[i++] = "Death Metal";
            list[i++] = "Pranks";
            list[i++] = "Soundtrack";
            list[i++] = "Euro-Techno";
            list[i++] = "Ambient";
            list[i++] = "Trip-Hop";
            list[i++] = "Vocal";
            list[i++] = "Jazz+Funk";
            list[i++] = "Fusion";
            list[i++] = "Trance";
            list[i++] = "Classical";
            list[i++] = "Instrumental";
            list[i++] = "Acid";
            list[i++] = "House";
            list[i++] = "Game";
            list[i++] = "Sound Clip";
            list[i++] = "Gospel";
            list[i++] = "Noise";
            list[i++] = "Alt. Rock";
            list[i++] = "Bass";
            list[i++] = "Soul";
            list[i++] = "Punk";
            list[i++] = "Space";
            list[i++] = "Meditative";
            list[i++] = "Instrumental Pop";
            list[i++] = "Instrumental Rock";
            list[i++] = "Ethnic";
            list[i++] = "Gothic";
            list[i++] = "Darkwave";
            list[i++] = "Techno-Industrial";
            list[i++] = "Electronic";
            list[i++] = "Pop-Folk";
            list[i++] = "Eurodance";
            list[i++] = "Dream";
            list[i++] = "Southern Rock";
            list[i++] = "Comedy";
            list[i++] = "Cult";
            list[i++] = "Gangsta";
            list[i++] = "Top 40";
            list[i++] = "Christian Rap";
            list[i++] = "Pop/Funk";
            list[i++] = "Jungle";
            list[i++] = "Native American";
            list[i++] = "Cabaret";
            list[i++] = "New Wave";
            list[i++] = "Psychedelic";
            list[i++] = "Rave";
            list[i++] = "Showtunes";
            list[i++] = "Trailer";
            list[i++] = "Lo-Fi";
            list[i++] = "Tribal";
            list[i++] = "Acid Punk";
            list[i++] = "Acid Jazz";
            list[i++] = "Polka";
            list[i++] = "Retro";
            list[i++] = "Musical";
            list[i++] = "Rock & Roll";
            list[i++] = "Hard Rock";
            list[i++] = "Folk";
            list[i++] = "Folk/Rock";
            list[i++] = "National Folk";
            list[i++] = "Swing";
            list[i++] = "Fast-Fusion";
            list[i++] = "Bebop";
            list[i++] = "Latin";
            list[i++] = "Revival";
            list[i++] = "Celtic";
            list[i++] = "Bluegrass";
            list[i++] = "Avantgarde";
            list[i++] = "Gothic Rock";
            list[i++] = "Progressive Rock";
            list[i++] = "Psychedelic Rock";
            list[i++] = "Symphonic Rock";
            list[i++] = "Slow Rock";
            list[i++] = "Big Band";
            list[i++] = "Chorus";
            list[i++] = "Easy Listening";
            list[i++] = "Acoustic";
            list[i++] = "Humour";
            list[i++] = "Speech";
            list[i++] = "Chanson";
            list[i++] = "Opera";
            list[i++] = "Chamber Music";
            list[i++] = "Sonata";
            list[i++] = "Symphony";
            list[i++] = "Booty Bass";
            list[i++] = "Primus";
            list[i++] = "Porn Groove";
            list[i++] = "Satire";
            list[i++] = "Slow Jam";
            list[i++] = "Club";
            list[i++] = "Tango";
            list[i++] = "Samba";
            list[i++] = "Folklore";
            list[i++] = "Ballad";
            list[i++] = "Power Ballad";
            list[i++] = "Rythmic Soul";
            list[i++] = "Freestyle";
            list[i++] = "Duet";
            list[i++] = "Punk Rock";
            list[i++] = "Drum Solo";
            list[i++] = "Acapella";
            list[i++] = "Euro-House";
            list[i++] = "Dance Hall";
            list[i++] = "Goa";
            list[i++] = "Drum & Bass";
            list[i++] = "Club-House";
            list[i++] = "Hardcore";
            list[i++] = "Terror";
            list[i++] = "Indie";
            list[i++] = "Brit Pop";
            list[i++] = "General punk";
            list[i++] = "Polsk punk";
            list[i++] = "Beat";
            list[i++] = "Christian Gangsta Rap";
            list[i++] = "Heavy Metal";
            list[i++] = "Black Metal";
            list[i++] = "Crossover";
            list[i++] = "Contemporary Christian";
            list[i++] = "Christian Rock";
            list[i++] = "Merengue";
            list[i++] = "Salsa";
            list[i++] = "Thrash Metal";
            list[i++] = "Anime";
            list[i++] = "JPop";
            list[i++] = "Synthpop";
            _genreList = genres;
        }

        /// <summary>
        /// Reads the table directly with a zero-based code.
        /// </summary>
        public string Genre(byte index)
        {
            // Codes 148 through 255 fall past the table, so 147 gives "Synthpop" and 148 gives "".
            if (index >= _genreList.Count)
            {
                return string.Empty;
            }

            return _genreList[index];
        }

        /// <summary>
        /// Traced examples: 1 becomes index 0, which is Blues; 0 becomes -1, which is clamped to 0
        /// and is also Blues; 148 becomes 147, which is Synthpop; 149 becomes 148, which returns an
        /// empty string.
        /// </summary>
        public string ITunesGenre(byte genre)
        {
            // iTunes version is offset by one
            int index = genre - 1;
            // ensure 0 bottom (prevents negative/int array bounds)
            if (index < 0)
            {
                index = 0;
            }

            // check if element is present
            if (index >= _genreList.Count)
            {
                return string.Empty;
            }

            // return genre
            return _genreList[index];
        }

        /// <summary>
        /// Matching uses List.IndexOf, which needs an exact, case-sensitive name.
        /// </summary>
        public byte Index(string genre)
        {
            if (string.IsNullOrEmpty(genre))
            {
                // A name that is not in the table also ends up as 255, because IndexOf returns -1
                // and the cast to byte below turns -1 into 255 in C#'s default unchecked context.
                return 255;
            }

            return (byte)_genreList.IndexOf(genre);
        }
    }
}
