/*
 * Gives each entity a generated Id, UTC creation and update times, a lifecycle state starting at
 * Draft, and a name and description.
 */
using System.Text.Json.Serialization;
using PME.Enums;

namespace PME.Core.Base
{
    /// <summary>
    /// Foundational base class for every persisted entity
    /// in Personal Management Explorer.
    /// </summary>
    public abstract class EntityBase
    {
        /// <summary>
        /// JsonInclude lets the serializer use the private setter, so a loaded entity keeps its
        /// stored Id instead of the constructor's new one.
        /// </summary>
        [JsonInclude]
        public Guid Id { get; private set; }

        public EntityState State { get; set; } = EntityState.Draft;

        [JsonInclude]
        public DateTime CreatedAt { get; private set; }

        [JsonInclude]
        public DateTime UpdatedAt { get; private set; }

        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        protected EntityBase()
        {
            Id = Guid.NewGuid();
            CreatedAt = DateTime.UtcNow;
            UpdatedAt = CreatedAt;
        }

        /// <summary>
        /// The class never calls this itself; callers must invoke it after edits to advance
        /// UpdatedAt.
        /// </summary>
        public void Touch()
        {
            UpdatedAt = DateTime.UtcNow;
        }
    }
}
