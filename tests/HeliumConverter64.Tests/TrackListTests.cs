/*
 * Adding tracks to the main window's list from drops, reading their tags, and removing them.
 */
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Helpers;
using HeliumConverter64.Models;
using HeliumConverter64.ViewModels;

namespace HeliumConverter64.Tests;

public class TrackListTests
{
    private static string NewFolder()
    {
        // Every call gives a new folder named by a fresh GUID under the test root, so copies never
        // meet an existing file.
        var folder = Path.Combine(TestSetup.Root, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    private static string CopyData(string name, string folder)
    {
        var target = Path.Combine(folder, name);
        // File.Copy without overwrite throws when the target exists, so a data file can go into a
        // given folder only once. That is why the earlier add at 393 copies into a folder of its
        // own.
        File.Copy(TestSetup.Data(name), target);
        return target;
    }

    /// <summary>
    /// The view model is built on the container's shared encoder settings, as the main window
    /// builds it.
    /// </summary>
    private static MainViewModel NewViewModel() => new(ServiceLocator.Instance.EncoderSettings);

    [Fact]
    public async Task DroppedFilesAndFolders_AreListedWithTheirTagsAndProperties()
    {
        HacGlobal.Instance.ClearTracklistOnAddFiles = true;
        var files = NewFolder();
        var mp3 = CopyData("one.mp3", files);
        var flac = CopyData("two.flac", files);
        // A dropped folder: its subfolders are searched, files that are not audio and empty
        // folders give nothing.
        var folder = NewFolder();
        Directory.CreateDirectory(Path.Combine(folder, "empty"));
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        var ogg = CopyData("three.ogg", Path.Combine(folder, "sub"));
        File.WriteAllText(Path.Combine(folder, "notes.txt"), "not audio");

        var vm = NewViewModel();
        // This earlier add leaves the list non-empty before the drop. The progress handler is
        // attached only afterwards, so this add's reports are not recorded.
        await vm.AddFilesFromDrop([CopyData("one.mp3", NewFolder())]);
        var progress = new List<(int, int)>();
        // The window's progress callback waits for the window's thread, which is busy with the
        // drop until both of its callbacks have returned.
        var dropDone = new ManualResetEventSlim();
        vm.UpdateProgressAction += (current, total) =>
        {
            // The handler blocks until both drop calls have been started, which holds its reports
            // back the way a busy window thread would.
            dropDone.Wait();
            progress.Add((current, total));
        };
        // One drop, as the grid reports it: its folders, then its files, without waiting between.
        var folders = vm.AddFoldersFromDrop([folder]);
        var added = vm.AddFilesFromDrop([mp3, flac]);
        // Both calls are started before either is awaited. Only then is the handler released.
        dropDone.Set();
        await folders;
        await added;

        // The folder's OGG comes first, then the files in the order given. The track from the
        // earlier add is gone because clearing is on, yet the folder call and the file call of one
        // drop end up together.
        Assert.Equal([ogg, mp3, flac], vm.Tracks.Select(x => x.Filename));
        // Only the second and the last reports are checked, as (current, total) pairs: (1, 1),
        // then (2, 2).
        Assert.Equal((1, 1), progress[1]);
        Assert.Equal((2, 2), progress[^1]);

        // Index 1 is the MP3, because the folder's OGG holds index 0.
        var first = vm.Tracks[1];
        Assert.Equal(("First Artist", "First Title", "First Album"), (first.Artist, first.Title, first.Album));
        Assert.Equal("0:02", first.Duration);
        Assert.Equal(8, first.Bitrate);
        Assert.Equal(new FileInfo(mp3).Length, first.Size);
        Assert.Equal("MPEG", first.Format);

        var second = vm.Tracks[2];
        Assert.Equal(("Second Artist", "Second Title", "Second Album"), (second.Artist, second.Title, second.Album));
        Assert.Equal("0:01", second.Duration);
        // For the FLAC only a positive bitrate is required, not an exact value.
        Assert.True(second.Bitrate > 0);
        Assert.Equal(new FileInfo(flac).Length, second.Size);
        Assert.Equal("FLAC", second.Format);

        var third = vm.Tracks[0];
        Assert.Equal(("Third Artist", "Third Title", "Third Album"), (third.Artist, third.Title, third.Album));
        Assert.Equal(("0:01", "Vorbis Version 0 Audio"), (third.Duration, third.Format));
    }

    [Fact]
    public async Task ClearTracklistOnAddFiles_ReplacesTheListOnEachAdd()
    {
        var folder = NewFolder();
        var mp3 = CopyData("one.mp3", folder);
        var flac = CopyData("two.flac", folder);
        var vm = NewViewModel();

        HacGlobal.Instance.ClearTracklistOnAddFiles = true;
        await vm.AddFilesFromDrop([mp3]);
        await vm.AddFilesFromDrop([flac]);
        // With clearing on, each add replaces the list, so only the second file remains.
        Assert.Equal([flac], vm.Tracks.Select(x => x.Filename));

        HacGlobal.Instance.ClearTracklistOnAddFiles = false;
        await vm.AddFilesFromDrop([mp3]);
        // With clearing off, the next add goes after the track already listed.
        Assert.Equal([flac, mp3], vm.Tracks.Select(x => x.Filename));
    }

    [Fact]
    public async Task Remove_TakesTheSelectedTracksOut()
    {
        // Clearing is switched off explicitly because HacGlobal is shared and earlier tests may
        // have left it on.
        HacGlobal.Instance.ClearTracklistOnAddFiles = false;
        var folder = NewFolder();
        var vm = NewViewModel();
        await vm.AddFilesFromDrop([CopyData("one.mp3", folder), CopyData("two.flac", folder), CopyData("three.ogg", folder)]);

        // RemoveCommand takes the tracks to remove from SelectedTracksFunc, here the first and the
        // third of the three added.
        vm.SelectedTracksFunc = () => [vm.Tracks[0], vm.Tracks[2]];
        vm.RemoveCommand.Execute(null);

        // Only the middle track, the FLAC, is left.
        Assert.Equal("two.flac", Path.GetFileName(Assert.Single(vm.Tracks).Filename));
    }
}
