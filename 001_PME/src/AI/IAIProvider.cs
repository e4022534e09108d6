/*
 * Contract each AI backend implements: a lookup name, credential handling and asynchronous text
 * generation.
 */
namespace PME.AI;

public interface IAIProvider
{
    string Name { get; }

    bool RequiresCredential { get; }

    void SetCredential(string credential);

    Task<string> GenerateAsync(string prompt);
}
