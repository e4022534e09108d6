/*
 * Decides whether the app runs licensed, in trial or expired, and stores activation results. State
 * lives in license.json under local application data, holding the trial start and the license
 * data, and the trial start is also kept in the current user's registry. LoadState reconciles the
 * two copies, keeping the earlier date, and creates both on first run. GetStatus and the two
 * feature checks built on it reload and re-verify that state on every call, so each call reads
 * disk and the registry and may write them. ActivateAsync gets a device id, calls the activation
 * client, checks the returned license and saves it.
 */
using PME.Models;
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace PME.Services;

public class LicenseService
{
    /// <summary>
    /// Trial length in days, counted by UTC calendar date in GetStatus and sent with the
    /// trial-started event.
    /// </summary>
    private const int TrialDays = 11;

    private const string RegistryPath =
        @"Software\UPMX";

    private const string TrialStartRegistryValue =
        "TrialStartUtc";

    private readonly string _licenseFilePath;
    private readonly LicenseValidator _licenseValidator = new();

    /// <summary>
    /// Creates the storage directory up front so later reads and writes of license.json can assume
    /// it exists.
    /// </summary>
    public LicenseService()
    {
        var directory = Path.Combine(
            Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData),
            "UPMX");

        Directory.CreateDirectory(directory);

