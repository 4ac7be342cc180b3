/*
 * Asks an update service whether a newer build exists by posting the running assembly's file
 * version, the product key and a version-state key as form data, then reads the JSON reply into
 * UpdateInformation.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace Helium.App.Helpers;

public class UpdateChecker
{
    private const string VERSION_STATE_KEY = "VERSION_OFFICIAL";
    private const string VERSION_STATE_KEY_BETA = "VERSION_BETA";
    private const string PRODUCT_KEY = "HELIUM_CONVERTER";
    private const string UPDATE_URL = "https://services.example/api/product/checkfornewversion";


    /// <summary>
    /// Never throws. A non-OK status or any exception yields an empty object with HasUpdate and
    /// Success false; null can come only from deserializing.
    /// </summary>
    public static async Task<UpdateInformation?> CheckForUpdates()
    {
        var client = new HttpClient();
        client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
        var versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(Application.ResourceAssembly.Location);
        var fullVersion = $"{versionInfo.FileMajorPart}.{versionInfo.FileMinorPart}.{versionInfo.FileBuildPart}.{versionInfo.FilePrivatePart}";

        var postData = new StringBuilder();
        postData.AppendFormat("Version={0}&", fullVersion);
        postData.AppendFormat("ProductKey={0}&", PRODUCT_KEY);
        // Only the official version-state key is sent, so the query is always about official
        // releases.
        postData.AppendFormat("VersionStateKey={0}", VERSION_STATE_KEY);


        try
        {
            var result = await client.PostAsync(UPDATE_URL,
                new StringContent(postData.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded"));

            // Any status other than 200 falls through to the empty default at the end.
            if (result.StatusCode == HttpStatusCode.OK)
                return JsonSerializer.Deserialize<UpdateInformation>(await result.Content.ReadAsStringAsync());
        }
        catch
        {

        }

        return new UpdateInformation();
    }
}
