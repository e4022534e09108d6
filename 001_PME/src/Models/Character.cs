/*
 * A knowledge object for a character, with a fixed icon and type label and three free-text fields.
 */
using PME.Core.Base;

namespace PME.Models;

public class Character
    : KnowledgeObject
{
    public override string Icon => "👤";

    public override string KnowledgeType =>
        "Character";

    public string Species { get; set; } =
        string.Empty;

    public string Personality { get; set; } =
        string.Empty;

    public string Notes { get; set; } =
        string.Empty;
}
