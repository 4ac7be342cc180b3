/*
 * One tag field as display text. A header frame names a tag block and carries no value.
 */
namespace ZalreLia.Abstractions.Models;

public class PlainTagFrame
{
    public PlainTagFrame(string key, string value, bool isHeader = false)
    {
        Key = key;
        Value = value;
        IsHeader = isHeader;
    }

    public string Key { get; }
    public string Value { get; }
    public bool IsHeader { get; }
}
