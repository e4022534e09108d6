/*
 * Merges an exchange package into an existing document. The continuation context and progress are
 * overwritten, while the project name and description change only when the package supplies
 * non-blank values. Each knowledge item is then imported, followed by each relationship. An item
 * is matched first by exchange id across every collection; only when it has no exchange id is it
 * matched by name within its target collection, or by page number for pages. A match is updated in
 * place and anything else is created. Imported exchange ids are recorded in a map that
 * relationship import reads, so items must be handled before relationships.
 */
using PME.Core.Base;
using PME.Enums;
using PME.Models;
using PME.Relationships;
using PME.Storage.FileModels;
using System.Text.Json;

namespace PME.Exchange;

public class UpmxExchangeImporter
{
    public void Import(
        UpmxExchangePackage package,
        UpmxDocument document)
    {
        // Keys compare case-insensitively, so "Hero-1" and "hero-1" share one entry, and a later
        // item with the same exchange id replaces the earlier Guid. The map lives only for this
        // call.
        var exchangeIdMap =
            new Dictionary<string, Guid>(
                StringComparer.OrdinalIgnoreCase);

        // These context fields are assigned unconditionally, so an empty package value clears what
        // the document held, unlike the name and purpose guarded below.
        document.ContinuationContext.ProjectGoal =
            package.CurrentGoal;

        document.ContinuationContext.CurrentState =
            package.CurrentState;

        document.ContinuationContext.CurrentTask =
            package.CurrentTask;

        document.ContinuationContext.NextStep =
            package.NextStep;

        // The lists are copied into new instances, so later edits to the package lists do not
        // reach the document.
        document.ContinuationContext.Blockers =
            new List<string>(package.Blockers);

        document.ContinuationContext.Constraints =
            new List<string>(package.Constraints);

        document.ContinuationContext.CriticalDecisions =
            new List<string>(package.CriticalDecisions);

        document.ProjectProgress.OverallProgress =
            package.ProjectProgress.OverallProgress;

        document.ProjectProgress.CurrentStage =
            package.ProjectProgress.CurrentStage;

        // Stages are replaced wholesale: existing document stages are discarded, not merged by
        // name.
        document.ProjectProgress.Stages =
            package.ProjectProgress.Stages
                .Select(stage => new ProjectStageProgress
                {
                    Name = stage.Name,
                    Progress = stage.Progress,
                    Status = stage.Status
                })
                .ToList();

        // A blank name or purpose keeps the document's current value.
        if (!string.IsNullOrWhiteSpace(package.ProjectName))
        {
            document.Project.Name =
                package.ProjectName;
        }

        if (!string.IsNullOrWhiteSpace(
            package.ProjectPurpose))
        {
            document.Project.Description =
                package.ProjectPurpose;
        }

        // Items are processed in package order, so a later item with the same exchange id, name or
        // page number updates the object an earlier item created.
        foreach (var item in package.KnowledgeItems)
        {
            var importedObject =
                ImportKnowledgeItem(item, document);

            // A null result means the item was skipped for having a blank name. Items without an
            // exchange id never enter the map and can only be linked by name.
            if (importedObject != null &&
                !string.IsNullOrWhiteSpace(
                    item.ExchangeId))
            {
                exchangeIdMap[item.ExchangeId] =
                    importedObject.Id;
            }
        }

        // Runs after every item is imported so the map is complete when endpoints are resolved.
        foreach (var relationship in package.Relationships)
        {
            ImportRelationship(
                relationship,
                document,
                exchangeIdMap);
        }
    }

