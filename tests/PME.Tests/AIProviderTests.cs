/*
 * Tests provider selection, the credential store, the credential check in the Gemini and Claude
 * providers, and the saving of AI settings. AIProviderManager reads its choice from the
 * AIProviderSettings it is given, so changing Settings.IsEnabled takes effect on the next
 * GetSelectedProvider call.
 */
using PME.AI;
using PME.AI.Providers;

namespace PME.Tests;

/// <summary>
/// Job 16: AI > AI Provider, AI Credentials and Test AI.
/// </summary>
public class AIProviderTests
{
    [Fact]
    public void The_manager_selects_a_registered_provider_refuses_an_unknown_one_and_gives_none_when_disabled()
    {
        var registry = new AIProviderRegistry();
        var mock = new MockAIProvider();
        var gemini = new GeminiProvider();
        registry.Register(mock);
        registry.Register(gemini);
        var manager = new AIProviderManager(registry, new AIProviderSettings());

        // With fresh settings and nothing chosen yet, the mock provider is the selection.
        Assert.Same(mock, manager.GetSelectedProvider());

        // The lower-case 'gemini' still selects GeminiProvider, so names match ignoring case, and
        // the text as typed is what gets stored.
        manager.SelectProvider("gemini");
        Assert.Same(gemini, manager.GetSelectedProvider());

        // An unknown name throws and leaves the earlier selection in place.
        Assert.Throws<InvalidOperationException>(() => manager.SelectProvider("Nobody"));
        Assert.Equal("gemini", manager.Settings.SelectedProvider);

        manager.Settings.IsEnabled = false;
        Assert.Null(manager.GetSelectedProvider());
    }

    [Fact]
    public void The_credential_store_ignores_case()
    {
        var store = new AIProviderCredentialStore();

        store.SetCredential("OpenAI", "key-1");

        Assert.True(store.HasCredential("openai"));
        Assert.Equal("key-1", store.GetCredential("OPENAI"));

        store.RemoveCredential("openAI");
        Assert.Null(store.GetCredential("OpenAI"));
    }

    [Fact]
    public async Task Gemini_and_Claude_refuse_to_run_without_a_credential_and_answer_with_one()
    {
        IAIProvider[] providers = [new GeminiProvider(), new ClaudeProvider()];

        foreach (var provider in providers)
        {
            // Without a credential, each provider throws before doing any work; once one is set,
            // it answers with the prompt echoed back under its own name.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => provider.GenerateAsync("Hi"));
            Assert.Equal($"{provider.Name} credential has not been configured.", error.Message);

            provider.SetCredential("key");
            Assert.Equal($"{provider.Name} provider received: Hi", await provider.GenerateAsync("Hi"));
        }
    }
}

/// <summary>
/// The settings file lives in the user's ApplicationData folder.
/// </summary>
[Collection(UserEnvironmentCollection.Name)]
public class AISettingsTests
{
    [Fact]
    public void The_settings_service_saves_and_loads_the_selection()
    {
        // The first Load below must return the default 'Mock AI', so this call comes before any
        // AISettingsService is used.
        StandInServerFixture.UseNewUserDataFolders();

        Assert.Equal("Mock AI", new AISettingsService().Load().SelectedProvider);

        new AISettingsService().Save(new AIProviderSettings { SelectedProvider = "Claude", IsEnabled = false });
        var loaded = new AISettingsService().Load();

        Assert.Equal("Claude", loaded.SelectedProvider);
        Assert.False(loaded.IsEnabled);
    }
}
