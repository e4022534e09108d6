/*
 * Reads an entire .txt or .md file as the extracted text; a missing file, another extension or a
 * read error gives a failed result, never an exception.
 */
namespace PME.Documents
{
    public class TextDocumentImporter
    {
        public DocumentImportResult Import(string filePath)
        {
            var result = new DocumentImportResult
            {
                FilePath = filePath,
                FileName = Path.GetFileName(filePath),
                FileExtension = Path.GetExtension(filePath).ToLowerInvariant()
            };

            try
            {
                if (!File.Exists(filePath))
                {
                    result.Success = false;
                    result.ErrorMessage = "The selected file does not exist.";
                    return result;
                }

                // The extension was lowercased above, so ".MD" and ".TXT" also pass.
                if (result.FileExtension != ".txt"
                    && result.FileExtension != ".md")
                {
                    result.Success = false;
                    result.ErrorMessage =
                        "This importer only supports .txt and .md files.";

                    return result;
                }

                // Unlike the PDF importer, an empty file still succeeds; the text keeps its
                // original line breaks and blank lines.
                result.ExtractedText = File.ReadAllText(filePath);
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ErrorMessage = ex.Message;
            }

            return result;
        }
    }
}
