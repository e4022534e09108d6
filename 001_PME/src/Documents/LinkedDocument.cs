namespace PME.Documents
{
    /// <summary>
    /// Refers to an original file on disk by path instead of holding its bytes.
    /// </summary>
    public class LinkedDocument
    {
        /// <summary>
        /// Document identifier.
        /// </summary>
        public System.Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Original file name.
        /// </summary>
        public string FileName { get; set; } = string.Empty;

        /// <summary>
        /// Full path to the original document.
        /// </summary>
        public string FilePath { get; set; } = string.Empty;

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
        /// Timestamp when the document was originally imported.
        /// </summary>
        public DateTime LinkedOn { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Returns true if the original document still exists.
        /// </summary>
        public bool FileExists => File.Exists(FilePath);
    }
}