        _licenseFilePath = Path.Combine(
            directory,
            "license.json");
    }

    public LicenseStatus GetStatus()
    {
        var state = LoadState();

        // A valid stored license takes precedence over the trial clock, so a licensed install
        // never shows as expired.
        if (TryGetValidLicense(
            state.LicenseData,
            out var license))
        {
            return new LicenseStatus
            {
                State = LicenseStateType.Licensed,

                DaysRemaining = null,

                TrialStartDate = state.TrialStartDate,

                LicensedTo = license.LicensedTo,

                LicenseId = license.LicenseId
            };
        }

        // Days are counted between UTC calendar dates, ignoring the time of day. Example: with the
        // trial started on day D, on D+3 elapsed is 3 and 8 days remain; on D+11 remaining is 0,
        // so the state is Expired. A start date in the future gives more than 11 days remaining.
        var today = DateTime.UtcNow.Date;

        var trialStartDay =
            state.TrialStartDate.Date;

        var elapsedDays =
            (today - trialStartDay).Days;

        var remainingDays =
            TrialDays - elapsedDays;

        if (remainingDays <= 0)
        {
            return new LicenseStatus
            {
                State = LicenseStateType.Expired,

                DaysRemaining = 0,

                TrialStartDate = state.TrialStartDate
            };
        }

        return new LicenseStatus
        {
            State = LicenseStateType.Trial,

            DaysRemaining = remainingDays,

            TrialStartDate = state.TrialStartDate
        };
    }

    public async Task ActivateAsync(string licenseKey)
    {
        // Blank keys are rejected before any network call; any other key is trimmed before it is
        // sent.
        if (string.IsNullOrWhiteSpace(licenseKey))
        {
            throw new ArgumentException(
                "License key cannot be empty.",
                nameof(licenseKey));
        }

        var normalizedKey =
            licenseKey.Trim();

        var deviceIdentityService =
            new DeviceIdentityService();

        var deviceId =
            deviceIdentityService.GetDeviceId();

        var activationClient =
            new LicenseActivationClient();

        // Throws on any server or transport failure, and stored state is not changed.
        var activationResult =
            await activationClient.ActivateAsync(
                normalizedKey,
                deviceId);

        if (string.IsNullOrWhiteSpace(activationResult.LicenseData))
        {
            throw new InvalidOperationException(
                "The licensing server did not return license data.");
        }

        // The returned data must pass the same decode and signature check GetStatus uses, so
        // nothing is saved that GetStatus would then reject.
        if (!TryGetValidLicense(
                activationResult.LicenseData,
                out _))
        {
            throw new InvalidOperationException(
                "The licensing server returned an invalid UPMXS license.");
        }

        // LoadState keeps the existing trial start, so only LicenseData changes in the saved file.
        var state = LoadState();

        state.LicenseData =
            activationResult.LicenseData;

        SaveState(state);

        // Analytics runs on a thread-pool task that is not awaited; the method returns once the
        // license is saved.
        _ = Task.Run(async () =>
        {
            var analyticsService =
                new AnalyticsService();

            await analyticsService.TrackLicenseActivatedAsync();
        });
    }

    /// <summary>
    /// Only an expired trial blocks features, since Licensed and Trial both pass; IsReadOnlyMode
    /// returns the exact opposite.
    /// </summary>
    public bool IsFeatureAccessAllowed()
    {
        var status = GetStatus();

        return status.State != LicenseStateType.Expired;
    }

    public bool IsReadOnlyMode()
    {
        var status = GetStatus();

        return status.State == LicenseStateType.Expired;
    }

    /// <summary>
    /// Expects Base64 of UTF-8 JSON for an UpmxLicense. Blank input, bad Base64, bad JSON or a JSON
    /// null all give false; otherwise the result comes from LicenseValidator. license is set only
    /// after decoding succeeds, so on false it may be null or a decoded license that failed
    /// validation.
    /// </summary>
    private bool TryGetValidLicense(
        string? licenseData,
        out UpmxLicense license)
    {
        license = null!;

        if (string.IsNullOrWhiteSpace(licenseData))
        {
            return false;
        }

        try
        {
            var bytes = Convert.FromBase64String(licenseData);

            var json = Encoding.UTF8.GetString(bytes);

            var deserializedLicense =
                JsonSerializer.Deserialize<UpmxLicense>(json);

            if (deserializedLicense == null)
            {
                return false;
            }

            license = deserializedLicense;

            return _licenseValidator.Validate(license);
        }
        catch
        {
            license = null!;

            return false;
        }
    }

    private LicenseState LoadState()
    {
        // The registry copy is read first so it can override or seed the date in the file.
        var protectedTrialStart =
            LoadProtectedTrialStart();

        if (File.Exists(_licenseFilePath))
        {
            try
            {
                var json =
                    File.ReadAllText(
                        _licenseFilePath);

                var state =
                    JsonSerializer.Deserialize<LicenseState>(
                        json);

                // A file with a missing or default trial start is treated like a corrupt one and
                // rebuilt below, which leaves its LicenseData behind.
                if (state != null &&
                    state.TrialStartDate != default)
                {
                    // The earlier of the two dates wins. Example: the file says day 10 and the
                    // registry says day 2, so the file is rewritten to day 2. If the registry date
                    // is later than the file's, the file date stands and the registry is not
                    // updated.
                    if (protectedTrialStart.HasValue &&
                        protectedTrialStart.Value < state.TrialStartDate)
                    {
                        state.TrialStartDate =
                            protectedTrialStart.Value;

                        SaveState(state);
                    }
                    else if (!protectedTrialStart.HasValue)
                    {
                        // A missing registry value is seeded from the file.
                        SaveProtectedTrialStart(
                            state.TrialStartDate);
                    }

                    return state;
                }
            }
            catch
            {
                // Ignore corrupted local state and recreate it below.
            }
        }

        // Reached on first run, on a missing or unreadable file, or on a default date. The
        // registry date is reused when present; otherwise the current time becomes the trial start
        // and a trial-started event is sent without waiting.
        DateTime trialStart;

        if (protectedTrialStart.HasValue)
        {
            trialStart = protectedTrialStart.Value;
        }
        else
        {
            trialStart = DateTime.UtcNow;

            SaveProtectedTrialStart(trialStart);

            _ = Task.Run(async () =>
            {
                var analyticsService =
                    new AnalyticsService();

                await analyticsService.TrackTrialStartedAsync(
                    trialStart,
                    TrialDays);
            });
        }

        var newState = new LicenseState
        {
            TrialStartDate = trialStart
        };

        // The rebuilt state holds only the trial start, with empty LicenseData.
        SaveState(newState);

        return newState;
    }

    /// <summary>
    /// TryParse with a null provider uses the current culture, RoundtripKind keeps the stored kind,
    /// and the result is converted to UTC. Unparsable text or any registry error gives null.
    /// </summary>
    private DateTime? LoadProtectedTrialStart()
    {
        try
        {
            using var key =
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    RegistryPath);

            var value =
                key?.GetValue(TrialStartRegistryValue) as string;

            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            if (DateTime.TryParse(
                value,
                null,
                System.Globalization.DateTimeStyles.RoundtripKind,
                out var parsed))
            {
                return parsed.ToUniversalTime();
            }
        }
        catch
        {
            // Best effort. Fall back to local JSON state.
        }

        return null;
    }

    /// <summary>
    /// Stores the UTC time in round-trip "O" format so LoadProtectedTrialStart can parse it back
    /// with its kind intact.
    /// </summary>
    private void SaveProtectedTrialStart(
        DateTime trialStart)
    {
        try
        {
            using var key =
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                    RegistryPath);

            key.SetValue(
                TrialStartRegistryValue,
                trialStart.ToUniversalTime().ToString("O"));
        }
        catch
        {
            // Current product/storage layer remains JSON-based, so failure
            // here should not prevent the application from starting.
        }
    }

    /// <summary>
    /// Unlike the registry writes, file errors here are not caught. Inside LoadState's try block a
    /// failure only triggers a rebuild, but the final save after the rebuild propagates to the
    /// caller.
    /// </summary>
    private void SaveState(LicenseState state)
    {
        var json = JsonSerializer.Serialize(
            state,
            new JsonSerializerOptions
            {
                WriteIndented = true
            });

        File.WriteAllText(
            _licenseFilePath,
            json);
    }
}

/// <summary>
/// DaysRemaining is null when licensed and 0 when expired; LicensedTo and LicenseId are filled only
/// when licensed.
/// </summary>
public class LicenseStatus
{
    public LicenseStateType State { get; set; }

    public int? DaysRemaining { get; set; }

    public DateTime TrialStartDate { get; set; }

    public string LicensedTo { get; set; } = string.Empty;

    public string LicenseId { get; set; } = string.Empty;
}

/// <summary>
/// Shape of license.json, with LicenseData holding the Base64 license text.
/// </summary>
internal class LicenseState
{
    public DateTime TrialStartDate { get; set; }

    public string LicenseData { get; set; } = string.Empty;
}
