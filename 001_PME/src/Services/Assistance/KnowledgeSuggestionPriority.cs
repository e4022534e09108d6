namespace PME.Services.Assistance
{
    /// <summary>
    /// Defines how important an assistance suggestion is.
    /// </summary>
    public enum KnowledgeSuggestionPriority
    {
        /// <summary>
        /// Explicit values let a higher number sort as higher priority.
        /// </summary>
        Low = 1,

        Medium = 2,

        High = 3
    }
}
