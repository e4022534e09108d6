/*
 * Tests the document importers for text, .docx and PDF files, as well as PortableDocumentService
 * and ImageAssetService, against files written into a TempFolder that the class disposes after
 * each test. The Docx and Pdf helpers build minimal inputs in code: a zip that holds only
 * word/document.xml, and a one-page PDF drawn with PdfPig's writer. The importers report failure
 * through Success and ErrorMessage, whereas the portable-document and image services throw.
 */
using System.IO.Compression;
using PME.Documents;
using PME.Images;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace PME.Tests;

/// <summary>
/// Jobs 8 and 9: File > Import Document and File > Import Image.
/// </summary>
public class DocumentAndImageTests : IDisposable
{
    /// <summary>
    /// Each test gets its own folder, because xUnit makes a new class instance per test and calls
    /// Dispose after it.
    /// </summary>
    private readonly TempFolder _folder = new();

    [Fact]
    public void Text_markdown_docx_and_pdf_files_import_their_text()
    {
        var text = new TextDocumentImporter();

        Assert.Equal("Plain notes", text.Import(_folder.File("notes.txt", "Plain notes")).ExtractedText);
        // The extension check ignores case, so plan.MD is accepted.
        Assert.Equal("# Plan", text.Import(_folder.File("plan.MD", "# Plan")).ExtractedText);

        // The empty paragraph is dropped, and the two runs 'Mira ' and 'climbs' join with no extra
        // space, giving two lines joined by Environment.NewLine.
        var docx = new DocxDocumentImporter().Import(Docx("Chapter one", "", "Mira |climbs"));
        Assert.True(docx.Success);
        Assert.Equal($"Chapter one{Environment.NewLine}Mira climbs", docx.ExtractedText);

        var pdf = new PdfDocumentImporter().Import(Pdf("Storm at night"));
        Assert.True(pdf.Success);
        // Each page's text is preceded by a page marker line.
        Assert.StartsWith("--- Page 1 ---", pdf.ExtractedText);
        Assert.Contains("Storm at night", pdf.ExtractedText);
    }

    [Fact]
    public void Importers_report_a_missing_file_a_wrong_extension_and_a_pdf_without_text()
    {
        // File with no content is used here as a path to a file that does not exist.
        var missing = _folder.File("missing.txt");
        var wrong = _folder.File("notes.rtf", "x");

        var text = new TextDocumentImporter();
        var docx = new DocxDocumentImporter();
        var pdf = new PdfDocumentImporter();

        foreach (var result in new[] { text.Import(missing), docx.Import(missing), pdf.Import(missing) })
        {
            Assert.False(result.Success);
            Assert.Equal("The selected file does not exist.", result.ErrorMessage);
        }

        Assert.Equal("This importer only supports .txt and .md files.", text.Import(wrong).ErrorMessage);
        Assert.Equal("This importer only supports .docx files.", docx.Import(wrong).ErrorMessage);
        Assert.Equal("This importer only supports .pdf files.", pdf.Import(wrong).ErrorMessage);

        // A page with no text yields a failed import rather than an empty success.
        var scanned = pdf.Import(Pdf(""));
        Assert.False(scanned.Success);
        Assert.Equal("No readable text could be extracted from this PDF.", scanned.ErrorMessage);
    }

    [Fact]
    public void A_portable_document_copies_the_bytes_and_names_the_type_and_a_failed_import_is_refused()
    {
        var service = new PortableDocumentService();
        var path = Docx("Chapter one");

        // The portable document keeps the whole file's bytes next to the extracted text, and a
        // .docx is labelled Word.
        var portable = service.CreatePortableDocument(new DocxDocumentImporter().Import(path));

        Assert.Equal(File.ReadAllBytes(path), portable.FileContent);
        Assert.Equal("Word", portable.DocumentType);
        Assert.Equal("Chapter one", portable.ExtractedText);

        var failed = new TextDocumentImporter().Import(_folder.File("missing.txt"));
        // A failed import result cannot be turned into a portable document.
        Assert.Throws<InvalidOperationException>(() => service.CreatePortableDocument(failed));
    }

    [Fact]
    public void Image_assets_are_linked_by_full_path_or_include_their_bytes()
    {
        var service = new ImageAssetService();
        var path = _folder.File("logo.PNG");
        File.WriteAllBytes(path, OnePixelPng);

        // A linked asset keeps the full path and no bytes, while a portable one keeps the bytes
        // and no path. Both take their name from the file name without its extension and their
        // media type from the extension, matched ignoring case.
        var linked = service.CreateLinked(path);
        var portable = service.CreatePortable(path);

        Assert.Equal(Path.GetFullPath(path), linked.FilePath);
        Assert.Empty(linked.FileContent);
        Assert.Equal(OnePixelPng, portable.FileContent);
        Assert.Empty(portable.FilePath);
        Assert.All([linked, portable], asset =>
        {
            Assert.Equal("logo", asset.Name);
            Assert.Equal("image/png", asset.MediaType);
            Assert.True(asset.IsImage);
        });
        Assert.True(portable.IsPortable);
        Assert.False(linked.IsPortable);
    }

    [Fact]
    public void An_unsupported_or_missing_image_throws()
    {
        var service = new ImageAssetService();

        // GIF is refused even though the file exists, and a missing file throws
        // FileNotFoundException in either mode.
        Assert.Throws<NotSupportedException>(() => service.CreateLinked(_folder.File("logo.gif", "GIF89a")));
        Assert.Throws<FileNotFoundException>(() => service.CreateLinked(_folder.File("gone.png")));
        Assert.Throws<FileNotFoundException>(() => service.CreatePortable(_folder.File("gone.png")));
    }

    /// <summary>
    /// PNG bytes used as file content; the tests compare them only as bytes.
    /// </summary>
    private static readonly byte[] OnePixelPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

    /// <summary>
    /// A .docx with the given paragraphs, in which "|" splits a paragraph into runs.
    /// </summary>
    private string Docx(params string[] paragraphs)
    {
        var path = _folder.File("draft.docx");

        // The writer is declared after the archive, so it is disposed first and flushes the XML
        // into the entry before the archive is closed.
        using var archive = ZipFile.Open(path, ZipArchiveMode.Create);
        using var writer = new StreamWriter(archive.CreateEntry("word/document.xml").Open());

        // Each piece between '|' becomes a w:r/w:t run with xml:space preserve so its spaces
        // survive. Run text is inserted unescaped, so it must hold no XML special characters.
        var body = string.Concat(paragraphs.Select(paragraph => "<w:p>" + string.Concat(
            paragraph.Split('|').Select(run => $"<w:r><w:t xml:space=\"preserve\">{run}</w:t></w:r>")) + "</w:p>"));

        writer.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\">" +
                     $"<w:body>{body}</w:body></w:document>");

        return path;
    }

    private string Pdf(string text)
    {
        var builder = new PdfDocumentBuilder();
        var font = builder.AddStandard14Font(Standard14Font.Helvetica);
        // The text is drawn in the standard Helvetica font at 12 points, so no font file is
        // needed; an empty string gives a page with nothing to extract.
        builder.AddPage(PageSize.A4).AddText(text, 12, new PdfPoint(50, 700), font);

        var path = _folder.File("storm.pdf");
        File.WriteAllBytes(path, builder.Build());
        return path;
    }

    public void Dispose() => _folder.Dispose();
}
