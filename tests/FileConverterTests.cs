/*
 * Runs the built 001_ScrivenerFileConverter as its own dotnet process in a fresh Workspace folder
 * that holds the two-page book.rtf. Each test then checks the exit code, the combined output and
 * the files left in that folder. Every success goes through Workspace.AssertConverted, and the
 * written file is then read as raw bytes or passed to pdfinfo. Each test makes and disposes its
 * own Workspace, so tests share no files.
 */
using System.IO.Compression;
using System.Text.RegularExpressions;

/// <summary>001_ScrivenerFileConverter, started as users start it: IN OUT EXT [key=value ...].</summary>
public class FileConverterTests
{
    /// <summary>
    /// Output joins stdout and stderr, and the program runs inside the workspace folder, so
    /// relative names such as book.rtf and out resolve there.
    /// </summary>
    static (int Exit, string Output) Convert(Workspace work, params string[] args) => work.Start("ScrivenerFileConverter", args);

    [Fact]
    public void FewerThanThreeArgumentsPrintTheHelp()
    {
        using var work = new Workspace();
        // Two arguments are one short of IN OUT EXT, so the program must exit 1 and print the help
        // with its list of extensions.
        var (exit, output) = Convert(work, "book.rtf", "out");
        Assert.Equal(1, exit);
        Assert.Contains("Please enter all required arguments.", output);
        Assert.Contains("EXPORTABLE EXTENSIONS:", output);
    }

    [Theory]
    [InlineData("missing.rtf", "pdf", "INPUT file does NOT exists")]
    [InlineData("book.rtf", "abc", "abc - is not a supported export extension")]
    [InlineData("plain.rtf", "pdf", "Can't convert Unknown format")]
    [InlineData("locked.docx", "pdf", "Can't convert encrypted INPUT document")]
    public void RejectsBadInput(string input, string ext, string message)
    {
        using var work = new Workspace();
        // plain.rtf has an .rtf name but no {\rtf header, so detection by content gives Unknown.
        // In locked.docx, each byte of EncryptedPackage is followed by 0 (UTF-16LE), which is the
        // form that DetectFileFormat searches for after the OLE2 signature.
        File.WriteAllText(work.Path("plain.rtf"), "just words");
        // A password-protected docx: an OLE2 file holding the stream EncryptedPackage.
        File.WriteAllBytes(work.Path("locked.docx"), [0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1, .. "EncryptedPackage"u8.ToArray().SelectMany(c => new byte[] { c, 0 })]);
        var (exit, output) = Convert(work, input, "out", ext);
        Assert.Equal(1, exit);
        Assert.Contains(message, output);
        // A rejected input must leave no file starting with out, not even a partial one.
        Assert.Empty(Directory.GetFiles(work.Dir, "out*"));
    }

    [Fact]
    public void LicenceIsRefusedAndTheConversionGoesOn()
    {
        using var work = new Workspace();
        // SetLicense always throws here; the program must print that error, name Aspose.Words.lic
        // and still convert.
        var run = Convert(work, "book.rtf", "out", "rtf");
        Assert.Contains("There was an error setting the license: ", run.Output);
        Assert.Contains("Aspose.Words.lic", run.Output);
        Workspace.AssertConverted(run);
        Assert.StartsWith(@"{\rtf", work.Read("out.rtf"));
    }

    // LibreOffice tags every PDF/A-1 file and marks it conformance A, pdfa1b too.
    [Theory]
    [InlineData("jpg_quality=50 img_ppi=150 export_structure=1 outline_levels=2 expand_level=1", "yes", true, "")]
    [InlineData("jpg_quality=50", "no", false, "")]
    [InlineData("pdf_std=pdfa1a", "yes", false, "<pdfaid:part>1</pdfaid:part>\n   <pdfaid:conformance>A</pdfaid:conformance>")]
    [InlineData("pdf_std=pdfa1b", "yes", false, "<pdfaid:part>1</pdfaid:part>")]
    public void PdfSettingsReachTheFile(string settings, string tagged, bool outline, string standard)
    {
        using var work = new Workspace();
        // The settings are split on spaces into key=value arguments after IN OUT EXT. In the first
        // row, outline_levels=2 is above 0, so bookmarks are exported and /Outlines is expected;
        // export_structure=1 gives Tagged yes.
        var run = Convert(work, ["book.rtf", "out", "pdf", .. settings.Split(' ')]);
        Workspace.AssertConverted(run);
        // Without img_ppi no downsampling target is set, so pictures are not resampled to 0 ppi.
        Assert.Equal(settings.Contains("img_ppi="), run.Output.Contains("Pdf Resolution: "));
        // An empty standard is contained in any text, so for those rows the check that follows is
        // the one that counts: no pdfaid entry at all.
        var metadata = work.Run("pdfinfo", "-meta", "out.pdf").Output;
        Assert.Contains(standard, metadata);
        Assert.Equal(standard != "", metadata.Contains("pdfaid"));
        Assert.Matches("Tagged: +" + tagged, work.Run("pdfinfo", "out.pdf").Output);
        // /Outlines is searched for in the PDF's raw bytes and appears only when bookmarks are
        // exported.
        Assert.Equal(outline, work.Read("out.pdf").Contains("/Outlines"));
    }

