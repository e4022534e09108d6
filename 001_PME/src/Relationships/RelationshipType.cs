namespace PME.Relationships
{
    /// <summary>
    /// Identifies common relationship types between
    /// knowledge objects within a PME project.
    /// </summary>
    public enum RelationshipType
    {
        /// <summary>
        /// Read from the source object toward the target.
        /// </summary>
        Contains,
        References,
        Uses,
        AppearsIn,
        DependsOn,
        CreatedFrom,
        RelatedTo
    }
}
