/*
 * Makes image Asset records from files on disk. A linked asset keeps the full path and has empty
 * content. A portable asset keeps the file's bytes and has an empty path. Both go through Create,
 * which checks the path, checks that the file exists, and checks the extension.
 */
using PME.Models;

namespace PME.Images;

public class ImageAssetService
{
    /// <summary>
    /// Matching ignores case, so ".PNG" is accepted.
    /// </summary>
    private static readonly HashSet<string> SupportedExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".png", ".jpg", ".jpeg", ".webp"
    };

    public bool IsSupported(string filePath)
    {
        // A path with no extension gives an empty string, which is not in the set.
        return SupportedExtensions.Contains(Path.GetExtension(filePath));
    }

    public Asset CreateLinked(string filePath)
    {
        return Create(filePath, "Linked", Array.Empty<byte>());
    }

    public Asset CreatePortable(string filePath)
    {
        return Create(filePath, "Portable", File.ReadAllBytes(filePath));
    }

    private Asset Create(string filePath, string storageMode, byte[] content)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new ArgumentException("An image file path is required.", nameof(filePath));
        }

        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException("The selected image could not be found.", filePath);
        }

        if (!IsSupported(filePath))
        {
            throw new NotSupportedException("Supported image formats are PNG, JPG/JPEG and WebP.");
        }

        // The extension is lowercased so that GetMediaType's case-sensitive switch matches, for
        // example ".JPG" to image/jpeg.
        var extension = Path.GetExtension(filePath).ToLowerInvariant();

        return new Asset
        {
            Name = Path.GetFileNameWithoutExtension(filePath),
            Description = "Image asset",
            AssetType = "Image",
            StorageMode = storageMode,
            FileName = Path.GetFileName(filePath),
            FilePath = storageMode == "Linked" ? Path.GetFullPath(filePath) : string.Empty,
            FileExtension = extension,
            MediaType = GetMediaType(extension),
            FileContent = content
        };
    }

    private static string GetMediaType(string extension)
    {
        // Create calls this only after IsSupported passes, so the fallback is reached only for
        // other callers.
        return extension switch
        {
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".webp" => "image/webp",
            _ => "application/octet-stream"
        };
    }
}
