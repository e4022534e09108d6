/*
 * Reads and edits the Relationships list of a UpmxDocument in place. The service keeps no state of
 * its own, so every call works directly on the document passed in. Adding never checks for
 * duplicates, so a caller that wants each link once must ask HasRelationship first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PME.Storage.FileModels;

namespace PME.Relationships
{
    public class RelationshipService
    {
        // ---------------------------------------------------------
        // ADD RELATIONSHIP
        // ---------------------------------------------------------
        public void AddRelationship(
            UpmxDocument document,
            Guid sourceId,
            Guid targetId,
            RelationshipType type,
            string notes = "")
        {
            // The new Relationship gets a fresh Id from its initializer, and the same source,
            // target and type can be added any number of times.
            document.Relationships.Add(
                new Relationship
                {
                    SourceId = sourceId,
                    TargetId = targetId,
                    Type = type,
                    Notes = notes
                });
        }

        // ---------------------------------------------------------
        // GET RELATIONSHIPS
        // ---------------------------------------------------------
        public IEnumerable<Relationship> GetRelationships(
            UpmxDocument document,
            Guid id)
        {
            // Matching either end returns a link whatever direction it runs, and a self-link
            // appears once. The query is lazy and reads the list only when enumerated, so changing
            // the list while iterating the result throws.
            return document.Relationships
                .Where(r =>
                    r.SourceId == id ||
                    r.TargetId == id);
        }

        // ---------------------------------------------------------
        // REMOVE RELATIONSHIP
        // ---------------------------------------------------------
        public void RemoveRelationship(
            UpmxDocument document,
            Relationship relationship)
        {
            // Relationship does not override Equals, so List.Remove matches by reference: a copy
            // with the same Id is not removed, only the first matching reference goes, and an
            // absent one leaves the list unchanged.
            document.Relationships.Remove(relationship);
        }

        // ---------------------------------------------------------
        // HAS RELATIONSHIP
        // ---------------------------------------------------------
        public bool HasRelationship(
            UpmxDocument document,
            Guid sourceId,
            Guid targetId,
            RelationshipType type)
        {
            // Direction matters here: a link from A to B does not count as one from B to A, and
            // Notes are not compared.
            return document.Relationships.Any(r =>
                r.SourceId == sourceId &&
                r.TargetId == targetId &&
                r.Type == type);
        }
    }
}
