/*
 * Posts a license key and device id as camelCase JSON to an activation endpoint and turns the
 * reply into a LicenseActivationResult. The reply is checked in this order: a non-empty body, a
 * JSON content type, parsable JSON, a non-null result, then HTTP success together with the Ok
 * flag. Each failed check throws InvalidOperationException with the status and, where available,
 * the body or the server's message. Network errors and timeouts from PostAsync propagate
 * unchanged.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace PME.Services;

public class LicenseActivationClient
{
    private readonly HttpClient _httpClient;

    private const string ActivationUrl =
        "https://www.vendor.example/api/license/activate";

    public LicenseActivationClient()
    {
        // Each client owns its own HttpClient with a 15-second timeout; a slower request throws
        // TaskCanceledException to the caller.
        _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(15)
        };
    }

    public async Task<LicenseActivationResult> ActivateAsync(
        string licenseKey,
        string deviceId)
    {
        var payload = new LicenseActivationRequest
        {
            LicenseKey = licenseKey,
            DeviceId = deviceId
        };

        // The camelCase policy writes LicenseKey and DeviceId as licenseKey and deviceId.
        var json = JsonSerializer.Serialize(
            payload,
            new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            });

        using var content = new StringContent(
            json,
            Encoding.UTF8,
            "application/json");

        var response = await _httpClient.PostAsync(
            VendorUrl.Apply(ActivationUrl),
            content);

        var responseBody = await response.Content.ReadAsStringAsync();

        var contentType = response.Content.Headers.ContentType?.MediaType;

        // The body is read before the status is checked, so an error reply with a JSON body can
        // still yield the server's message further down.
        if (string.IsNullOrWhiteSpace(responseBody))
        {
            throw new InvalidOperationException(
                $"Licensing server returned HTTP {(int)response.StatusCode} " +
                $"({response.StatusCode}) with an empty response.");
        }

        // Only the media type is compared, so "application/json; charset=utf-8" passes, while a
        // type such as application/problem+json does not.
        if (!string.Equals(
                contentType,
                "application/json",
                StringComparison.OrdinalIgnoreCase))
        {
            // Caps the quoted body at 500 characters; a 2,000-character HTML error page is cut to
            // its first 500.
            var preview = responseBody.Length > 500
                ? responseBody[..500]
                : responseBody;

            throw new InvalidOperationException(
                $"Licensing server returned HTTP {(int)response.StatusCode} " +
                $"({response.StatusCode}) instead of JSON.\n\n" +
                $"Content-Type: {contentType ?? "unknown"}\n\n" +
                $"Server response:\n{preview}");
        }

        LicenseActivationResult? result;

        try
        {
            // Case-insensitive matching lets camelCase keys such as ok and licenseData fill the
            // PascalCase properties.
            result = JsonSerializer.Deserialize<LicenseActivationResult>(
                responseBody,
                new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
        }
        catch (JsonException ex)
        {
            throw new InvalidOperationException(
                $"Licensing server returned invalid JSON.\n\n" +
                $"HTTP {(int)response.StatusCode} ({response.StatusCode})\n\n" +
                $"{responseBody}",
                ex);
        }

        if (result == null)
        {
            throw new InvalidOperationException(
                "The licensing server returned an empty activation result.");
        }

        // Both the HTTP status and Ok must succeed. A 200 reply with ok false still throws, using
        // the server message when it is not blank and the Status text otherwise.
        if (!response.IsSuccessStatusCode || !result.Ok)
        {
            throw new InvalidOperationException(
                string.IsNullOrWhiteSpace(result.Message)
                    ? $"License activation failed. Server status: {result.Status}"
                    : result.Message);
        }

        return result;
    }
}

public class LicenseActivationRequest
{
    public string LicenseKey { get; set; } = string.Empty;

    public string DeviceId { get; set; } = string.Empty;
}

/// <summary>
/// Activation reply; LicenseData carries the Base64 license text that LicenseService decodes and
/// validates before storing.
/// </summary>
public class LicenseActivationResult
{
    public bool Ok { get; set; }

    public string Status { get; set; } = string.Empty;

    public string Message { get; set; } = string.Empty;

    public string LicenseData { get; set; } = string.Empty;
}
