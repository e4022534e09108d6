using PME.Core.Base;

namespace PME.Services.Assistance;

/// <summary>
/// One search hit; Score is always positive, since results scoring zero or less are dropped.
/// </summary>
public class KnowledgeSearchResult
{
    public KnowledgeObject KnowledgeObject { get; set; } = null!;

    public int Score { get; set; }
}
