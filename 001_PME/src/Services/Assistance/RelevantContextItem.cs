/*
 * A flattened, text-only snapshot of one search hit as it appears in the prompt. RelevanceScore
 * holds the search score that decided its rank.
 */
namespace PME.Services.Assistance;

public class RelevantContextItem
{
    public Guid Id { get; set; }

    public string ExchangeId { get; set; } =
        string.Empty;

    public string Type { get; set; } =
        string.Empty;

    public string Name { get; set; } =
        string.Empty;

    public string Description { get; set; } =
        string.Empty;

    public string Importance { get; set; } =
        string.Empty;

    public string Source { get; set; } =
        string.Empty;

    public string SourceReference { get; set; } =
        string.Empty;

    public int RelevanceScore { get; set; }
}
