/*
 * Holds one directed link between two objects by their Guids, with a relationship type and
 * free-text notes.
 */
using System;

namespace PME.Relationships
{
    public class Relationship
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public Guid SourceId { get; set; }

        public Guid TargetId { get; set; }

        public RelationshipType Type { get; set; }

        public string Notes { get; set; } = string.Empty;
    }
}