    /// <summary>
    /// Returns null only for a blank name. The exchange id lookup spans all collections and runs
    /// before the type is examined, so an item whose id matches an object of another kind updates
    /// that object and its new Type is ignored, except for generic items.
    /// </summary>
    private KnowledgeObject? ImportKnowledgeItem(
        ExchangeKnowledgeItem item,
        UpmxDocument document)
    {
        if (string.IsNullOrWhiteSpace(item.Name))
            return null;

        if (!string.IsNullOrWhiteSpace(item.ExchangeId))
        {
            var existingObject =
                FindKnowledgeObjectByExchangeId(
                    document,
                    item.ExchangeId);

            if (existingObject != null)
            {
                UpdateExistingKnowledgeObject(
                    existingObject,
                    item);

                return existingObject;
            }
        }

        // An unrecognized importance becomes Important.
        var importance = ParseImportance(item.Importance);

        // A blank type becomes "Knowledge", which has no alias and lands in the default branch.
        // rawType keeps its original casing and spacing because it is stored as the generic item's
        // Type.
        var rawType = string.IsNullOrWhiteSpace(item.Type)
            ? "Knowledge"
            : item.Type.Trim();

        var type = NormalizeType(rawType);

        switch (type)
        {
            case "character":
            {
                // Name matching applies only without an exchange id. An item that has an id with
                // no existing match always creates a new object, even when an object of the same
                // name already exists.
                if (string.IsNullOrWhiteSpace(
                    item.ExchangeId))
                {
                    var existing =
                        document.Characters
                            .FirstOrDefault(x =>
                                SameName(
                                    x.Name,
                                    item.Name));

                    if (existing != null)
                    {
                        UpdateExistingKnowledgeObject(
                            existing,
                            item);

                        return existing;
                    }
                }

                var character = new Character
                {
                    Name = item.Name,
                    Description = item.Description,
                    Importance = importance
                };

                ApplyExchangeMetadata(
                    character,
                    item);

                document.Characters.Add(character);

                return character;
            }

            case "story":
            {
                if (string.IsNullOrWhiteSpace(
                    item.ExchangeId))
                {
                    var existing =
                        document.Stories
                            .FirstOrDefault(x =>
                                SameName(
                                    x.Name,
                                    item.Name));

                    if (existing != null)
                    {
                        UpdateExistingKnowledgeObject(
                            existing,
                            item);

                        return existing;
                    }
                }

                var story = new Story
                {
                    Name = item.Name,
                    Description = item.Description,
                    Importance = importance
                };

                ApplyExchangeMetadata(
                    story,
                    item);

                document.Stories.Add(story);

                return story;
            }

            case "page":
            {
                // The number is computed before the lookup because pages are matched by number,
                // not by name: an item named "Page 12" updates an existing page 12 whatever that
                // page is called.
                var pageNumber =
                    GetPageNumber(
                        item,
                        document);

                if (string.IsNullOrWhiteSpace(
                    item.ExchangeId))
                {
                    var existing =
                        document.Pages
                            .FirstOrDefault(x =>
                                x.PageNumber == pageNumber);

                    if (existing != null)
                    {
                        UpdateExistingKnowledgeObject(
                            existing,
                            item);

                        return existing;
                    }
                }

                // Pages keep the item's description in Content; UpdateExistingKnowledgeObject
                // mirrors this for updates.
                var page = new StoryPage
                {
                    Name = item.Name,
                    PageNumber = pageNumber,
                    Content = item.Description,
                    Importance = importance
                };

                ApplyExchangeMetadata(
                    page,
                    item);

                document.Pages.Add(page);

                return page;
            }

            case "asset":
            {
                if (string.IsNullOrWhiteSpace(
                    item.ExchangeId))
                {
                    var existing =
                        document.Assets
                            .FirstOrDefault(x =>
                                SameName(
                                    x.Name,
                                    item.Name));

                    if (existing != null)
                    {
                        UpdateExistingKnowledgeObject(
                            existing,
                            item);

                        return existing;
                    }
                }

                var asset = new Asset
                {
                    Name = item.Name,
                    Description = item.Description,
                    Importance = importance
                };

                ApplyExchangeMetadata(
                    asset,
                    item);

                document.Assets.Add(asset);

                return asset;
            }

            case "task":
            {
                if (string.IsNullOrWhiteSpace(
                    item.ExchangeId))
                {
                    var existing =
                        document.Tasks
                            .FirstOrDefault(x =>
                                SameName(
                                    x.Name,
                                    item.Name));

                    if (existing != null)
                    {
                        UpdateExistingKnowledgeObject(
                            existing,
                            item);

                        return existing;
                    }
                }

                var task = new ProjectTask
                {
                    Name = item.Name,
                    Description = item.Description,
                    Importance = importance
                };

                ApplyExchangeMetadata(
                    task,
                    item);

                document.Tasks.Add(task);

                return task;
            }

            case "decision":
            {
                if (string.IsNullOrWhiteSpace(
                    item.ExchangeId))
                {
                    var existing =
                        document.Decisions
                            .FirstOrDefault(x =>
                                SameName(
                                    x.Name,
                                    item.Name));

                    if (existing != null)
                    {
                        UpdateExistingKnowledgeObject(
                            existing,
                            item);

                        return existing;
                    }
                }

                var decision = new Decision
                {
                    Name = item.Name,
                    Description = item.Description,
                    Importance = importance
                };

                ApplyExchangeMetadata(
                    decision,
                    item);

                document.Decisions.Add(decision);

                return decision;
            }

            default:
            {
                // For types without a dedicated collection, a match needs both the same stored
                // Type and the same name, compared trimmed and case-insensitively against rawType.
                // This lets "Location: Harbor" and "Note: Harbor" coexist.
                if (string.IsNullOrWhiteSpace(
                    item.ExchangeId))
                {
                    var existing =
                        document.KnowledgeItems
                            .FirstOrDefault(x =>
                                SameName(
                                    x.Type,
                                    rawType) &&
                                SameName(
                                    x.Name,
                                    item.Name));

                    if (existing != null)
                    {
                        UpdateExistingKnowledgeObject(
                            existing,
                            item);

                        return existing;
                    }
                }

                var generic = new GenericKnowledgeItem
                {
                    Type = rawType,
                    Name = item.Name,
                    Description = item.Description,
                    Importance = importance,

                    CustomFields =
                        item.CustomFields.ToDictionary(
                            field => field.Key,
                            field =>
                                ConvertCustomFieldValue(
                                    field.Value))
                };

                ApplyExchangeMetadata(
                    generic,
                    item);

                document.KnowledgeItems.Add(generic);

                return generic;
            }
        }
    }

