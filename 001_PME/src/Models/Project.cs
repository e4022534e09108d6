using PME.Core.Base;

namespace PME.Models;

/// <summary>
/// The project at the root of a document. It holds no file path; ProjectService.SaveProject
/// writes the file.
/// </summary>
public class Project : EntityBase
{
    public string Author { get; set; } = string.Empty;

    /// <summary>
    /// Records the change on the project by updating UpdatedAt.
    /// </summary>
    public void Save()
    {
        Touch();
    }
}
