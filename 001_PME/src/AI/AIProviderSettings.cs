namespace PME.AI;

/// <summary>
/// Serialised as JSON by the settings service.
/// </summary>
public class AIProviderSettings
{
    /// <summary>
    /// We do not persist unencrypted API keys here.
    /// </summary>
    public string SelectedProvider { get; set; } = "Mock AI";

    public bool IsEnabled { get; set; } = true;
}
