/*
 * Gathers one object's neighbourhood. It collects every relationship the relationship service
 * returns for the object's id, plus the object at the other end of each, found through
 * KnowledgeResolver.
 */
using PME.Core.Base;
using PME.Knowledge;
using PME.Relationships;
using PME.Storage.FileModels;

namespace PME.Services.Knowledge;

public class KnowledgeLensService
{
    private readonly RelationshipService _relationshipService
        = new();

    private readonly KnowledgeResolver _resolver
        = new();

    public KnowledgeLens BuildLens(
        UpmxDocument document,
        KnowledgeObject obj)
    {
        var lens = new KnowledgeLens
        {
            Object = obj
        };

        var relationships
            = _relationshipService.GetRelationships(
                document,
                obj.Id);

        foreach (var relationship in relationships)
        {
            lens.Relationships.Add(relationship);

            // If obj is the source, the other end is the target; otherwise it is the source. A
            // relationship from an object to itself resolves back to obj.
            var relatedId =
                relationship.SourceId == obj.Id
                    ? relationship.TargetId
                    : relationship.SourceId;

            var relatedObject =
                _resolver.Resolve(
                    document,
                    relatedId);

            // Ids that resolve to nothing are skipped. RelatedObjects can then be shorter than
            // Relationships, and their positions need not line up.
            if (relatedObject != null)
            {
                lens.RelatedObjects.Add(
                    relatedObject);
            }
        }

        return lens;
    }
}
