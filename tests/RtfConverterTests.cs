/// <summary>002_ScrivenerRtfConverter, started as users start it: IN OUT EXT.</summary>
public class RtfConverterTests
{
    /// <summary>
    /// Same pattern as FileConverterTests, but it starts ScrivenerRtfConverter, which takes exactly
    /// IN OUT EXT.
    /// </summary>
    static (int Exit, string Output) Convert(Workspace work, params string[] args) => work.Start("ScrivenerRtfConverter", args);

    [Fact]
    public void NotThreeArgumentsPrintTheHelp()
    {
        using var work = new Workspace();
        // A fourth argument is refused too, whereas 001 accepts extra key=value settings.
        var (exit, output) = Convert(work, "book.rtf", "out", "pdf", "extra");
        Assert.Equal(1, exit);
        Assert.Contains("Please enter three arguments.", output);
        Assert.Contains("EXPORTABLE EXTENSIONS:", output);
    }

    [Theory]
    [InlineData("missing.rtf", "pdf", "INPUT file does NOT exists")]
    [InlineData("book.rtf", "epub", "epub - is not a supported export extension")]
    [InlineData("book.txt", "pdf", ".txt - is not a supported import extension")]
    public void RejectsBadInput(string input, string ext, string message)
    {
        using var work = new Workspace();
        // book.txt exists, so its rejection comes from its .txt extension and not from a missing
        // file.
        File.WriteAllText(work.Path("book.txt"), "words");
        var (exit, output) = Convert(work, input, "out", ext);
        Assert.Equal(1, exit);
        Assert.Contains(message, output);
        // A rejected input must leave no file starting with out.
        Assert.Empty(Directory.GetFiles(work.Dir, "out*"));
    }

    [Theory]
    [InlineData("docx", "word/document.xml")]
    [InlineData("doc", "\xD0\xCF\x11\xE0")]
    [InlineData("html", "<html")]
    [InlineData("pdf", "%PDF-")]
    [InlineData("odt", "application/vnd.oasis.opendocument.text")]
    [InlineData("rtf", @"{\rtf")]
    [InlineData("mht", "Content-Type: multipart/related")]
    [InlineData("mhtml", "Content-Type: multipart/related")]
    public void ConvertsRtfToEachFormat(string ext, string marker)
    {
        using var work = new Workspace();
        // Each marker is searched for in the raw bytes; mht and mhtml must both give a multipart
        // web archive.
        Workspace.AssertConverted(Convert(work, "book.rtf", "out", ext));
        Assert.Contains(marker, work.Read("out." + ext));
    }

    [Theory]
    [InlineData("html")]
    [InlineData("docx")]
    [InlineData("mht")]
    public void ConvertsOtherInputs(string ext)
    {
        using var work = new Workspace();
        Workspace.AssertConverted(Convert(work, "book.rtf", "book", ext));
        // The html, docx and mht files written from book.rtf are read back into RTF, so each
        // format is tested as input too; the second page's text must survive.
        Workspace.AssertConverted(Convert(work, "book." + ext, "back", "rtf"));
        Assert.Contains("Second page text.", work.Read("back.rtf"));
    }
}
