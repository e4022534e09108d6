/*
 * Links the AI settings to the registry: the enabled flag and selected name decide which
 * registered provider callers get.
 */
namespace PME.AI;

public class AIProviderManager
{
    private readonly AIProviderRegistry _registry;

    public AIProviderSettings Settings { get; }

    public AIProviderManager(
        AIProviderRegistry registry,
        AIProviderSettings settings)
    {
        _registry = registry;
        Settings = settings;
    }

    public IAIProvider? GetSelectedProvider()
    {
        if (!Settings.IsEnabled)
            return null;

        // Null also results when the saved name matches no registered provider.
        return _registry.GetByName(Settings.SelectedProvider);
    }

    public void SelectProvider(string providerName)
    {
        var provider = _registry.GetByName(providerName);

        if (provider == null)
            throw new InvalidOperationException(
                $"AI provider '{providerName}' is not registered.");

        // Stores the name as the caller spelled it; lookups ignore case, so it still resolves.
        Settings.SelectedProvider = providerName;
    }
}
