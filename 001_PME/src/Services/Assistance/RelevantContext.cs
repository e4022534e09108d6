/*
 * Carries what RelevantContextBuilder gathers for one query: the query, continuation fields and
 * progress copied from the document, and the top-ranked items in score order. A null
 * OverallProgress prints as not recorded.
 */
namespace PME.Services.Assistance;

public class RelevantContext
{
    public string Query { get; set; } = string.Empty;

    public string ProjectGoal { get; set; } =
        string.Empty;

    public string CurrentState { get; set; } =
        string.Empty;

    public string CurrentTask { get; set; } =
        string.Empty;

    public string NextStep { get; set; } =
        string.Empty;

    public string CurrentStage { get; set; } =
        string.Empty;

    public int? OverallProgress { get; set; }

    public List<RelevantContextItem> Items { get; set; } =
        new();
}
