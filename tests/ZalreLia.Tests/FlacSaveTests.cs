/*
 * Saving a FLAC tag keeps the metadata blocks the writer does not build itself (seek table,
 * application, cue sheet and unknown blocks), on a full rewrite and where the new tag fits the
 * padding, and sets the last-block flag on the final block only, so the audio frames follow the
 * chain.
 * Each file is built from the committed tiny FLAC: its STREAMINFO, the blocks a case names, and
 * its audio frames.
 */
using ZalreLia.Factories;
using ZalreLia.Helpers;

namespace ZalreLia.Tests;

public sealed class FlacSaveTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>The metadata blocks after "fLaC" as (type, payload), and the bytes after the last block.</summary>
    private static (List<(int Type, byte[] Data)> Blocks, byte[] Audio) Parse(byte[] flac)
    {
        var blocks = new List<(int Type, byte[] Data)>();
        var pos = 4;
        bool last;
        do
        {
            last = (flac[pos] & 0x80) != 0;
            var size = (flac[pos + 1] << 16) | (flac[pos + 2] << 8) | flac[pos + 3];
            blocks.Add((flac[pos] & 0x7F, flac[(pos + 4)..(pos + 4 + size)]));
            pos += 4 + size;
        } while (!last);

        return (blocks, flac[pos..]);
    }

    private static IEnumerable<string> Kept(List<(int Type, byte[] Data)> blocks) =>
        blocks.Where(b => b.Type is not (1 or 4)).Select(b => b.Type + ":" + Convert.ToHexString(b.Data)).Order();

    [Theory]
    // Block types after STREAMINFO: 1 padding, 2 application, 3 seek table, 4 vorbis comment,
    // 5 cue sheet, 7 unknown. With no padding the file is rewritten in full; with one padding
    // block the new tag fits it. "" is a file whose STREAMINFO is its last block.
    [InlineData("")]
    [InlineData("3,4")]
    [InlineData("2,3,4,7")]
    [InlineData("5,3,4,1")]
    [InlineData("7,4,1")]
    public void SaveKeepsTheOtherBlocksAndEndsTheChainBeforeTheAudio(string types)
    {
        var (original, audio) = Parse(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "flac-mono-8k.flac")));
        var blocks = new List<(int Type, byte[] Data)> { original[0] };
        foreach (var type in types.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse))
        {
            blocks.Add((type, type switch
            {
                1 => new byte[4096],
                3 or 4 => original.Single(b => b.Type == type).Data,
                _ => Enumerable.Repeat((byte)type, 12).ToArray()
            }));
        }

        var bytes = new MemoryStream();
        bytes.Write("fLaC"u8);
        foreach (var (type, data) in blocks)
        {
            bytes.Write([(byte)(type | (data == blocks[^1].Data ? 0x80 : 0)), 0, (byte)(data.Length >> 8), (byte)data.Length]);
            bytes.Write(data);
        }

        bytes.Write(audio);
        var file = Path.Combine(_folder, "a.flac");
        File.WriteAllBytes(file, bytes.ToArray());

        var factory = new IMAudioFileFactory(new TestSettings(), new CustomFieldMapper(), null);
        var flac = (IMAudioFile)factory.Load(file);
        flac.CopyActiveTagTypeToId3V2();
        flac.SetTitle("New Title");
        var cache = Path.Combine(_folder, "a.id32");
        flac.SaveId3V2CacheAsFile(cache, false);
        flac.WriteTagsToFile(file, cache, string.Empty, string.Empty);

        var (saved, savedAudio) = Parse(File.ReadAllBytes(file));
        Assert.Equal(Kept(blocks), Kept(saved));
        Assert.Equal(audio, savedAudio);
        Assert.Equal("New Title", ((IMAudioFile)factory.Load(file)).Title);
    }
}
