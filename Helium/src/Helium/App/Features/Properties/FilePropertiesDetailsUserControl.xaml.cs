/*
 * Builds one flat list of key/value rows describing an audio file and binds it to a list box. The
 * list starts with general audio properties, then adds, for each tag format the file reports, a
 * section heading row followed by that tag's frames. A context menu handler copies the selected
 * non-heading row to the clipboard on a separate STA thread.
 */
using HeliumConverter64.Helpers;
using ZalreLia;
using ZalreLia.Abstractions.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Features.Properties;

public partial class FilePropertiesDetailsUserControl : UserControl
{
    public FilePropertiesDetailsUserControl()
    {
        InitializeComponent();
    }

    public void SetProps(IMAudioFile af)
    {
        var props = af.GetAudioProperties;

        // A bit depth of 0 or less is shown as "-".
        var bitsPerSample = props.BitsPerSample > 0 ? props.BitsPerSample.ToString() : "-";
        // Rows passed true as third argument carry an empty value and act as section titles; list
        // order is display order.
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

        // Each tag flag is checked in a fixed order, and every present format appends its heading
        // and all its frames.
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
            // Vorbis frames come from VorbisTag when it exists, otherwise from OggTag.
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
            // WAVE heading frames and any frame keyed "data" (case-insensitive) are left out.
            attrs.AddRange(af.WaveTag.Frames.Where(x => !x.IsHeader && !x.Key.Equals("data", System.StringComparison.CurrentCultureIgnoreCase)).ToList());
        }

        if (af.GetTags().M4A)
        {
            attrs.Add(new PlainTagFrame("M4A", string.Empty, true));
            attrs.AddRange(af.M4ATag.Frames);
        }

        AttributesListBox.ItemsSource = attrs;
    }

    /// <summary>
    /// The duration is truncated, not rounded, before formatting, so 215.9 becomes 215.
    /// </summary>
    private static string InternalFormatTime(double time) => GeneralAppHelpers.FormatTime((long)time);

    private void RadMenuItem_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        // SelectedItem is null when nothing is selected, which the check below handles.
        var selectedFrame = (PlainTagFrame)AttributesListBox.SelectedItem;

        if (selectedFrame == null)
        {
            return;
        }

        // Section heading rows have nothing to copy.
        if (selectedFrame.IsHeader)
        {
            return;
        }

        // The copied text is key and value joined by a comma, for example "TIT2, Intro".
        var data = $"{selectedFrame.Key}, {selectedFrame.Value}";
        // The clipboard requires an STA thread, so the copy runs on a new STA thread and Join
        // blocks until it finishes.
        var clipThread = new Thread(() => Clipboard.SetText(data));
        clipThread.SetApartmentState(ApartmentState.STA);
        clipThread.Start();
        clipThread.Join();
    }
}
