namespace PME.Documents
{
    /// <summary>
    /// Carries the original file bytes, so it stays usable after the source file moves or goes
    /// away.
    /// </summary>
    public class PortableDocument
    {
        /// <summary>
        /// Document identifier.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Original file name.
        /// </summary>
        public string FileName { get; set; } = string.Empty;

        /// <summary>
        /// File extension including dot.
        /// Example: ".txt"
        /// </summary>
        public string FileExtension { get; set; } = string.Empty;

        /// <summary>
        /// Document category or classification.
        /// </summary>
        public string DocumentType { get; set; } = string.Empty;

        /// <summary>
        /// Text extracted from the original document.
        /// </summary>
        public string ExtractedText { get; set; } = string.Empty;

        /// <summary>
        /// Original source file bytes.
        /// This makes the document portable.
        /// </summary>
        public byte[] FileContent { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// Timestamp when the portable document was created.
        /// </summary>
        public DateTime AddedOn { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Size of the document in bytes.
        /// </summary>
        public long FileSize => FileContent.Length;
    }
}
