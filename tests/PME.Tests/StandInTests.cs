/*
 * Runs licence activation and the OpenAI provider against the local server that
 * StandInServerFixture starts. It checks that a refused activation leaves the trial as it was, and
 * that the provider needs a credential before it answers.
 */
using PME.AI.Providers;
using PME.Services;

namespace PME.Tests;

/// <summary>
/// Jobs 16 and 20 against the stand-in server: the OpenAI provider and licence activation.
/// </summary>
[Collection(UserEnvironmentCollection.Name)]
public class StandInTests
{
    [Fact]
    public async Task Activation_is_refused_with_the_servers_message_and_the_trial_stays()
    {
        var dataFolder = StandInServerFixture.UseNewUserDataFolders();
        var licenseService = new LicenseService();

        var error = await Assert.ThrowsAsync<InvalidOperationException>(
            () => licenseService.ActivateAsync("UPMX-1234-5678"));

        Assert.Contains("stand-in licence server", error.Message);

        var status = licenseService.GetStatus();
        Assert.Equal(LicenseStateType.Trial, status.State);
        Assert.Equal(11, status.DaysRemaining);
        Assert.Empty(status.LicensedTo);
        // The space after the colon matches indented JSON as the service writes it, with the
        // licence data still empty after the refusal.
        Assert.Contains("\"LicenseData\": \"\"", File.ReadAllText(Path.Combine(dataFolder, "license.json")));
    }

    [Fact]
    public async Task OpenAI_provider_answers_through_the_chat_API_only_with_a_credential()
    {
        var provider = new OpenAIProvider();

        var error = await Assert.ThrowsAsync<InvalidOperationException>(
            () => provider.GenerateAsync("Hello UPMXS"));
        Assert.Equal("OpenAI credential has not been configured.", error.Message);

        provider.SetCredential("test-credential");

        // Once a credential is set, the reply echoes the prompt from the server at
        // OPENAI_BASE_URL.
        Assert.Equal("Stand-in reply to: Hello UPMXS", await provider.GenerateAsync("Hello UPMXS"));
    }
}