    [Fact]
    public void EpubIsSplitAtHeadings()
    {
        using var work = new Workspace();
        Workspace.AssertConverted(Convert(work, "book.rtf", "out", "epub"));
        // book.rtf has two headings, so a split at headings gives exactly two entries with section
        // in their names.
        using var epub = ZipFile.OpenRead(work.Path("out.epub"));
        Assert.Equal("application/epub+zip", new StreamReader(epub.GetEntry("mimetype")!.Open()).ReadToEnd());
        Assert.Equal(2, epub.Entries.Count(entry => entry.FullName.Contains("section")));
    }

    [Theory]
    [InlineData("html", false)]
    [InlineData("xhtml", true)]
    public void HtmlAndXhtmlGoToOutHtml(string ext, bool xhtml)
    {
        using var work = new Workspace();
        Workspace.AssertConverted(Convert(work, "book.rtf", "out", ext));
        // Whitespace is collapsed first, because the writer may wrap the sentence across lines.
        // Only XHTML output carries the XHTML namespace.
        var html = Regex.Replace(work.Read("out.html"), @"\s+", " ");
        Assert.Contains("Second page text.", html);
        Assert.Equal(xhtml, html.Contains("xmlns=\"http://www.w3.org/1999/xhtml\""));
    }

    [Theory]
    [InlineData("jpg", "\xFF\xD8\xFF")]
    [InlineData("png", "\x89PNG")]
    [InlineData("bmp", "BM")]
    [InlineData("emf", "\x01\0\0\0")]
    public void PageImagesOnePerPage(string ext, string magic)
    {
        using var work = new Workspace();
        Workspace.AssertConverted(Convert(work, "book.rtf", "out", ext));
        // One image per page, numbered from 0 in five digits. The book has two pages, so out00002
        // must not exist.
        Assert.StartsWith(magic, work.Read("out00000." + ext));
        Assert.StartsWith(magic, work.Read("out00001." + ext));
        Assert.False(File.Exists(work.Path("out00002." + ext)));
    }

    [Theory]
    [InlineData("wordml", "<w:wordDocument")]
    [InlineData("ps", "%!PS")]
    [InlineData("svg", "<svg")]
    [InlineData("mhtml", "Content-Type: multipart/related")]
    public void OtherExtensionsTakeTheirFormatFromTheName(string ext, string marker)
    {
        using var work = new Workspace();
        Workspace.AssertConverted(Convert(work, "book.rtf", "out", ext));
        // ps goes through pdftops, svg draws the first page alone, and mhtml packs the HTML and
        // its pictures into a multipart archive.
        Assert.Contains(marker, work.Read("out." + ext));
    }

    [Fact]
    public void FormatNothingWritesIsNeverReportedAsConverted()
    {
        using var work = new Workspace();
        // Only a nonzero exit is required. The NotSupportedException text must reach the output,
        // and no success line or out.xps may appear.
        var (exit, output) = Convert(work, "book.rtf", "out", "xps");
        Assert.NotEqual(0, exit);
        Assert.Contains("xps: no served package writes this format", output);
        Assert.DoesNotContain("Successfully converted", output);
        Assert.False(File.Exists(work.Path("out.xps")));
    }

    [Theory]
    [InlineData("docx", "Office Open XML WordprocessingML Macro-Free Document.")]
    [InlineData("odt", "OpenDocument Text.")]
    [InlineData("wordml", "Microsoft Word 2003 WordprocessingML format.")]
    [InlineData("html", "HTML format.")]
    [InlineData("mhtml", "MHTML (Web archive) format.")]
    public void ReadsBackWhatItWrites(string ext, string detected)
    {
        using var work = new Workspace();
        Workspace.AssertConverted(Convert(work, "book.rtf", "book", ext));
        // The file written first is converted back to txt; the program's detection message must
        // name the format it wrote, and the second page's text must survive the round trip.
        var run = Convert(work, "book." + ext, "back", "txt");
        Workspace.AssertConverted(run);
        Assert.Contains(detected, run.Output);
        Assert.Contains("Second page text.", File.ReadAllText(work.Path("back.txt")));
    }
}
