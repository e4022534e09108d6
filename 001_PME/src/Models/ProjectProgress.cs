/*
 * Holds nullable overall progress, the current stage name and a progress entry for each stage.
 */
namespace PME.Models;

public class ProjectProgress
{
    public int? OverallProgress { get; set; }

    public string CurrentStage { get; set; } = string.Empty;

    public List<ProjectStageProgress> Stages { get; set; } = [];
}
