/*
 * Returns every relationship that touches one object from either end, as a lazy query; it matches
 * RelationshipService.GetRelationships exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PME.Relationships;
using PME.Storage.FileModels;

namespace PME.Search
{
    public class SearchService
    {
        public IEnumerable<Relationship> GetRelationships(
            UpmxDocument document,
            Guid objectId)
        {
            return document.Relationships
                .Where(r =>
                    r.SourceId == objectId ||
                    r.TargetId == objectId);
        }
    }
}
