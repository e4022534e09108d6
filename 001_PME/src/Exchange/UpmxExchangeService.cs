/*
 * Reads and writes exchange packages as JSON files, reading property names case-insensitively and
 * writing indented text.
 */
using System.Text.Json;

namespace PME.Exchange;

public class UpmxExchangeService
{
    public UpmxExchangePackage LoadFromJson(string filePath)
    {
        string json = File.ReadAllText(filePath);

        JsonSerializerOptions options = new()
        {
            PropertyNameCaseInsensitive = true
        };

        // A file holding only JSON null yields an empty package instead of null. Malformed JSON
        // still throws.
        return JsonSerializer.Deserialize<UpmxExchangePackage>(json, options)
               ?? new UpmxExchangePackage();
    }

    public void SaveToJson(UpmxExchangePackage package, string filePath)
    {
        JsonSerializerOptions options = new()
        {
            WriteIndented = true
        };

        string json = JsonSerializer.Serialize(package, options);
        File.WriteAllText(filePath, json);
    }
}
