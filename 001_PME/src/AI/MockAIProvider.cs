/*
 * Offline provider that needs no credential, ignores any it is given, and echoes the prompt in a
 * fixed reply.
 */
namespace PME.AI;

public class MockAIProvider : IAIProvider
{
    public string Name => "Mock AI";

    public bool RequiresCredential => false;

    public void SetCredential(string credential)
    {
    }

    public Task<string> GenerateAsync(string prompt)
    {
        return Task.FromResult(
            $"Mock AI response for: {prompt}");
    }
}
