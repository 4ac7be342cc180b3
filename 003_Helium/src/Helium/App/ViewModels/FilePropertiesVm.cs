using System;
using System.Collections.Generic;
using System.Linq;
using Exceptionless;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Helpers;
using Telerik.Windows.Controls;
using ZalreLia;
using ZalreLia.Abstractions.Models;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// View model for the file properties view; setters notify bindings through Telerik's
    /// ViewModelBase.
    /// </summary>
    public class FilePropertiesVm : ViewModelBase
    {
        public Action UpdateCallback { get; set; }

        public FilePropertiesVm()
        {
        }

        /// <summary>
        /// Fills Frames for one file: its audio properties, then the frames of each tag it holds,
        /// every block led by a header frame.
        /// </summary>
        public void SetProps(IMAudioFile af)
        {
            var props = af.GetAudioProperties;

            var bitsPerSample = props.BitsPerSample > 0 ? props.BitsPerSample.ToString() : "-";
            var attrs = new List<PlainTagFrame>
            {
                new(TranslationHelper.GetString("AudioProperties"), string.Empty, true),
                new(TranslationHelper.GetString("FileType"), props.Filetype),
                new(TranslationHelper.GetString("Profile"), props.ProfileName),
                new(TranslationHelper.GetString("Version"), props.Version),
                new(TranslationHelper.GetString("Bitrate"), $"{props.Bitrate} kbps"),
                new(TranslationHelper.GetString("BitsPerSample"), bitsPerSample),
                new(TranslationHelper.GetString("SongLength"), InternalFormatTime(props.Duration)),
                new(TranslationHelper.GetString("FileSize"), $"{props.FileSize} bytes"),
                new(TranslationHelper.GetString("FileTime"), System.DateTime.FromFileTime(props.Filetime).ToString(System.Globalization.CultureInfo.CurrentCulture)),
                new(TranslationHelper.GetString("VBR"), $"{props.IsVbr}"),
                new(TranslationHelper.GetString("SampleRate"), $"{props.SampleRate} Hz")
            };

            if (af.GetTags().Id3V2)
            {
                attrs.Add(new PlainTagFrame($"ID3 v2.{af.Id3V2Tag.Version}", string.Empty, true));
                attrs.AddRange(af.Id3V2Tag.Frames);
            }

            if (af.GetTags().Id3V1)
            {
                attrs.Add(new PlainTagFrame($"ID3 v{af.Id3V1Tag.Version}", string.Empty, true));
                attrs.AddRange(af.Id3V1Tag.Frames);
            }

            if (af.GetTags().Vorbis)
            {
                attrs.Add(new PlainTagFrame("Vorbis", string.Empty, true));
                attrs.AddRange(af.VorbisTag.Exists ? af.VorbisTag.Frames : af.OggTag.Frames);
            }

            if (af.GetTags().ApeV2)
            {
                attrs.Add(new PlainTagFrame("Ape v2", string.Empty, true));
                attrs.AddRange(af.APEv2Tag.Frames);
            }

            if (af.GetTags().Lyrics3V2)
            {
                attrs.Add(new PlainTagFrame("Lyrics 3v2", string.Empty, true));
                attrs.AddRange(af.Lyrics3Tag.Frames);
            }

            if (af.GetTags().WMA)
            {
                attrs.Add(new PlainTagFrame("WMA", string.Empty, true));
                attrs.AddRange(af.WmaTag.Frames);
            }

            if (af.GetTags().Wave)
            {
                attrs.Add(new PlainTagFrame("WAVE", string.Empty, true));
                var toAdd = af.WaveTag.Frames.Where(x => !x.IsHeader && !x.Key.Equals("data", System.StringComparison.CurrentCultureIgnoreCase)).ToList();
                attrs.AddRange(toAdd);
            }

            if (af.GetTags().M4A)
            {
                attrs.Add(new PlainTagFrame("M4A", string.Empty, true));
                attrs.AddRange(af.M4ATag.Frames);
            }

            Frames = attrs;
        }

        private static string InternalFormatTime(double time) => GeneralAppHelpers.FormatTime((long)time);

        private List<PlainTagFrame> _frames;
        /// <summary>
        /// The frames the details panel lists.
        /// </summary>
        public List<PlainTagFrame> Frames
        {
            get => _frames;
            set
            {
                _frames = value;
                OnPropertyChanged(() => Frames);
            }
        }

        public void PopulateVolumes(int detailId)
        {
        }

        private bool _hasPlaylists;
        public bool HasPlaylists
        {
            get { return _hasPlaylists; }
            // Notifies on every set, even when the value is unchanged.
            set
            {
                _hasPlaylists = value;
                OnPropertyChanged(() => HasPlaylists);
            }
        }

        private string _containedVolumes;
        public string ContainedVolumes
        {
            get => _containedVolumes;
            set
            {
                _containedVolumes = value;
                OnPropertyChanged(() => ContainedVolumes);
            }
        }

        /// <summary>
        /// Raises no change notification, so bindings do not see updates.
        /// </summary>
        public int ActiveDetailId { get; set; }
    }
}
