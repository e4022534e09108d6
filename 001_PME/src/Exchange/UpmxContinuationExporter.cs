/*
 * Turns a UpmxDocument into a UpmxExchangePackage. It copies the project and continuation fields
 * and the progress data, then adds one knowledge item for each object in the document's
 * collections. Last, it adds the relationships whose two ends can both be found. Only BuildPackage
 * is public, and it calls the private static helpers. Relationship ends are looked up in the
 * document by Id, not in the package being built.
 */
using PME.Core.Base;
using PME.Models;
using PME.Storage.FileModels;

namespace PME.Exchange;

public class UpmxContinuationExporter
{
    public UpmxExchangePackage BuildPackage(UpmxDocument document)
    {
        // The collection expressions build new lists for the package. ExchangeVersion, SourceAI
        // and the summary are fixed strings that are set the same way for every document.
        var package = new UpmxExchangePackage
        {
            ExchangeVersion = "1.0",
            ProjectName = document.Project.Name,
            ProjectPurpose = document.Project.Description,
            CurrentGoal = document.ContinuationContext.ProjectGoal,
            CurrentState = document.ContinuationContext.CurrentState,
            CurrentTask = document.ContinuationContext.CurrentTask,
            NextStep = document.ContinuationContext.NextStep,
            ProjectProgress = BuildProjectProgress(document.ProjectProgress),
            CriticalDecisions = [.. document.ContinuationContext.CriticalDecisions],
            Constraints = [.. document.ContinuationContext.Constraints],
            Blockers = [.. document.ContinuationContext.Blockers],
            SourceAI = "UPMXS",
            SourceConversationSummary = "Continuation package exported from UPMXS project memory."
        };

        // Knowledge items and relationships go into separate package lists. Relationship lookup
        // reads from the document, so neither call uses the other's output.
        AddKnowledgeItems(package, document);
        AddRelationships(package, document);

        return package;
    }

    private static ExchangeProjectProgress BuildProjectProgress(ProjectProgress progress)
    {
        // Stages are mapped one to one and keep their order. OverallProgress is copied as it is,
        // including null.
        return new ExchangeProjectProgress
        {
            OverallProgress = progress.OverallProgress,
            CurrentStage = progress.CurrentStage,
            Stages = progress.Stages.Select(stage => new ExchangeProjectStageProgress
            {
                Name = stage.Name,
                Progress = stage.Progress,
                Status = stage.Status
            }).ToList()
        };
    }

    private static void AddKnowledgeItems(UpmxExchangePackage package, UpmxDocument document)
    {
        // Items are added by kind in a fixed order: characters, stories, pages, assets, tasks,
        // decisions, then generic items. Within each kind they keep the document's order.
        foreach (var character in document.Characters)
        {
            package.KnowledgeItems.Add(CreateKnowledgeItem("Character", character));
        }

        foreach (var story in document.Stories)
        {
            package.KnowledgeItems.Add(CreateKnowledgeItem("Story", story));
        }

        // Pages are built here, not through CreateKnowledgeItem, because they also carry
        // PageNumber and Notes. An unnamed page 3, for example, is exported as "Page 3".
        foreach (var page in document.Pages)
        {
            package.KnowledgeItems.Add(new ExchangeKnowledgeItem
            {
                Type = "Page",
                Name = string.IsNullOrWhiteSpace(page.Name) ? $"Page {page.PageNumber}" : page.Name,
                Description = page.Content,
                Importance = page.Importance.ToString(),
                CustomFields = new Dictionary<string, object?>
                {
                    ["PageNumber"] = page.PageNumber,
                    ["Notes"] = page.Notes
                }
            });
        }

        foreach (var asset in document.Assets)
        {
            package.KnowledgeItems.Add(CreateKnowledgeItem("Asset", asset));
        }

        foreach (var task in document.Tasks)
        {
            package.KnowledgeItems.Add(CreateKnowledgeItem("Task", task));
        }

        foreach (var decision in document.Decisions)
        {
            package.KnowledgeItems.Add(CreateKnowledgeItem("Decision", decision));
        }

        // Generic items keep their own Type string. Their string custom fields are copied into a
        // new dictionary with object values.
        foreach (var item in document.KnowledgeItems)
        {
            package.KnowledgeItems.Add(new ExchangeKnowledgeItem
            {
                Type = item.Type,
                Name = item.Name,
                Description = item.Description,
                Importance = item.Importance.ToString(),
                CustomFields = item.CustomFields.ToDictionary(field => field.Key, field => (object?)field.Value)
            });
        }
    }

    /// <summary>
    /// Every kind that goes through here gets an empty CustomFields dictionary. Importance is
    /// written as its ToString text.
    /// </summary>
    private static ExchangeKnowledgeItem CreateKnowledgeItem(string type, KnowledgeObject item)
    {
        return new ExchangeKnowledgeItem
        {
            Type = type,
            Name = item.Name,
            Description = item.Description,
            Importance = item.Importance.ToString(),
            CustomFields = new Dictionary<string, object?>()
        };
    }

    /// <summary>
    /// Relationships are written by the name the package gives each item (DisplayName, so a page
    /// with no Name is "Page N"), not Id, so two objects sharing a name become indistinguishable in
    /// the package.
    /// </summary>
    private static void AddRelationships(UpmxExchangePackage package, UpmxDocument document)
    {
        foreach (var relationship in document.Relationships)
        {
            // Each end of each relationship is a linear scan over every collection, so the cost
            // grows with relationships times objects.
            var source = FindKnowledgeObject(document, relationship.SourceId);
            var target = FindKnowledgeObject(document, relationship.TargetId);

            // If either end's Id matches no object, the relationship is skipped and nothing is
            // reported.
            if (source is not null && target is not null)
            {
                package.Relationships.Add(new ExchangeRelationshipItem
                {
                    SourceName = source.DisplayName,
                    TargetName = target.DisplayName,
                    RelationshipType = relationship.Type.ToString()
                });
            }
        }
    }

    private static KnowledgeObject? FindKnowledgeObject(UpmxDocument document, Guid id)
    {
        // Collections are searched in the same order used for export. If an Id appears twice, the
        // first match wins.
        return document.Characters.Cast<KnowledgeObject>()
            .Concat(document.Stories)
            .Concat(document.Pages)
            .Concat(document.Assets)
            .Concat(document.Tasks)
            .Concat(document.Decisions)
            .Concat(document.KnowledgeItems)
            .FirstOrDefault(item => item.Id == id);
    }
}
