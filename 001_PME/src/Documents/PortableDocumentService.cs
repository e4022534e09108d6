/*
 * Turns a successful import result into a PortableDocument holding the source file's bytes, the
 * extracted text and a type label derived from the extension.
 */
namespace PME.Documents
{
    public class PortableDocumentService
    {
        public PortableDocument CreatePortableDocument(
            DocumentImportResult source)
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            // Checks run in order, each throwing instead of returning a failed result as the
            // importers do.
            if (!source.Success)
                throw new InvalidOperationException(
                    "The source document was not imported successfully.");

            if (string.IsNullOrWhiteSpace(source.FilePath))
                throw new InvalidOperationException(
                    "The source document has no file path.");

            if (!File.Exists(source.FilePath))
                throw new FileNotFoundException(
                    "The original source file could not be found.",
                    source.FilePath);

            // Bytes are read at this call, so they can differ from the file the text was extracted
            // from if it changed in between.
            var fileBytes = File.ReadAllBytes(source.FilePath);

            return new PortableDocument
            {
                FileName = source.FileName,
                FileExtension = source.FileExtension,
                DocumentType = GetDocumentType(source.FileExtension),
                ExtractedText = source.ExtractedText,
                FileContent = fileBytes
            };
        }

        private static string GetDocumentType(string extension)
        {
            // Lowercases again so ".PDF" maps to "PDF"; unknown extensions such as ".rtf" get
            // "Document".
            return
                extension.ToLowerInvariant() switch
                {
                    ".txt" => "Text",
                    ".md" => "Markdown",
                    ".docx" => "Word",
                    ".pdf" => "PDF",
                    _ => "Document"
                };
        }
    }
}
