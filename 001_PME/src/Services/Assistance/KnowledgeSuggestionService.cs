/*
 * Audits a document for gaps and returns improvement suggestions. Four checks run in sequence,
 * each appending to one shared list. They look for missing continuation fields, Critical or
 * Important objects with no relationships, objects without descriptions, and objects with an
 * ExchangeId but no source. Each object check enumerates all knowledge objects again, so one
 * object can produce several suggestions. The combined list is sorted by priority, highest
 * underlying enum value first, then by title.
 */
using PME.Core.Base;
using PME.Storage.FileModels;

namespace PME.Services.Assistance;

public class KnowledgeSuggestionService
{
    public List<KnowledgeSuggestion> Analyze(
        UpmxDocument document)
    {
        var suggestions = new List<KnowledgeSuggestion>();

        // A null document gives an empty list rather than an exception.
        if (document == null)
        {
            return suggestions;
        }

        CheckContinuationContext(
            document,
            suggestions);

        CheckRelationships(
            document,
            suggestions);

        CheckKnowledgeDescriptions(
            document,
            suggestions);

        CheckProvenance(
            document,
            suggestions);

        // OrderByDescending on the enum compares its underlying numeric values. Equal priorities
        // are ordered by Title.
        return suggestions
            .OrderByDescending(
                suggestion => suggestion.Priority)
            .ThenBy(
                suggestion => suggestion.Title)
            .ToList();
    }

    /// <summary>
    /// Goal and NextStep gaps are High priority, and a missing CurrentState is Medium.
    /// Whitespace-only text counts as missing.
    /// </summary>
    private static void CheckContinuationContext(
        UpmxDocument document,
        List<KnowledgeSuggestion> suggestions)
    {
        if (string.IsNullOrWhiteSpace(
            document.ContinuationContext.ProjectGoal))
        {
            suggestions.Add(new KnowledgeSuggestion
            {
                Title =
                    "Add Project Goal",
                Description =
                    "The project does not currently have a clear Project Goal.",
                Category =
                    "Continuation Context",
                Priority =
                    KnowledgeSuggestionPriority.High
            });
        }

        if (string.IsNullOrWhiteSpace(
            document.ContinuationContext.NextStep))
        {
            suggestions.Add(new KnowledgeSuggestion
            {
                Title =
                    "Add Next Step",
                Description =
                    "The project does not currently record the immediate next action.",
                Category =
                    "Continuation Context",
                Priority =
                    KnowledgeSuggestionPriority.High
            });
        }

        if (string.IsNullOrWhiteSpace(
            document.ContinuationContext.CurrentState))
        {
            suggestions.Add(new KnowledgeSuggestion
            {
                Title =
                    "Describe Current State",
                Description =
                    "The project does not currently explain where the work stands.",
                Category =
                    "Continuation Context",
                Priority =
                    KnowledgeSuggestionPriority.Medium
            });
        }
    }

    private static void CheckRelationships(
        UpmxDocument document,
        List<KnowledgeSuggestion> suggestions)
    {
        // Includes KnowledgeItems.
        var allObjects =
            GetAllKnowledgeObjects(document);

        // Every relationship contributes both ends to the set. An object counts as related if it
        // appears as either source or target, and repeated ids collapse into one entry.
        var relatedIds =
            document.Relationships
                .SelectMany(
                    relationship => new[]
                    {
                        relationship.SourceId,
                        relationship.TargetId
                    })
                .ToHashSet();

        foreach (var item in allObjects)
        {
            // Reference items are never flagged here. An unlinked Critical item gets High
            // priority, and an unlinked Important item gets Medium.
            if (item.Importance ==
                PME.Enums.KnowledgeImportance.Critical ||
                item.Importance ==
                PME.Enums.KnowledgeImportance.Important)
            {
                if (!relatedIds.Contains(item.Id))
                {
                    suggestions.Add(new KnowledgeSuggestion
                    {
                        Title =
                            $"Review relationships for '{item.DisplayName}'",
                        Description =
                            "This important knowledge item has no recorded relationship to other project knowledge.",
                        Category =
                            "Relationships",
                        Priority =
                            item.Importance ==
                            PME.Enums.KnowledgeImportance.Critical
                                ? KnowledgeSuggestionPriority.High
                                : KnowledgeSuggestionPriority.Medium,
                        TargetId =
                            item.Id
                    });
                }
            }
        }
    }

    /// <summary>
    /// Any object with a blank or whitespace description gets a Low suggestion, whatever its
    /// importance.
    /// </summary>
    private static void CheckKnowledgeDescriptions(
        UpmxDocument document,
        List<KnowledgeSuggestion> suggestions)
    {
        var allObjects =
            GetAllKnowledgeObjects(document);

        foreach (var item in allObjects)
        {
            if (string.IsNullOrWhiteSpace(
                item.Description))
            {
                suggestions.Add(new KnowledgeSuggestion
                {
                    Title =
                        $"Describe '{item.DisplayName}'",
                    Description =
                        "This knowledge item does not currently have a description.",
                    Category =
                        "Knowledge Quality",
                    Priority =
                        KnowledgeSuggestionPriority.Low,
                    TargetId =
                        item.Id
                });
            }
        }
    }

    /// <summary>
    /// Only objects with a non-blank ExchangeId are checked. Objects without one never get a
    /// provenance suggestion.
    /// </summary>
    private static void CheckProvenance(
        UpmxDocument document,
        List<KnowledgeSuggestion> suggestions)
    {
        var allObjects =
            GetAllKnowledgeObjects(document);

        foreach (var item in allObjects)
        {
            if (!string.IsNullOrWhiteSpace(
                item.ExchangeId) &&
                string.IsNullOrWhiteSpace(
                    item.Source))
            {
                suggestions.Add(new KnowledgeSuggestion
                {
                    Title =
                        $"Add source for '{item.DisplayName}'",
                    Description =
                        "This imported knowledge item has an ExchangeId but no recorded source.",
                    Category =
                        "Provenance",
                    Priority =
                        KnowledgeSuggestionPriority.Low,
                    TargetId =
                        item.Id
                });
            }
        }
    }

    /// <summary>
    /// Uses the same list order as KnowledgeSearchService: Characters first, KnowledgeItems last.
    /// </summary>
    private static IEnumerable<KnowledgeObject>
        GetAllKnowledgeObjects(
            UpmxDocument document)
    {
        return document.Characters
            .Cast<KnowledgeObject>()
            .Concat(document.Stories)
            .Concat(document.Pages)
            .Concat(document.Assets)
            .Concat(document.Tasks)
            .Concat(document.Decisions)
            .Concat(document.KnowledgeItems);
    }
}
