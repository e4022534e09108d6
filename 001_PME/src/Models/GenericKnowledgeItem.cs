/*
 * Free-form knowledge object whose Type string is also its KnowledgeType, with string-valued
 * custom fields.
 */
using PME.Core.Base;

namespace PME.Models;

public class GenericKnowledgeItem : KnowledgeObject
{
    public string Type { get; set; } = "Knowledge";
    public Dictionary<string, string> CustomFields { get; set; } = [];
    public override string Icon => "🧠";
    public override string KnowledgeType => Type;
}
