/*
 * Holds the outcome of one document import attempt: a success flag, file name, path, extension,
 * extracted text and error message. Each string defaults to empty.
 */
namespace PME.Documents;

public class DocumentImportResult
{
    public bool Success { get; set; }

    public string FileName { get; set; } = string.Empty;

    public string FilePath { get; set; } = string.Empty;

    public string FileExtension { get; set; } = string.Empty;

    public string ExtractedText { get; set; } = string.Empty;

    public string ErrorMessage { get; set; } = string.Empty;
}
