/*
 * Groups one knowledge object with its relationships and related objects; both lists start empty
 * and cannot be replaced from outside.
 */
using System.Collections.Generic;
using PME.Core.Base;
using PME.Relationships;

namespace PME.Knowledge
{
    public class KnowledgeLens
    {
        public KnowledgeObject Object { get; set; }

        public List<Relationship> Relationships { get; } = new();

        public List<KnowledgeObject> RelatedObjects { get; } = new();
    }
}
