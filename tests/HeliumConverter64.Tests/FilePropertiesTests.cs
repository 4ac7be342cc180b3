/*
 * The file properties dialog's pictures view model, filled from a tagged MP3 given a front cover
 * through the tag library and loaded the way the dialog loads it. The panels themselves are WPF and
 * do not run here, nor does EditApicVm.Populate, which reads each picture's pixel size through WPF;
 * the picture is saved the way Populate saves it.
 */
using Helium.App.Features.Editing;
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
