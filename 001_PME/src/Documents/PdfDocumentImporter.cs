/*
 * Extracts text from a PDF with PdfPig, page by page, each page under a "--- Page N ---" header.
 * Failures, including PDFs with no readable text, return a result with Success false and a message
 * rather than throwing.
 */
using UglyToad.PdfPig;
using System.Text;

namespace PME.Documents
{
    public class PdfDocumentImporter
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

                if (result.FileExtension != ".pdf")
                {
                    result.Success = false;
                    result.ErrorMessage = "This importer only supports .pdf files.";
                    return result;
                }

                var builder = new StringBuilder();
                var hasText = false;

                // The using block disposes the document before the result is inspected.
                using (var document =
                       PdfDocument.Open(filePath))
                {
                    foreach (var page in document.GetPages())
                    {
                        // Two pages with text "A" and "B" build "--- Page 1 ---", "A", a blank
                        // line, then the same for page 2; the Trim below drops the final line
                        // breaks.
                        builder.AppendLine(
                            $"--- Page {page.Number} ---");

                        builder.AppendLine(page.Text);
                        // The OR-assignment keeps the flag true once any page has text.
                        hasText |= !string.IsNullOrWhiteSpace(page.Text);

                        builder.AppendLine();
                    }
                }

                // ExtractedText is set before the check, so a failed result still carries the page
                // headers.
                result.ExtractedText = builder.ToString().Trim();

                // The page text is checked, not the headers, so a PDF with pages but no text fails
                // instead of succeeding with headers only.
                if (!hasText)
                {
                    result.Success = false;

                    result.ErrorMessage =
                        "No readable text could be extracted from this PDF.";

                    return result;
                }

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
