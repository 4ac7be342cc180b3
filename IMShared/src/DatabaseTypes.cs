namespace IMShared;

/// <summary>
/// The numeric values are explicit; keep them fixed if they are stored or compared as integers.
/// </summary>
public enum DatabaseTypes
{
    // ReSharper disable once InconsistentNaming
    Unused = 0,
    SQLServer = 1,
    MySQL = 2,
    SQLite = 3,
    Postgre = 4,
    /// <summary>
    /// 255 is the byte maximum, set apart from the numbered kinds.
    /// </summary>
    Undefined = 255
}
