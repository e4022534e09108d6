namespace PME.Models;

/// <summary>
/// What another assistant needs to carry the project on; empty until the user or an import fills it.
/// </summary>
public class ContinuationContext
{
    public string ProjectGoal { get; set; } = string.Empty;

    public string CurrentState { get; set; } = string.Empty;

    public string CurrentTask { get; set; } = string.Empty;

    public string NextStep { get; set; } = string.Empty;

    public List<string> Blockers { get; set; } = [];

    public List<string> Constraints { get; set; } = [];

    public List<string> CriticalDecisions { get; set; } = [];
}
