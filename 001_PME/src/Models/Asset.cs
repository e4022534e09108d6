/*
 * Holds an asset's metadata and its file data, along with computed properties that `[JsonIgnore]`
 * keeps out of JSON. A "Portable" storage mode, compared case-insensitively, means the bytes live
 * in FileContent. Any other mode means FilePath points at a file on disk. FileExists and FileSize
 * both depend on that choice.
 */
using PME.Core.Base;
using System.IO;
using System.Text.Json.Serialization;

namespace PME.Models;

public class Asset : KnowledgeObject
{
    public string AssetType { get; set; } =
        string.Empty;

    public string StorageMode { get; set; } =
        string.Empty;

    public string FileName { get; set; } =
        string.Empty;

    public string FilePath { get; set; } =
        string.Empty;

    public string FileExtension { get; set; } =
        string.Empty;

    public string MediaType { get; set; } =
        string.Empty;

    public byte[] FileContent { get; set; } =
        Array.Empty<byte>();

    public int PixelWidth { get; set; }

    public int PixelHeight { get; set; }

    public double DpiX { get; set; }

    public double DpiY { get; set; }

    public DateTime AddedOn { get; set; } =
        DateTime.UtcNow;

    public string Role { get; set; } =
        "Reference";

    public string CustomRole { get; set; } =
        string.Empty;

    public string ApprovalStatus { get; set; } =
        "Draft";

    [JsonIgnore]
    public bool IsImage =>
        string.Equals(
            AssetType,
            "Image",
            StringComparison
                .OrdinalIgnoreCase);

    [JsonIgnore]
    public bool IsPortable =>
        string.Equals(
            StorageMode,
            "Portable",
            StringComparison
                .OrdinalIgnoreCase);

    /// <summary>
    /// Portable assets report true without looking at FileContent at all. Other assets need a
    /// non-blank path to a file that exists, and the disk is checked on every read.
    /// </summary>
    [JsonIgnore]
    public bool FileExists =>
        IsPortable ||
        (!string.IsNullOrWhiteSpace(FilePath) &&
         File.Exists(FilePath));

    /// <summary>
    /// For portable assets this is the embedded byte count. For other assets it is the on-disk
    /// length, or 0 when the file is missing.
    /// </summary>
    [JsonIgnore]
    public long FileSize =>
        IsPortable
            ? FileContent.LongLength
            : (FileExists
                ? new FileInfo(FilePath)
                    .Length
                : 0);

    /// <summary>
    /// A Role of "custom" (any case) with CustomRole "Cover" shows "Cover". If CustomRole is blank,
    /// the Role text itself is shown.
    /// </summary>
    [JsonIgnore]
    public string DisplayRole =>
        string.Equals(
            Role,
            "Custom",
            StringComparison
                .OrdinalIgnoreCase) &&
        !string.IsNullOrWhiteSpace(
            CustomRole)
            ? CustomRole
            : Role;

    public override string Icon =>
        IsImage
            ? "🖼"
            : base.Icon;
}
