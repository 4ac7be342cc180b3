/*
 * A tag's fields as plain key/value pairs, for display.
 */
using System.Collections.Generic;
using ZalreLia.Abstractions.Models;

namespace ZalreLia.Abstractions.Interfaces;

public interface ITagDictionary
{
    List<PlainTagFrame> Frames { get; }
}