    /// <summary>
    /// Only non-blank values are written, trimmed, so a package item that omits source or reference
    /// leaves the object's existing metadata in place.
    /// </summary>
    private static void ApplyExchangeMetadata(
        KnowledgeObject knowledgeObject,
        ExchangeKnowledgeItem item)
    {
        if (!string.IsNullOrWhiteSpace(
            item.ExchangeId))
        {
            knowledgeObject.ExchangeId =
                item.ExchangeId.Trim();
        }

        if (!string.IsNullOrWhiteSpace(
            item.Source))
        {
            knowledgeObject.Source =
                item.Source.Trim();
        }

        if (!string.IsNullOrWhiteSpace(
            item.SourceReference))
        {
            knowledgeObject.SourceReference =
                item.SourceReference.Trim();
        }
    }

    /// <summary>
    /// Name, importance and description are always overwritten, even with blanks. Importance is
    /// re-parsed, so an update carrying an unrecognized importance resets it to Important. The page
    /// number of an existing page is never changed here.
    /// </summary>
    private static void UpdateExistingKnowledgeObject(
        KnowledgeObject knowledgeObject,
        ExchangeKnowledgeItem item)
    {
        knowledgeObject.Name = item.Name;
        knowledgeObject.Importance =
            ParseImportance(item.Importance);

        knowledgeObject.Description =
            item.Description;

        ApplyExchangeMetadata(
            knowledgeObject,
            item);

        if (knowledgeObject is GenericKnowledgeItem generic)
        {
            // A blank incoming type keeps the current one. A non-blank type is trimmed but not
            // normalized.
            generic.Type =
                string.IsNullOrWhiteSpace(item.Type)
                    ? generic.Type
                    : item.Type.Trim();

            // Custom fields are replaced entirely, so keys absent from the package are dropped.
            generic.CustomFields =
                item.CustomFields.ToDictionary(
                    field => field.Key,
                    field =>
                        ConvertCustomFieldValue(
                            field.Value));
        }

        if (knowledgeObject is StoryPage page)
        {
            // Pages display Content, so it is kept in step with Description.
            page.Content = item.Description;
        }
    }

    private static KnowledgeObject?
        FindKnowledgeObjectByExchangeId(
            UpmxDocument document,
            string exchangeId)
    {
        if (string.IsNullOrWhiteSpace(
            exchangeId))
        {
            return null;
        }

        // Both sides are trimmed and compared case-insensitively. The scan is linear, and the
        // first match in GetAllKnowledgeObjects order wins.
        return GetAllKnowledgeObjects(document)
            .FirstOrDefault(item =>
                string.Equals(
                    item.ExchangeId?.Trim(),
                    exchangeId.Trim(),
                    StringComparison.OrdinalIgnoreCase));
    }

