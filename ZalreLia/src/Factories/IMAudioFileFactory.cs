/*
 * Builds IMAudioFile objects that share the settings and custom field mapper given to the
 * constructor. Each one gets a fresh ID3v2 mode set with compatible mode, ID3v2.4 and Unicode
 * saving turned on. Create and CreateWithId3V2TagModes build identical objects with the logger.
 * Load passes no logger and loads the named file before returning it.
 */
using ZalreLia.Abstractions.Factories;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.Factories
{
    public class IMAudioFileFactory : IIMAudioFileFactory
    {
        private IIMTagSettings _valviDexSettings;
        private ICustomFieldMapper _customFieldMapper;
        private IValviDexLogger _tagLogger;

        public IMAudioFileFactory(IIMTagSettings valviDexSettings,
            ICustomFieldMapper customFieldMapper, IValviDexLogger tagLogger)
        {
            _valviDexSettings = valviDexSettings;
            _customFieldMapper = customFieldMapper;
            _tagLogger = tagLogger;
        }

        public IIMAudioFile Create()
        {
            return new IMAudioFile(TagModes, _valviDexSettings, _customFieldMapper, false, _tagLogger);
        }

        public IIMAudioFile Load(string filename)
        {
            IMAudioFile audioFile = new IMAudioFile(TagModes, _valviDexSettings, _customFieldMapper, false, null);
            audioFile.LoadFile(filename, false);
            return audioFile;
        }

        public bool SaveAlbumArtistCompatible => _valviDexSettings.SaveInCompatibleID3v2Mode;

        public IIMAudioFile CreateWithId3V2TagModes()
        {
            return new IMAudioFile(TagModes, _valviDexSettings, _customFieldMapper, false, _tagLogger);
        }

        /// <summary>
        /// A new object is built on each get, so a change made through one audio file's modes never
        /// reaches another.
        /// </summary>
        private static Id3V2TagModes TagModes
        {
            get
            {
                return new Id3V2TagModes()
                {
                    CompatibleMode = true,
                    SaveId3V24 = true,
                    SaveInUnicode = true
                };
            }
        }
    }
}
