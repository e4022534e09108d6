/*
 * Exercises the knowledge services against a fresh Sample.Document in each test: renaming and
 * deleting items, adding, querying and removing relationships, building the lens of related
 * objects, and resolving an Id to its item. The lens and delete checks depend on Sample's two
 * links (character to story, page to generic item), so changing those links changes the results
 * expected here.
 */
using PME.Core.Base;
using PME.Relationships;
using PME.Services.Knowledge;

namespace PME.Tests;

/// <summary>
/// Jobs 5, 7 and 10: inspecting items and their related items, the tree's context menu and the
/// knowledge graph.
/// </summary>
public class KnowledgeTests
{
    [Fact]
    public void Rename_and_delete_through_the_knowledge_service()
    {
        var document = Sample.Document();
        var service = new KnowledgeService();
        var mira = document.Characters[0];
        // UpdatedAt is compared with >= because the clock may not advance between this capture and
        // the rename.
        var updatedBefore = mira.UpdatedAt;

        service.Rename(mira, "Mira Vale");
        service.Delete(document, document.Pages[0]);
        service.Delete(document, document.KnowledgeItems[0]);

        Assert.Equal("Mira Vale", mira.Name);
        Assert.True(mira.UpdatedAt >= updatedBefore);
        Assert.Empty(document.Pages);
        Assert.Empty(document.KnowledgeItems);
        // Deleting the page and the generic item must leave the other lists alone, so the
        // character list still holds its one item.
        Assert.Single(document.Characters);
    }

    [Fact]
    public void Relationships_are_added_found_and_removed()
    {
        var document = Sample.Document();
        var service = new RelationshipService();
        var task = document.Tasks[0].Id;
        var decision = document.Decisions[0].Id;

        service.AddRelationship(document, task, decision, RelationshipType.DependsOn);

        Assert.True(service.HasRelationship(document, task, decision, RelationshipType.DependsOn));
        // HasRelationship is directional and type-specific: the reversed pair and the wrong type
        // both report false.
        Assert.False(service.HasRelationship(document, decision, task, RelationshipType.DependsOn));
        Assert.False(service.HasRelationship(document, task, decision, RelationshipType.Uses));

        // Queried from the decision, which is the target end, the one new relationship is found,
        // since the sample links nothing else to the decision.
        var relationship = Assert.Single(service.GetRelationships(document, decision));
        service.RemoveRelationship(document, relationship);

        Assert.Empty(service.GetRelationships(document, task));
    }

    [Fact]
    public void The_lens_lists_the_object_at_the_other_end_of_each_relationship_generic_items_included()
    {
        var document = Sample.Document();
        var lens = new KnowledgeLensService();

        Assert.Equal([document.Characters[0]], lens.BuildLens(document, document.Stories[0]).RelatedObjects);
        Assert.Equal([document.KnowledgeItems[0]], lens.BuildLens(document, document.Pages[0]).RelatedObjects);
        Assert.Equal([document.Pages[0]], lens.BuildLens(document, document.KnowledgeItems[0]).RelatedObjects);
    }

    [Fact]
    public void The_resolver_finds_an_item_of_every_list()
    {
        var document = Sample.Document();
        var resolver = new KnowledgeResolver();
        KnowledgeObject[] items =
        [
            document.Characters[0], document.Stories[0], document.Pages[0], document.Assets[0],
            document.Tasks[0], document.Decisions[0], document.KnowledgeItems[0]
        ];

        // Assert.Same requires the resolver to return the stored instance itself, and an unknown
        // Guid must give null.
        Assert.All(items, item => Assert.Same(item, resolver.Resolve(document, item.Id)));
        Assert.Null(resolver.Resolve(document, Guid.NewGuid()));
    }
}
