/*
 * Holds the result of an update check as read from JSON with System.Text.Json, each property
 * mapped to a key of the same name: whether the check succeeded, whether an update exists, and its
 * version, download and news details.
 */
using System.Text.Json.Serialization;

namespace Helium.App.Helpers;

public class UpdateInformation
{
    [JsonPropertyName("DownloadUrl")]
    public string? DownloadUrl { get; set; }

    [JsonPropertyName("HasUpdate")]
    public bool HasUpdate { get; set; }

    [JsonPropertyName("LatestNewsText")]
    public string? LatestNewsText { get; set; }

    [JsonPropertyName("NewsUrl")]
    public string? NewsUrl { get; set; }

    [JsonPropertyName("VersionDisplay")]
    public string? VersionDisplay { get; set; }

    [JsonPropertyName("Success")]
    public bool Success { get; set; }

    [JsonPropertyName("Message")]
    public string? Message { get; set; }

    [JsonPropertyName("FullVersion")]
    public string? FullVersion { get; set; }
}
