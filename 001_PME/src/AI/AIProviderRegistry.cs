/*
 * Holds AI providers in registration order and finds one by name, ignoring case.
 */
namespace PME.AI;

public class AIProviderRegistry
{
    private readonly List<IAIProvider> _providers = [];

    public IReadOnlyList<IAIProvider> Providers => _providers;

    public void Register(IAIProvider provider)
    {
        // Skips an instance already registered; a different object with the same name is still
        // added, and lookups return the first.
        if (_providers.Contains(provider))
            return;

        _providers.Add(provider);
    }

    public IAIProvider? GetByName(string name)
    {
        return _providers.FirstOrDefault(
            p => p.Name.Equals(
                name,
                StringComparison.OrdinalIgnoreCase));
    }
}
