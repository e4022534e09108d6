/*
 * Extracts plain text from a .docx file by opening it as a zip archive and reading the main
 * document part's paragraphs, one per output line. Every failure, whether a check or a thrown
 * error, comes back as a result with Success false and a message, never as an exception.
 */
using System.IO.Compression;
using System.Xml.Linq;

namespace PME.Documents
{
    public class DocxDocumentImporter
    {
        public DocumentImportResult Import(string filePath)
        {
            // Name and extension are filled first so failed results still identify the file.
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

                if (result.FileExtension != ".docx")
                {
                    result.Success = false;
                    result.ErrorMessage = "This importer only supports .docx files.";
                    return result;
                }

                using var archive = ZipFile.OpenRead(filePath);

                // Only the body part is read; headers, footers and notes live in other parts.
                var documentEntry = archive.GetEntry("word/document.xml");

                if (documentEntry == null)
                {
                    result.Success = false;
                    result.ErrorMessage = "The DOCX document content could not be found.";
                    return result;
                }

                using var stream = documentEntry.Open();

                var xml = XDocument.Load(stream);

                XNamespace wordNamespace =
                    "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

                // Each w:p paragraph's w:t runs are joined without separators, so runs "Hel" and
                // "lo" give "Hello"; paragraphs with only whitespace are dropped.
                var paragraphs = xml
                    .Descendants(wordNamespace + "p")
                    .Select(paragraph =>
                        string.Concat(
                            paragraph
                                .Descendants(wordNamespace + "t")
                                .Select(text => text.Value)))
                    .Where(text => !string.IsNullOrWhiteSpace(text));

                result.ExtractedText = string.Join(
                    Environment.NewLine,
                    paragraphs);

                // A document without text still succeeds, with empty ExtractedText.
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
