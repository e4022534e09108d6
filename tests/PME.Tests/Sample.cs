/*
 * Builds a new, fully populated project on every call, so each test can change it freely. It holds
 * one item in each of the seven item lists, two relationships, two progress stages and filled
 * continuation fields. Other tests read exact values from it by index, so changing counts, order,
 * names or links here changes what they expect.
 */
using PME.Enums;
using PME.Models;
using PME.Relationships;
using PME.Services.Projects;
using PME.Storage.FileModels;

namespace PME.Tests;

/// <summary>
/// A project as File > New Project makes it, holding one item of each kind (the page nameless, as
/// the page editors make it), two relationships, progress stages and continuation fields.
/// </summary>
internal static class Sample
{
    public static UpmxDocument Document()
    {
        var document = new UpmxDocument
        {
            Project = new ProjectService().CreateProject("Lighthouse", "Ana")
        };
        document.Project.Description = "A picture book about a lighthouse.";

        var mira = new Character { Name = "Mira", Description = "The keeper's daughter.", Species = "Human" };
        var storm = new Story { Name = "The Storm", Description = "Night of the storm.", Genre = "Adventure" };
        // The page is given no Name; ProjectFileTests expects its DisplayName to read "Page 3",
        // built from PageNumber.
        var page = new StoryPage { PageNumber = 3, Content = "Waves climb the rocks.", Notes = "Wide shot" };
        var cover = new Asset { Name = "Cover", AssetType = "Image", StorageMode = "Portable", FileContent = [1, 2, 3] };
        var ending = new ProjectTask { Name = "Draft the ending", Description = "Two options." };
        var style = new Decision
        {
            Name = "Watercolour style",
            Description = "Soft washes.",
            Importance = KnowledgeImportance.Critical
        };
        var harbor = new GenericKnowledgeItem
        {
            Type = "Setting",
            Name = "Harbor",
            Description = "Fishing harbor below the light.",
            CustomFields = { ["Era"] = "1900s" }
        };

        document.Characters.Add(mira);
        document.Stories.Add(storm);
        document.Pages.Add(page);
        document.Assets.Add(cover);
        document.Tasks.Add(ending);
        document.Decisions.Add(style);
        document.KnowledgeItems.Add(harbor);

        document.Relationships.Add(new Relationship
        {
            SourceId = mira.Id, TargetId = storm.Id, Type = RelationshipType.AppearsIn
        });
        // The page-to-generic-item link lets the lens be checked from both ends and brings the
        // generic item into relationship lookups.
        document.Relationships.Add(new Relationship
        {
            SourceId = page.Id, TargetId = harbor.Id, Type = RelationshipType.References
        });

        document.ProjectProgress.OverallProgress = 40;
        document.ProjectProgress.CurrentStage = "Drafting";
        document.ProjectProgress.Stages =
        [
            new ProjectStageProgress { Name = "Outline", Progress = 100, Status = "Done" },
            new ProjectStageProgress { Name = "Drafting", Progress = 40, Status = "In progress" }
        ];

        var continuation = document.ContinuationContext;
        continuation.ProjectGoal = "Finish the book by spring.";
        continuation.CurrentState = "Pages 1 to 3 drafted.";
        continuation.CurrentTask = "Page 4";
        continuation.NextStep = "Sketch the rescue.";
        continuation.Blockers = ["No ending yet"];
        continuation.Constraints = ["32 pages"];
        continuation.CriticalDecisions = ["Watercolour style"];

        return document;
    }
}
