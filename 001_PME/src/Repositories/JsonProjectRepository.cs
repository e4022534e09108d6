/*
 * Saves and loads project documents as indented JSON. Save stamps the file type and current
 * version fields, writes to a .tmp file beside the target, and reads that file back through Load
 * so every format and content check runs on what was written. Only then does it put the file in
 * place, keeping the previous file as .bak. Load rejects missing files, bad JSON, a wrong file
 * type, unsupported format versions and documents that fail UpmxDocumentValidator.
 */
using PME.Storage;
using PME.Storage.FileModels;
using System;
using System.IO;
using System.Text.Json;

namespace PME.Repositories
{
    public class JsonProjectRepository : IProjectRepository
    {
        public void Save(UpmxDocument document, string filePath)
        {
            // Because of this stamping, a document loaded from an older compatible minor version
            // is saved at the current format version.
            document.FileType = "UPMX";
            document.FormatVersion = UpmxFormatInfo.CurrentFormatVersion;
            document.EngineVersion = UpmxFormatInfo.CurrentEngineVersion;

            var options = new JsonSerializerOptions
            {
                WriteIndented = true
            };

            var json = JsonSerializer.Serialize(document, options);

            // GetDirectoryName gives null for a root path or null input; for a bare file name it
            // gives an empty string, and Path.Combine then yields a path relative to the current
            // directory.
            var directory = Path.GetDirectoryName(filePath)
                ?? throw new InvalidOperationException(
                    "The project file path is invalid.");

            var fileName = Path.GetFileName(filePath);

            // Example: book.upmx in a folder becomes book.upmx.tmp in the same folder.
            var tempPath = Path.Combine(
                directory,
                fileName + ".tmp");

            try
            {
                File.WriteAllText(tempPath, json);

                // Round-trips the written file. If it cannot be read back as a valid project, the
                // exception reaches the catch below and the existing project file is left
                // untouched.
                Load(tempPath);

                if (File.Exists(filePath))
                {
                    var backupPath = filePath + ".bak";

                    // File.Replace moves the temp file into place and the old project to .bak,
                    // overwriting any earlier .bak; the final true ignores metadata merge errors.
                    File.Replace(
                        tempPath,
                        filePath,
                        backupPath,
                        true);
                }
                else
                {
                    // With no existing file there is nothing to back up, and File.Replace needs an
                    // existing destination, so a plain move is used.
                    File.Move(tempPath, filePath);
                }
            }
            catch
            {
                // Any failure removes the leftover .tmp and rethrows the original exception; a
                // failed delete is swallowed so it cannot replace that exception.
                if (File.Exists(tempPath))
                {
                    try
                    {
                        File.Delete(tempPath);
                    }
                    catch
                    {
                        // Best-effort temp cleanup.
                    }
                }

                throw;
            }
        }

        public UpmxDocument Load(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(
                    "The UPMXS project file could not be found.",
                    filePath);
            }

            var json = File.ReadAllText(filePath);

            UpmxDocument? document;

            try
            {
                document = JsonSerializer.Deserialize<UpmxDocument>(json);
            }
            catch (JsonException exception)
            {
                throw new InvalidDataException(
                    "The selected file is not a valid UPMXS project file.",
                    exception);
            }

            // Deserialize gives null when the JSON text is the literal null.
            if (document == null)
            {
                throw new InvalidDataException(
                    "The UPMXS project file is empty or could not be read.");
            }

            // The type marker is compared ignoring case, so a lowercase marker also passes.
            if (!string.Equals(
                    document.FileType,
                    "UPMX",
                    StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException(
                    "The selected file is not a valid UPMXS project file.");
            }

            // Example with current version 1.0: "1.0" passes; "1.1" or "2.0" get the newer-version
            // message; "0.9", "1" or "abc" get the generic incompatible message.
            if (!UpmxFormatInfo.IsSupportedFormat(document.FormatVersion))
            {
                if (UpmxFormatInfo.IsFutureVersion(document.FormatVersion))
                {
                    throw new NotSupportedException(
                        $"This project was created with a newer UPMXS format version " +
                        $"'{document.FormatVersion}'.\n\n" +
                        $"This version of UPMXS Explorer supports up to " +
                        $"'{UpmxFormatInfo.CurrentFormatVersion}'.\n\n" +
                        "Please update UPMXS Explorer before opening this project.");
                }

                throw new NotSupportedException(
                    $"UPMXS format version '{document.FormatVersion}' is invalid " +
                    $"or not compatible with this version of UPMXS Explorer.\n\n" +
                    $"Supported format version: {UpmxFormatInfo.CurrentFormatVersion}.");
            }

            // Structural checks run last, once the format version is known to be supported.
            UpmxDocumentValidator.Validate(document);

            return document;
        }
    }
}
