using PME.Enums;

namespace PME.Core.Base
{
    /// <summary>
    /// Foundational base class for all major business knowledge
    /// entities contained within PME projects.
    /// </summary>
    public abstract class KnowledgeObject : EntityBase
    {
        /// <summary>
        /// Defaults to Important rather than the first enum value, Critical.
        /// </summary>
        public KnowledgeImportance Importance { get; set; } =
            KnowledgeImportance.Important;

        /// <summary>
        /// Built from the virtual members, so subclasses change the text by overriding Icon or
        /// DisplayName.
        /// </summary>
        public override string ToString()
        {
            return $"{Icon} {DisplayName}";
        }
        
        public string ExchangeId { get; set; } = string.Empty;

        public string Source { get; set; } = string.Empty;

        public string SourceReference { get; set; } = string.Empty;

        /// <summary>
        /// The human-readable name displayed to the user.
        /// Defaults to the Name property.
        /// </summary>
        public virtual string DisplayName => Name;

        /// <summary>
        /// Icon representing this object within the explorer tree.
        /// </summary>
        public virtual string Icon => "📄";

        /// <summary>
        /// Provides a descriptive type designation.
        /// </summary>
        public virtual string KnowledgeType => "Object";
    }
}
