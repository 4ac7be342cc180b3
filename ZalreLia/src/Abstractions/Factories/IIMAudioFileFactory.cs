/*
 * Creates audio files bound to the host's settings, field mapper and log.
 */
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.Abstractions.Factories;

public interface IIMAudioFileFactory
{
    IIMAudioFile Create();
    IIMAudioFile Load(string filename);
    IIMAudioFile CreateWithId3V2TagModes();
    bool SaveAlbumArtistCompatible { get; }
}
