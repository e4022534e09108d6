namespace PME.Models;

/// <summary>
/// One stage of ProjectProgress; Progress may be null when the stage has no figure.
/// </summary>
public class ProjectStageProgress
{
    public string Name { get; set; } = string.Empty;

    public string Status { get; set; } = string.Empty;

    public int? Progress { get; set; }
}
