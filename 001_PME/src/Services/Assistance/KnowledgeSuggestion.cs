/*
 * One improvement hint. TargetId names the object concerned and stays null for document-level
 * hints such as missing continuation fields.
 */
namespace PME.Services.Assistance;

public class KnowledgeSuggestion
{
    public string Title { get; set; } =
        string.Empty;

    public string Description { get; set; } =
        string.Empty;

    public string Category { get; set; } =
        string.Empty;

    public KnowledgeSuggestionPriority Priority { get; set; } =
        KnowledgeSuggestionPriority.Low;

    public Guid? TargetId { get; set; }
}