    private static IEnumerable<KnowledgeObject>
        GetAllKnowledgeObjects(
            UpmxDocument document)
    {
        // The concatenation order (characters, stories, pages, assets, tasks, decisions, generic
        // items) decides which object wins when several match. The sequence is lazy, so each call
        // sees objects added earlier in the same import.
        return
            document.Characters
                .Cast<KnowledgeObject>()
                .Concat(document.Stories)
                .Concat(document.Pages)
                .Concat(document.Assets)
                .Concat(document.Tasks)
                .Concat(document.Decisions)
                .Concat(document.KnowledgeItems);
    }

    private static string NormalizeType(string type)
    {
        // Spaces, hyphens and underscores are removed before lowercasing. For example, "Action
        // Item" becomes "actionitem", which maps to "task". "Plot_Point" becomes "plotpoint",
        // which has no alias and is returned as is.
        var normalized =
            type.Trim()
                .Replace(" ", "")
                .Replace("-", "")
                .Replace("_", "")
                .ToLowerInvariant();

        return normalized switch
        {
            "character" => "character",
            "person" => "character",
            "protagonist" => "character",

            "story" => "story",
            "chapter" => "story",
            "scene" => "story",

            "page" => "page",
            "storypage" => "page",
            "bookpage" => "page",

            "asset" => "asset",
            "image" => "asset",
            "illustration" => "asset",
            "document" => "asset",

            "task" => "task",
            "todo" => "task",
            "actionitem" => "task",

            "decision" => "decision",
            "choice" => "decision",

            _ => normalized
        };
    }

    /// <summary>
    /// The page number is taken from the first source that parses: a "PageNumber" custom field,
    /// then the digits in the name, then the next free number.
    /// </summary>
    private static int GetPageNumber(
        ExchangeKnowledgeItem item,
        UpmxDocument document)
    {
        if (item.CustomFields.TryGetValue(
            "PageNumber",
            out var value) &&
            int.TryParse(
                ConvertCustomFieldValue(value),
                out var pageNumber))
        {
            return pageNumber;
        }

        // All digits in the name are joined. "Chapter 3 page 12" yields "312" and therefore page
        // 312. A name without digits gives an empty string that fails to parse, and a run too long
        // for int also fails and falls through.
        var digits =
            new string(
                item.Name
                    .Where(char.IsDigit)
                    .ToArray());

        if (int.TryParse(
            digits,
            out var numericPage))
        {
            return numericPage;
        }

        // With no pages the result is 1. If the pages are numbered 1, 4 and 7, the result is 8, so
        // gaps are never filled.
        return document.Pages.Count == 0
            ? 1
            : document.Pages.Max(page =>
                page.PageNumber) + 1;
    }

    /// <summary>
    /// If either endpoint cannot be resolved, the relationship is dropped without error.
    /// </summary>
    private void ImportRelationship(
        ExchangeRelationshipItem item,
        UpmxDocument document,
        Dictionary<string, Guid> exchangeIdMap)
    {
        var source =
            ResolveRelationshipObject(
                document,
                item.SourceId,
                item.SourceName,
                exchangeIdMap);

        var target =
            ResolveRelationshipObject(
                document,
                item.TargetId,
                item.TargetName,
                exchangeIdMap);

        if (source == null || target == null)
        {
            return;
        }

        var type = ParseRelationshipType(
            item.RelationshipType);

        // Duplicates are detected by source, target and type together, so the same pair can be
        // linked once per distinct type. The reverse direction counts as a separate relationship.
        var exists =
            document.Relationships.Any(
                relationship =>
                    relationship.SourceId == source.Id &&
                    relationship.TargetId == target.Id &&
                    relationship.Type == type);

        if (exists)
        {
            return;
        }

        document.Relationships.Add(new Relationship
        {
            SourceId = source.Id,
            TargetId = target.Id,
            Type = type
        });
    }

