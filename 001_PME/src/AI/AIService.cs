/*
 * Sends a prompt to a provider chosen by name, without consulting the settings' enabled flag or
 * selection, and throws when the name is not registered.
 */
namespace PME.AI;

public class AIService
{
    private readonly AIProviderRegistry _registry;

    public AIService(AIProviderRegistry registry)
    {
        _registry = registry;
    }

    public async Task<string> GenerateAsync(
        string providerName,
        string prompt)
    {
        var provider = _registry.GetByName(providerName);

        if (provider == null)
        {
            throw new InvalidOperationException(
                $"AI provider '{providerName}' is not registered.");
        }

        return await provider.GenerateAsync(prompt);
    }
}
