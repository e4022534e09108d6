/*
 * Defines a fixed list of six collections whose name and tag are identical, in the same order as
 * the document's typed lists. There is no entry for KnowledgeItems.
 */
using System.Collections.Generic;

namespace PME.Services.Knowledge;

public class KnowledgeRegistry
{
    public IReadOnlyList<KnowledgeCollection> Collections { get; }

    public KnowledgeRegistry()
    {
        // The collection expression builds the list once per registry, and the getter-only
        // property keeps it from being replaced.
        Collections =
        [
            new KnowledgeCollection(
                "Characters",
                "Characters"),

            new KnowledgeCollection(
                "Stories",
                "Stories"),

            new KnowledgeCollection(
                "Pages",
                "Pages"),

            new KnowledgeCollection(
                "Assets",
                "Assets"),

            new KnowledgeCollection(
                "Tasks",
                "Tasks"),

            new KnowledgeCollection(
                "Decisions",
                "Decisions")
        ];
    }
}
