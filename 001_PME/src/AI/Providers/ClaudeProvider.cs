/*
 * Claude provider that stores a credential and, once a non-blank one is set, echoes the prompt
 * back locally without calling any service.
 */
namespace PME.AI.Providers;

public class ClaudeProvider : IAIProvider
{
    private string _credential = string.Empty;

    public string Name => "Claude";

    public bool RequiresCredential => true;

    public void SetCredential(string credential)
    {
        // Null becomes empty, so GenerateAsync then reports the credential as not configured.
        _credential = credential ?? string.Empty;
    }

    public Task<string> GenerateAsync(string prompt)
    {
        if (string.IsNullOrWhiteSpace(_credential))
        {
            throw new InvalidOperationException(
                "Claude credential has not been configured.");
        }

        return Task.FromResult(
            $"Claude provider received: {prompt}");
    }
}
