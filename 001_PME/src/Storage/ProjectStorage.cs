/*
 * Writes and reads a document as indented JSON without JsonProjectRepository's checks. Save
 * overwrites the file directly with no temp file or backup. Load returns null for a missing file,
 * skips file type, version and content checks, and lets JSON errors propagate.
 */
using System.IO;
using System.Text.Json;
using PME.Storage.FileModels;

namespace PME.Storage
{
    public class ProjectStorage
    {
        public void Save(UpmxDocument document, string filePath)
        {
            var json = JsonSerializer.Serialize(
                document,
                new JsonSerializerOptions
                {
                    WriteIndented = true
                });

            File.WriteAllText(filePath, json);
        }

        public UpmxDocument? Load(string filePath)
        {
            if (!File.Exists(filePath))
                return null;

            var json = File.ReadAllText(filePath);

            return JsonSerializer.Deserialize<UpmxDocument>(json);
        }
    }
}
