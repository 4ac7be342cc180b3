/*
 * The file properties dialog's view models, filled from files made for the test the way the dialog
 * loads them: a tagged MP3 given a front cover through the tag library, a FLAC and a WAV with a
 * RIFF INFO list. The panels themselves are WPF and do not run here, nor does EditApicVm.Populate,
 * which reads each picture's pixel size through WPF; the picture is saved the way Populate saves it.
 */
using System.Text;
using Helium.App.Features.Editing;
using Helium.App.ViewModels;
using HeliumConverter64.Helpers;
using ZalreLia;
using ZalreLia.Abstractions.Types;

namespace HeliumConverter64.Tests;

public class FilePropertiesTests
{
    private static readonly byte[] Png = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, .. new byte[32]];

    private readonly string _folder = Directory.CreateDirectory(Path.Combine(TestSetup.Root, Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// Loads the file as the dialog does for each track it shows.
    /// </summary>
    private static IMAudioFile Load(string file)
    {
        var audio = GeneralAppHelpers.AudioFileFactory.GetInstance(false);
        audio.LoadFile(file, false);
        return audio;
    }

    /// <summary>
    /// The tagged MP3 of the test data with a PNG front cover written into its ID3v2 tag.
    /// </summary>
    private string Mp3WithCover()
    {
        var mp3 = Path.Combine(_folder, "cover.mp3");
        File.Copy(TestSetup.Data("one.mp3"), mp3);
        var audio = Load(mp3);
        var id32 = Path.Combine(_folder, "cache.id32");
        var id31 = Path.Combine(_folder, "cache.id31");
        audio.CopyActiveTagTypeToId3V2();
        audio.SetPictures([new ImPictureFrame { Data = Png, MIMEType = "image/png", PictureType = ImPictureTypes.FrontCover, Description = "Cover" }]);
        audio.SaveId3V2CacheAsFile(id32, false);
        audio.SaveId3V1CacheAsFile(id31);
        audio.WriteTagsToFile(mp3, id32, id31, string.Empty);
        return mp3;
    }

    /// <summary>
    /// One second of 16-bit mono PCM at 8000 Hz, followed by a LIST INFO chunk with a title and
    /// an artist.
    /// </summary>
    private string Wav()
    {
        // An INFO field holds its text with a NUL, padded to an even length.
        byte[] Field(string id, string text) => [.. Encoding.ASCII.GetBytes(id), .. BitConverter.GetBytes(text.Length + 1), .. Encoding.ASCII.GetBytes(text.PadRight(text.Length / 2 * 2 + 2, '\0'))];
        byte[] Chunk(string id, byte[] body) => [.. Encoding.ASCII.GetBytes(id), .. BitConverter.GetBytes(body.Length), .. body];

        byte[] fmt = [.. BitConverter.GetBytes((short)1), .. BitConverter.GetBytes((short)1), .. BitConverter.GetBytes(8000), .. BitConverter.GetBytes(16000), .. BitConverter.GetBytes((short)2), .. BitConverter.GetBytes((short)16)];
        byte[] info = [.. Encoding.ASCII.GetBytes("INFO"), .. Field("INAM", "Wave Title"), .. Field("IART", "Wave Artist")];
        byte[] body = [.. Encoding.ASCII.GetBytes("WAVE"), .. Chunk("fmt ", fmt), .. Chunk("data", new byte[16000]), .. Chunk("LIST", info)];
        var wav = Path.Combine(_folder, "info.wav");
        File.WriteAllBytes(wav, Chunk("RIFF", body));
        return wav;
    }

    public static TheoryData<string> Files => ["mp3", "flac", "wav"];

    [Theory]
    [MemberData(nameof(Files))]
    public void Details_ListTheAudioPropertiesThenEachTagsFramesWithKeyAndValue(string format)
    {
        var file = format switch
        {
            "mp3" => Mp3WithCover(),
            "flac" => TestSetup.Data("two.flac"),
            _ => Wav()
        };
        var vm = new FilePropertiesVm();
        vm.SetProps(Load(file));

        var frames = vm.Frames.Select(f => (f.Key, f.Value)).ToList();
        string Property(string key) => vm.Frames.Single(f => f.Key == TranslationHelper.GetString(key)).Value;
        // Each block starts with a header: the audio properties first, then one per tag found.
        var headers = vm.Frames.Where(f => f.IsHeader).Select(f => f.Key).Skip(1).ToList();
        Assert.True(vm.Frames[0].IsHeader);
        Assert.Equal("8000 Hz", Property("SampleRate"));

        switch (format)
        {
            case "mp3":
                Assert.Equal(("MPEG", "8 kbps", "-", "0:02"), (Property("FileType"), Property("Bitrate"), Property("BitsPerSample"), Property("SongLength")));
                Assert.Equal(["ID3 v2.4.0", "ID3 v1.1"], headers);
                Assert.Contains(("TIT2", "First Title"), frames);
                Assert.Contains(("TPE1", "First Artist"), frames);
                Assert.Contains(("APIC", "Description: Cover, Type:FrontCover, Size: 66"), frames);
                Assert.Contains(("Album", "First Album"), frames);
                break;
            case "flac":
                Assert.Equal(("FLAC", "16", "0:01"), (Property("FileType"), Property("BitsPerSample"), Property("SongLength")));
                Assert.Equal(["Vorbis"], headers);
                Assert.Equal([("ARTIST", "Second Artist"), ("TITLE", "Second Title"), ("ALBUM", "Second Album")], frames[^3..]);
                break;
            default:
                Assert.Equal(("WAV", "128 kbps", "16", "0:01"), (Property("FileType"), Property("Bitrate"), Property("BitsPerSample"), Property("SongLength")));
                Assert.Equal(["WAVE"], headers);
                Assert.Equal([("INAM", "Wave Title"), ("IART", "Wave Artist")], frames[^2..]);
                break;
        }
    }

    [Fact]
    public void Pictures_TheCoverIsSavedAsItsType_ViewNeedsASelection_AndClearingDeletesTheFile()
    {
        var picture = Assert.Single(Load(Mp3WithCover()).Pictures);
        // The call EditApicVm.Populate makes for a picture not yet saved.
        var saved = picture.SaveToFile("");
        Assert.Equal(".png", Path.GetExtension(saved));
        Assert.Equal(Png, File.ReadAllBytes(saved));

        var vm = new EditApicVm();
        var item = new EditApicItem { Filename = saved, Description = picture.Description, PictureType = picture.PictureType };
        vm.Pictures.Add(item);
        Assert.Equal("Cover Art (Front)", item.PictureTypeString);
        Assert.False(vm.ViewOriginalCommand.CanExecute(null));
        vm.SelectedItem = item;
        Assert.True(vm.ViewOriginalCommand.CanExecute(null));

        // The dialog clears the pictures when it closes.
        vm.ClearPictures();
        Assert.False(File.Exists(saved));
    }
}