    /// <summary>
    /// Resolution is tried in this order: the map built during this import, a scan by exchange id
    /// over the document, then the fallback name. This lets ids refer to objects from earlier
    /// imports. A blank id goes straight to the name lookup.
    /// </summary>
    private static KnowledgeObject?
        ResolveRelationshipObject(
            UpmxDocument document,
            string exchangeId,
            string fallbackName,
            Dictionary<string, Guid> exchangeIdMap)
    {
        if (!string.IsNullOrWhiteSpace(exchangeId))
        {
            if (exchangeIdMap.TryGetValue(
                exchangeId,
                out Guid mappedId))
            {
                var mappedObject =
                    FindKnowledgeObjectById(
                        document,
                        mappedId);

                if (mappedObject != null)
                {
                    return mappedObject;
                }
            }

            var existingObject =
                FindKnowledgeObjectByExchangeId(
                    document,
                    exchangeId);

            if (existingObject != null)
            {
                return existingObject;
            }
        }

        // The name lookup spans every collection, so when two objects share a name, the first in
        // concatenation order is chosen.
        return FindKnowledgeObject(
            document,
            fallbackName);
    }

    private static KnowledgeObject?
        FindKnowledgeObjectById(
            UpmxDocument document,
            Guid id)
    {
        return GetAllKnowledgeObjects(document)
            .FirstOrDefault(item => item.Id == id);
    }

    private static KnowledgeObject?
        FindKnowledgeObject(
            UpmxDocument document,
            string name)
    {
        return GetAllKnowledgeObjects(document)
            .FirstOrDefault(item =>
                SameName(
                    item.Name,
                    name));
    }

    /// <summary>
    /// Normalizes like NormalizeType. For example, "Part-Of" becomes "partof", which maps to
    /// Contains. Blank or unrecognized values fall back to RelatedTo rather than failing.
    /// </summary>
    private static RelationshipType
        ParseRelationshipType(
            string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return RelationshipType.RelatedTo;
        }

        var normalized =
            value.Trim()
                .Replace(" ", "")
                .Replace("-", "")
                .Replace("_", "")
                .ToLowerInvariant();

        return normalized switch
        {
            "contains" => RelationshipType.Contains,
            "contain" => RelationshipType.Contains,
            "partof" => RelationshipType.Contains,
            "includes" => RelationshipType.Contains,

            "references" => RelationshipType.References,
            "reference" => RelationshipType.References,
            "refersto" => RelationshipType.References,

            "uses" => RelationshipType.Uses,
            "use" => RelationshipType.Uses,
            "utilizes" => RelationshipType.Uses,

            "appearsin" =>
                RelationshipType.AppearsIn,
            "appears" =>
                RelationshipType.AppearsIn,
            "featuredin" =>
                RelationshipType.AppearsIn,

            "dependson" =>
                RelationshipType.DependsOn,
            "depends" =>
                RelationshipType.DependsOn,
            "requires" =>
                RelationshipType.DependsOn,

            "createdfrom" =>
                RelationshipType.CreatedFrom,
            "derivedfrom" =>
                RelationshipType.CreatedFrom,
            "basedon" =>
                RelationshipType.CreatedFrom,

            "relatedto" =>
                RelationshipType.RelatedTo,
            "related" =>
                RelationshipType.RelatedTo,
            "connectedto" =>
                RelationshipType.RelatedTo,

            _ =>
                RelationshipType.RelatedTo
        };
    }

    /// <summary>
    /// Trims both values and ignores case. Two nulls are equal, but null and "" are not.
    /// </summary>
    private static bool SameName(
        string? first,
        string? second)
    {
        return
            string.Equals(
                first?.Trim(),
                second?.Trim(),
                StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A string JsonElement is unwrapped to its text, and any other kind yields its raw JSON. For
    /// example, the number 12 becomes "12", and an object becomes its JSON text. Null becomes "",
    /// and any other value uses ToString.
    /// </summary>
    private static string ConvertCustomFieldValue(
        object? value)
    {
        if (value == null)
            return string.Empty;

        if (value is JsonElement element)
        {
            if (element.ValueKind ==
                JsonValueKind.String)
            {
                return element.GetString()
                    ?? string.Empty;
            }

            return element.GetRawText();
        }

        return value.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Parsing ignores case. Enum.TryParse also accepts numeric strings as underlying values, while
    /// null, blank or unknown names fall back to Important.
    /// </summary>
    private static KnowledgeImportance ParseImportance(string value)
    {
        if (Enum.TryParse(
            value,
            true,
            out KnowledgeImportance result))
        {
            return result;
        }

        return KnowledgeImportance.Important;
    }
}
