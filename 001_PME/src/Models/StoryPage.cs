using PME.Core.Base;

namespace PME.Models;

public class StoryPage : KnowledgeObject
{
    public int PageNumber { get; set; }

    public string Content { get; set; } = string.Empty;

    public string Notes { get; set; } = string.Empty;

    /// <summary>
    /// Pages made in the editors have no Name; they are shown as "Page N", as the exporter names them.
    /// </summary>
    public override string DisplayName =>
        string.IsNullOrWhiteSpace(Name)
            ? $"Page {PageNumber}"
            : Name;
}
