/*
 * An immutable name-and-tag pair, both set once in the constructor.
 */
namespace PME.Services.Knowledge;

public class KnowledgeCollection
{
    public string Name { get; }
    public string Tag { get; }

    public KnowledgeCollection(
        string name,
        string tag)
    {
        Name = name;
        Tag = tag;
    }
}
