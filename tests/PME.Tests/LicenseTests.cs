/*
 * Checks the trial and read-only rules of LicenseService and the refusals of LicenseValidator.
 * Tests that read the status first switch to an empty user data folder, so no licence file from
 * another test applies. The collection runs them one at a time because that folder is set through
 * process-wide environment variables.
 */
using System.Security.Cryptography;
using PME.Services;

namespace PME.Tests;

/// <summary>
/// Job 20: Help > License, the trial and read-only mode.
/// </summary>
[Collection(UserEnvironmentCollection.Name)]
public class LicenseTests
{
    [Fact]
    public void A_new_installation_is_a_trial_with_11_days_and_full_access()
    {
        StandInServerFixture.UseNewUserDataFolders();
        var service = new LicenseService();

        var status = service.GetStatus();

        Assert.Equal(LicenseStateType.Trial, status.State);
        Assert.Equal(11, status.DaysRemaining);
        Assert.True(service.IsFeatureAccessAllowed());
        Assert.False(service.IsReadOnlyMode());
    }

    [Fact]
    public void A_trial_that_started_11_days_ago_is_expired_and_read_only()
    {
        var folder = StandInServerFixture.UseNewUserDataFolders();
        var service = new LicenseService();

        StartTrial(folder, daysAgo: 10);
        // The same service instance reports 1 day and then expiry after the file is rewritten, so
        // the status follows license.json as it stands when GetStatus is called: 11 days minus 10
        // elapsed leaves 1.
        Assert.Equal(1, service.GetStatus().DaysRemaining);

        StartTrial(folder, daysAgo: 11);
        var status = service.GetStatus();

        Assert.Equal(LicenseStateType.Expired, status.State);
        Assert.Equal(0, status.DaysRemaining);
        Assert.False(service.IsFeatureAccessAllowed());
        Assert.True(service.IsReadOnlyMode());
    }

    [Fact]
    public async Task Activation_refuses_a_blank_key()
    {
        StandInServerFixture.UseNewUserDataFolders();

        await Assert.ThrowsAsync<ArgumentException>(() => new LicenseService().ActivateAsync("  "));
    }

    [Fact]
    public void The_validator_refuses_the_wrong_product_or_a_signature_that_does_not_match()
    {
        var validator = new LicenseValidator();
        var license = new UpmxLicense
        {
            LicenseId = "L-1",
            LicensedTo = "Ana",
            Email = "ana@example.com",
            IssuedAt = DateTime.UtcNow,
            Signature = Convert.ToBase64String(RandomNumberGenerator.GetBytes(384))
        };

        // With no Product set and random signature bytes, validation fails; setting Product still
        // fails because the signature cannot match.
        Assert.False(validator.Validate(license));

        license.Product = "UPMX Team";
        Assert.False(validator.Validate(license));
    }

    private static void StartTrial(string folder, int daysAgo)
    {
        // Writes the trial start as a round-trip UTC timestamp, with an empty LicenseData meaning
        // no activated licence.
        File.WriteAllText(
            Path.Combine(folder, "license.json"),
            $"{{\"TrialStartDate\":\"{DateTime.UtcNow.AddDays(-daysAgo):O}\",\"LicenseData\":\"\"}}");
    }
}
