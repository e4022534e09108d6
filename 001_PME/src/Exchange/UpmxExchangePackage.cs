/*
 * Defines the data shapes the importer reads: project text fields, progress with stages, decision,
 * constraint and blocker lists, knowledge items and relationships. Strings and collections default
 * to empty rather than null, so an omitted field reaches the importer as empty and its blank
 * checks treat it as absent.
 */
namespace PME.Exchange;

public class UpmxExchangePackage
{
    public string ExchangeVersion { get; set; }
        = "1.0";

    public string ProjectName { get; set; }
        = string.Empty;

    public string ProjectPurpose { get; set; }
        = string.Empty;

    public string CurrentGoal { get; set; }
        = string.Empty;

    public string CurrentState { get; set; }
        = string.Empty;

    public string CurrentTask { get; set; }
        = string.Empty;

    public string NextStep { get; set; }
        = string.Empty;

    public ExchangeProjectProgress
        ProjectProgress { get; set; }
        = new();

    public List<string> CriticalDecisions { get; set; }
        = new();

    public List<string> Constraints { get; set; }
        = new();

    public List<string> Blockers { get; set; }
        = new();

    public List<ExchangeKnowledgeItem> KnowledgeItems { get; set; }
        = new();

    public List<ExchangeRelationshipItem> Relationships { get; set; }
        = new();

    public string SourceAI { get; set; }
        = string.Empty;

    public string SourceConversationSummary { get; set; }
        = string.Empty;
}

public class ExchangeProjectProgress
{
    /// <summary>
    /// Nullable, so an omitted value stays null. The importer copies it unchanged.
    /// </summary>
    public int? OverallProgress { get; set; }

    public string CurrentStage { get; set; }
        = string.Empty;

    public List<ExchangeProjectStageProgress> Stages { get; set; }
        = new();
}

public class ExchangeProjectStageProgress
{
    public string Name { get; set; }
        = string.Empty;

    /// <summary>
    /// Null when a stage's progress is not given; it is copied as is.
    /// </summary>
    public int? Progress { get; set; }

    public string Status { get; set; }
        = string.Empty;
}

public class ExchangeKnowledgeItem
{
    /// <summary>
    /// When non-blank, this id is the key for matching existing objects and for linking
    /// relationships.
    /// </summary>
    public string ExchangeId { get; set; }
        = string.Empty;

    public string Source { get; set; }
        = string.Empty;

    public string SourceReference { get; set; }
        = string.Empty;

    /// <summary>
    /// The importer converts values, whether JsonElement or plain objects, to strings. A
    /// "PageNumber" entry sets a page's number.
    /// </summary>
    public Dictionary<string, object> CustomFields { get; set; }
        = new();

    public string Type { get; set; }
        = string.Empty;

    public string Name { get; set; }
        = string.Empty;

    public string Description { get; set; }
        = string.Empty;

    /// <summary>
    /// The default matches the importer's fallback for unparseable values.
    /// </summary>
    public string Importance { get; set; }
        = "Important";
}

public class ExchangeRelationshipItem
{
    /// <summary>
    /// SourceId and TargetId hold exchange ids. The name fields are used only when an id is blank
    /// or cannot be resolved.
    /// </summary>
    public string SourceId { get; set; }
        = string.Empty;

    public string TargetId { get; set; }
        = string.Empty;

    public string SourceName { get; set; }
        = string.Empty;

    public string TargetName { get; set; }
        = string.Empty;

    /// <summary>
    /// Free text matched against known aliases; blank or unknown values become RelatedTo.
    /// </summary>
    public string RelationshipType { get; set; }
        = string.Empty;
}
