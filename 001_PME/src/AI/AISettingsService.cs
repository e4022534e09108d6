/*
 * Loads and saves AIProviderSettings as indented JSON in a "UPMX" folder under the user's
 * application-data directory.
 */
using System.Text.Json;

namespace PME.AI;

public class AISettingsService
{
    private readonly string _settingsPath;

    public AISettingsService()
    {
        var folder = Path.Combine(
            Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData),
            "UPMX");

        // Creates the folder up front so Save can write without checking; this does nothing when
        // the folder exists.
        Directory.CreateDirectory(folder);

        _settingsPath = Path.Combine(
            folder,
            "ai-settings.json");
    }

    public AIProviderSettings Load()
    {
        if (!File.Exists(_settingsPath))
            return new AIProviderSettings();

        // A missing file or a JSON null gives default settings; malformed JSON throws.
        return JsonSerializer.Deserialize<AIProviderSettings>(
                   File.ReadAllText(_settingsPath))
               ?? new AIProviderSettings();
    }

    public void Save(AIProviderSettings settings)
    {
        var json = JsonSerializer.Serialize(
            settings,
            new JsonSerializerOptions
            {
                WriteIndented = true
            });

        File.WriteAllText(_settingsPath, json);
    }
}
