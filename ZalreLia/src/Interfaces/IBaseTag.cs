/*
 * Common contract for a tag block read from and saved to a stream; calls made through this
 * interface get its defaults, SeekOrigin.Current and offset 0, whatever an implementing class
 * declares.
 */
using System;
using System.IO;

namespace ZalreLia.Interfaces;

public interface IBaseTag
{ 
    public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0);
    public void SaveToStream(Stream stream);
    public long OffsetInStream { get; }
    public bool Exists { get; }
    public string Name { get; }
    public string Version { get; }
    public long Size { get; }
}
