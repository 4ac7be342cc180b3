/*
 * Groups bool logging switches, one per area named, with two readable and writable string
 * settings, ActiveSql and ActiveMeFilter.
 */
namespace IMShared;

public interface IExtendedLogging
{
    public string ActiveSql { get; set; }
    public bool LogGenres { get; set; }
    public bool LogUpdateDatabase { get; set; }
    public bool LogArtistUpdater { get; set; }
    public bool LogAddToDatabase { get; set; }
    public bool LogSqlStatements { get; set; }
    public bool LogRemoteCalls { get; set; }
    public string ActiveMeFilter { get; set; }
}
