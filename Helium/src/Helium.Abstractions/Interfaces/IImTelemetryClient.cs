namespace Helium.Abstractions.Interfaces;

/// <summary>
/// Records usage events and errors, each with a set of named properties.
/// </summary>
public interface IImTelemetryClient
{
    void TrackEvent(string key, Dictionary<string, string> props);
    void TrackError(Exception exception, Dictionary<string, string> props);
    void ReportError(Exception exception, Dictionary<string, string> props);
}
