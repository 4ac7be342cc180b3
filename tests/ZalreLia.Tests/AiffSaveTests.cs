/*
 * AiffAudioFile.SaveTags and ClearTags on AIFF files built here from the format's layout (the
 * COMM and SSND chunks of LibraryJobTests.Aiff): where the ID3 chunk goes, what is kept and cut,
 * and the FORM size afterwards.
 */
using System.Text;
using ZalreLia.AudioFormats.Aiff;

namespace ZalreLia.Tests;

public sealed class AiffSaveTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    private static byte[] BigEndian(int v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];

    /// <summary>A chunk with its size, and a pad byte after a body of odd length.</summary>
    private static byte[] Chunk(string name, int size, byte[] body) => [.. Encoding.ASCII.GetBytes(name), .. BigEndian(size), .. body, .. body.Length % 2 == 1 ? new byte[1] : []];

    private static byte[] Id3(int length) => Chunk("ID3 ", length, Enumerable.Range(0, length).Select(i => (byte)(length + i)).ToArray());

    /// <summary>FORM/AIFF with a FORM size that matches the chunks.</summary>
    private static byte[] Form(params byte[][] chunks)
    {
        byte[] body = [.. "AIFF"u8, .. chunks.SelectMany(c => c)];
        return [.. "FORM"u8, .. BigEndian(body.Length), .. body];
    }

    private static readonly byte[] Comm = LibraryJobTests.Aiff()[12..38];
    private static readonly byte[] Ssnd = LibraryJobTests.Aiff()[38..];
    private static readonly byte[] Anno = Chunk("ANNO", 3, "abc"u8.ToArray());

    /// <summary>
    /// oldTag 0 means no tag; a tag before the sound data leaves the file as it is, otherwise the
    /// new tag replaces the old one at the end, with nothing of the old left behind.
    /// </summary>
    [Theory]
    [InlineData(false, 0, false, 20)]
    [InlineData(false, 100, false, 20)]
    [InlineData(false, 20, false, 100)]
    [InlineData(false, 20, true, 20)]
    [InlineData(true, 20, false, 100)]
    public void SaveAndClearKeepTheSoundDataAndTheFormSize(bool tagFirst, int oldTag, bool oddChunk, int newTag)
    {
        byte[][] chunks = oddChunk ? [Comm, Anno, Ssnd] : [Comm, Ssnd];
        byte[] original = tagFirst ? Form(Comm, Id3(oldTag), Ssnd) : Form([.. chunks, .. oldTag > 0 ? [Id3(oldTag)] : Array.Empty<byte[]>()]);
        var file = Path.Combine(_folder, "a.aiff");
        var cache = Path.Combine(_folder, "cache");
        File.WriteAllBytes(file, original);
        File.WriteAllBytes(cache, Id3(newTag)[8..]);

        AiffAudioFile.SaveTags(file, cache);
        Assert.Equal(tagFirst ? original : Form([.. chunks, Id3(newTag)]), File.ReadAllBytes(file));

        AiffAudioFile.ClearTags(file);
        Assert.Equal(tagFirst ? original : Form(chunks), File.ReadAllBytes(file));
    }

    /// <summary>
    /// A damaged chunk after the sound data only ends the walk; one before COMM, whose size -8
    /// would lead back to its own header, makes the file invalid instead of looping.
    /// </summary>
    [Theory]
    [InlineData(int.MinValue, false, true)]
    [InlineData(-8, true, false)]
    public void AChunkWithTheTopBitOfItsSizeSetEndsTheWalk(int size, bool beforeComm, bool exists)
    {
        var file = Path.Combine(_folder, "b.aiff");
        var junk = Chunk("JUNK", size, []);
        File.WriteAllBytes(file, beforeComm ? Form(junk, Comm, Ssnd) : Form(Comm, Ssnd, junk));
        var aiff = new AiffAudioFile();
        var load = Task.Run(() =>
        {
            using var stream = File.OpenRead(file);
            aiff.LoadFromStream(stream, file);
        });

        Assert.True(load.Wait(5000));
        Assert.Equal((exists, false), (aiff.Exists, aiff.HasId3V2));
    }
}
