/*
 * Keeps API credentials in memory, keyed by provider name without regard to case, so "openai" and
 * "OpenAI" share one entry.
 */
namespace PME.AI;

public class AIProviderCredentialStore
{
    private readonly Dictionary<string, string> _credentials = new(StringComparer.OrdinalIgnoreCase);

    public void SetCredential(string providerName, string credential)
    {
        _credentials[providerName] = credential;
    }

    public string? GetCredential(string providerName)
    {
        // Returns null rather than throwing when no credential is stored.
        return _credentials.TryGetValue(providerName, out var credential)
            ? credential
            : null;
    }

    public bool HasCredential(string providerName)
    {
        return _credentials.ContainsKey(providerName);
    }

    public void RemoveCredential(string providerName)
    {
        _credentials.Remove(providerName);
    }
}
