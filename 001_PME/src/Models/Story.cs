/*
 * A story is a KnowledgeObject with genre, target audience and synopsis text, each starting empty.
 */
using PME.Core.Base;

namespace PME.Models;

public class Story : KnowledgeObject
{
    public string Genre { get; set; } = string.Empty;

    public string TargetAudience { get; set; } = string.Empty;

    public string Synopsis { get; set; } = string.Empty;
}
