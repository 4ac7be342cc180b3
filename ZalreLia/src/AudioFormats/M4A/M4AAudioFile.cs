/*
 * Reads an MP4 file (.m4a, .mp4, .m4b): walks its atom tree to find the atoms the tag writer
 * needs (moov/udta/meta, the first chunk-offset table, the order of moov and mdat) and takes the
 * audio properties from TagLib's MPEG-4 reader. Atoms are numbered in the order they are read;
 * each one keeps its parent's number, so the chain of parents of an atom can be walked up to the
 * top level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.TagFormats.M4A;

namespace ZalreLia.AudioFormats.M4A;

public class M4AAudioFile : IAudioFile
{
    /// <summary>
    /// Atoms that hold other atoms and are walked into: the path to the tag (moov, udta, meta)
    /// and to the chunk-offset table (trak, mdia, minf, stbl).
    /// </summary>
    private static readonly string[] ContainerAtoms =
    [
        "moov", M4ATagConstants.ITUNES_TRAK, "mdia", "minf", "stbl", M4ATagConstants.ITUNES_UDTA, M4ATagConstants.ITUNES_META
    ];

    private readonly List<M4AAtom> _atoms = new();

    public string Version { get; private set; } = string.Empty;
    public bool IsVbr { get; private set; }
    public byte Channels { get; private set; }
    public bool Exists { get; set; }
    public int BitsPerSample { get; private set; }
    public long FileSize { get; private set; }
    public int Bitrate { get; private set; }
    public long Duration { get; private set; }
    public int SampleRate { get; private set; }
    public string ProfileName { get; private set; } = string.Empty;
    public long Filetime { get; private set; }
    public string Filetype { get; private set; } = string.Empty;
    public string Filename { get; private set; } = string.Empty;
    public bool IsValid { get; private set; }

    /// <summary>
    /// When set before LoadFromStream, the first stco atom found is read into M4AstcoAtom.
    /// </summary>
    public bool LoadStco { get; set; }

    public M4AstcoAtom M4AstcoAtom { get; private set; }

    /// <summary>
    /// True when a track's handler is "vide", so the file holds a video track.
    /// </summary>
    public bool IsVideo { get; private set; }

    /// <summary>
    /// True when the top-level moov atom starts after the top-level mdat atom. Then the media data
    /// does not move when the tag inside moov changes size.
    /// </summary>
    public bool MoovAtomAppearsAfterMdatAtom { get; private set; }

    /// <summary>
    /// The moov/udta/meta atom, or null when the file has none.
    /// </summary>
    public M4AAtom MetaAtom => _atoms.FirstOrDefault(a => a.Key == "moov.udta.meta");

    /// <summary>
    /// Offsets are relative to the start of the stream; offset is where the first atom starts
    /// (after any ID3v2 block). Exists is set when a moov atom is found.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, int offset = 0)
    {
        _atoms.Clear();
        M4AstcoAtom = null;
        IsVideo = false;
        Filename = filename;
        FileSize = stream.Length;
        Filetime = File.GetLastWriteTime(filename).ToFileTime();

        stream.Position = offset;
        ReadAtoms(stream, stream.Length, null);

        var moov = _atoms.FirstOrDefault(a => a.Key == "moov");
        var mdat = _atoms.FirstOrDefault(a => a.Key == "mdat");
        Exists = moov != null;
        MoovAtomAppearsAfterMdatAtom = moov != null && mdat != null && moov.Offset > mdat.Offset;

        var ftyp = _atoms.FirstOrDefault(a => a.Key == "ftyp");
        if (ftyp != null)
        {
            // The major brand follows the ftyp header, e.g. "M4A " or "isom".
            stream.Position = ftyp.Offset + 8;
            Version = M4AHelpers.GetString(stream, 4).Trim();
        }

        if (Exists)
        {
            ReadAudioProperties(stream, filename);
        }
    }

    /// <summary>
    /// The created atom marks where a new meta atom goes when udta has none: at the end of
    /// moov/udta, with size 0 and udta as its parent. Without udta there is no place for it, and
    /// the result is null.
    /// </summary>
    public M4AAtom CreateMetaAtom()
    {
        var udta = _atoms.FirstOrDefault(a => a.Key == "moov.udta");
        if (udta == null)
        {
            return null;
        }

        return new M4AAtom("moov.udta.meta")
        {
            Name = M4ATagConstants.ITUNES_META,
            Offset = udta.Offset + udta.Size,
            Size = 0,
            Id = _atoms.Max(a => a.Id) + 1,
            ParentId = udta.Id
        };
    }

    /// <summary>
    /// The atom that holds the given one, or null for a top-level atom.
    /// </summary>
    public M4AAtom ParentAtom(M4AAtom atom)
    {
        return atom.ParentId == 0 ? null : _atoms.FirstOrDefault(a => a.Id == atom.ParentId);
    }

    /// <summary>
    /// Reads the atoms from the current position up to end. A size of 1 means a 64-bit size
    /// follows the name; a size of 0 means the atom runs to end. A size below 8 cannot be an atom
    /// and ends the walk at this level.
    /// </summary>
    private void ReadAtoms(Stream stream, long end, M4AAtom parent)
    {
        while (stream.Position + 8 <= end)
        {
            var atom = new M4AAtom
            {
                Id = _atoms.Count + 1,
                ParentId = parent?.Id ?? 0
            };
            atom.LoadFromStream(stream);
            atom.Key = parent == null ? atom.Name : parent.Key + "." + atom.Name;

            long size = atom.Size;
            var headerSize = 8;
            if (atom.Size == 1)
            {
                size = ((long)M4AHelpers.ReadBigEndian(stream, 4) << 32) | M4AHelpers.ReadBigEndian(stream, 4);
                headerSize = 16;
            }
            else if (atom.Size == 0)
            {
                size = end - atom.Offset;
            }

            if (size < headerSize)
            {
                break;
            }

            _atoms.Add(atom);
            if (ContainerAtoms.Contains(atom.Name))
            {
                // meta is a full atom: 4 bytes of version and flags come before its children.
                stream.Position = atom.Offset + headerSize + (atom.Name == M4ATagConstants.ITUNES_META ? 4 : 0);
                ReadAtoms(stream, atom.Offset + size, atom);
            }
            else if (atom.Name == "stco" && LoadStco && M4AstcoAtom == null)
            {
                M4AstcoAtom = new M4AstcoAtom();
                M4AstcoAtom.LoadFromStream(stream);
            }
            else if (atom.Name == M4ATagConstants.ITUNES_HDLR && parent?.Name == "mdia")
            {
                // hdlr: version and flags, pre-defined, then the handler type.
                stream.Position = atom.Offset + 16;
                if (M4AHelpers.GetString(stream, 4) == "vide")
                {
                    IsVideo = true;
                }
            }

            stream.Position = atom.Offset + size;
        }
    }

    /// <summary>
    /// TagLib reads the stream as MPEG-4 whatever the file name's extension. Duration is in whole
    /// seconds and Bitrate in kbit/s.
    /// </summary>
    private void ReadAudioProperties(Stream stream, string filename)
    {
        var position = stream.Position;
        using (var file = TagLib.File.Create(new StreamAbstraction(filename, stream), "audio/mp4", TagLib.ReadStyle.Average))
        {
            IsValid = !file.PossiblyCorrupt;
            Channels = (byte)file.Properties.AudioChannels;
            // The sample entry of an MP4 file usually holds a fixed 2; the AAC decoder
            // configuration in esds holds the real count in bits 3-6 of its second byte, unless an
            // escape code (object type 31, frequency index 15) moves it or it is 0 (given
            // elsewhere).
            var esds = file.Properties.Codecs.OfType<TagLib.Mpeg4.IsoAudioSampleEntry>().FirstOrDefault()?.GetChildRecursively("esds") as TagLib.Mpeg4.AppleElementaryStreamDescriptor;
            if (esds?.DecoderConfig is { Count: >= 2 } config && config[0] >> 3 != 31 && (((config[0] & 7) << 1) | (config[1] >> 7)) != 15 && ((config[1] >> 3) & 0x0F) > 0)
            {
                Channels = (byte)((config[1] >> 3) & 0x0F);
            }

            BitsPerSample = file.Properties.BitsPerSample;
            Bitrate = file.Properties.AudioBitrate;
            Duration = (long)file.Properties.Duration.TotalSeconds;
            SampleRate = file.Properties.AudioSampleRate;
            ProfileName = file.Properties.Description;
            Filetype = file.Properties.Description;
            // AAC frames vary in size.
            IsVbr = true;
        }

        stream.Position = position;
    }

    /// <summary>
    /// Hands TagLib the caller's stream, which stays open when TagLib is done with it.
    /// </summary>
    private sealed class StreamAbstraction(string name, Stream stream) : TagLib.File.IFileAbstraction
    {
        public string Name => name;
        public Stream ReadStream => stream;
        public Stream WriteStream => stream;

        public void CloseStream(Stream closing)
        {
        }
    }

    /// <summary>
    /// Does nothing: MP4 files carry no ID3v2, APEv2 or ID3v1 blocks that would skew the bitrate.
    /// </summary>
    public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
    {
    }
}
