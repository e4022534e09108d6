/*
 * Sends fire-and-forget usage events as JSON POSTs, each tagged with a per-installation id kept in
 * a text file under local application data. Both tracking methods build an anonymous payload and
 * serialize it with default System.Text.Json settings, so property names keep their written
 * casing. Every exception is swallowed, so a failure never reaches the caller and is never
 * reported.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace PME.Services;

public class AnalyticsService
{
    /// <summary>
    /// One static HttpClient is shared by all instances, so creating a new AnalyticsService for
    /// each event does not create a new client.
    /// </summary>
    private static readonly HttpClient HttpClient = new();

    private const string AnalyticsEndpoint =
        "https://vendor.example/api/analytics/event";

    public async Task TrackTrialStartedAsync(
        DateTime trialStartDate,
        int trialDaysRemaining)
    {
        try
        {
            // page is always null; the trial start is converted to UTC and sent as round-trip "O"
            // text.
            var payload = new
            {
                eventType = "trial_started",
                sessionId = GetInstallationSessionId(),
                product = "upmxs-app",
                page = (string?)null,
                metadata = new
                {
                    trialStartDate = trialStartDate
                        .ToUniversalTime()
                        .ToString("O"),
                    trialDaysRemaining
                }
            };

            var json = JsonSerializer.Serialize(payload);

            using var content = new StringContent(
                json,
                Encoding.UTF8,
                "application/json");

            // Only the send is awaited; the response is disposed without reading its status or
            // body.
            using var _ = await HttpClient.PostAsync(
                VendorUrl.Apply(AnalyticsEndpoint),
                content);
        }
        catch
        {
        }
    }

    public async Task TrackLicenseActivatedAsync()
    {
        try
        {
            // metadata is sent as an explicit JSON null.
            var payload = new
            {
                eventType = "license_activated",
                sessionId = GetInstallationSessionId(),
                product = "upmxs-app",
                page = (string?)null,
                metadata = (object?)null
            };

            var json = JsonSerializer.Serialize(payload);

            using var content = new StringContent(
                json,
                Encoding.UTF8,
                "application/json");

            using var _ = await HttpClient.PostAsync(
                VendorUrl.Apply(AnalyticsEndpoint),
                content);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Reuses the stored id when the file holds non-blank text, otherwise writes a new Guid. If
    /// reading or writing fails, a fresh unsaved Guid is returned. The directory is created outside
    /// the try, so a failure there propagates to the tracking method's catch and the event is
    /// dropped.
    /// </summary>
    private static string GetInstallationSessionId()
    {
        var directory = Path.Combine(
            Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData),
            "UPMX");

        Directory.CreateDirectory(directory);

        var file = Path.Combine(
            directory,
            "analytics-session.txt");

        try
        {
            if (File.Exists(file))
            {
                var existing = File.ReadAllText(file).Trim();

                if (!string.IsNullOrWhiteSpace(existing))
                {
                    return existing;
                }
            }

            var newId = Guid.NewGuid().ToString();

            File.WriteAllText(file, newId);

            return newId;
        }
        catch
        {
            return Guid.NewGuid().ToString();
        }
    }
}
