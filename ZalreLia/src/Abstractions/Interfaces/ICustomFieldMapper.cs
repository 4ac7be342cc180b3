/*
 * The user's names for the ten custom tag fields; a tag reads and writes custom field n under
 * CustomFieldMap n when it is set.
 */
namespace ZalreLia.Abstractions.Interfaces;

public interface ICustomFieldMapper
{
    string CustomFieldMap1 { get; }
    string CustomFieldMap2 { get; }
    string CustomFieldMap3 { get; }
    string CustomFieldMap4 { get; }
    string CustomFieldMap5 { get; }
    string CustomFieldMap6 { get; }
    string CustomFieldMap7 { get; }
    string CustomFieldMap8 { get; }
    string CustomFieldMap9 { get; }
    string CustomFieldMap10 { get; }
}
