// Part of the stand-ins for Aspose.Words and Microsoft Word under stubs/, linked into both: it hands
// the conversions to LibreOffice (soffice) and poppler (pdfinfo, pdfseparate, pdftops), and packs and
// unpacks MHTML web archives through MimeKit.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MimeKit;

/// <summary>
/// A source document as LibreOffice loads it: with an input filter (null: by its content), or, for
/// a web archive, unpacked into its HTML and pictures first.
/// </summary>
internal sealed class LibreOffice(string path, string infilter = null, bool webArchive = false)
{
    public const string HtmlFilter = "HTML (StarWriter)";

    static readonly Dictionary<string, string> Filters = new()
    {
        ["rtf"] = "Rich Text Format", ["txt"] = "Text", ["docx"] = "Office Open XML Text",
        ["doc"] = "MS Word 97", ["dot"] = "MS Word 97 Vorlage", ["docm"] = "MS Word 2007 XML VBA",
        ["dotx"] = "MS Word 2007 XML Template", ["dotm"] = "MS Word 2007 XML Template",
        ["odt"] = "writer8", ["ott"] = "writer8_template", ["xml"] = "MS Word 2003 XML",
        ["wordml"] = "MS Word 2003 XML", ["html"] = HtmlFilter, ["pdf"] = "writer_pdf_Export",
    };

    readonly string path = Path.GetFullPath(path);

    /// <summary>
    /// Writes target in the format of ext; mht and mhtml give a web archive. filter (with its
    /// options) replaces the usual one for ext. Throws NotSupportedException for a format that
    /// nothing here writes.
    /// </summary>
    public void Save(string target, string ext, string filter = null)
    {
        if (ext is "mht" or "mhtml")
        {
            InTempDir(dir =>
            {
                var html = Path.Combine(dir, Path.GetFileNameWithoutExtension(target) + ".html");
                Save(html, "html");
                PackWebArchive(html, target);
            });
            return;
        }
        if (filter == null && !Filters.TryGetValue(ext, out filter))
            throw new NotSupportedException(ext + ": no served package writes this format here.");
        InTempDir(dir =>
        {
            var (source, sourceFilter) = webArchive ? (UnpackWebArchive(path, dir), HtmlFilter) : (path, infilter);
            Convert(source, sourceFilter, target, ext + ":" + filter, dir);
        });
    }

    /// <summary>Number of pages of a PDF, from pdfinfo.</summary>
    public static int PageCount(string pdf) =>
        int.Parse(Regex.Match(Run("pdfinfo", pdf), @"Pages:\s+(\d+)").Groups[1].Value);

    /// <summary>Draws page index (from 0) of a PDF as an image of type ext, through LibreOffice Draw.</summary>
    public static void SavePage(string pdf, int index, string target, string ext) => InTempDir(dir =>
    {
        var page = Path.Combine(dir, "page.pdf");
        var number = (index + 1).ToString();
        Run("pdfseparate", "-f", number, "-l", number, pdf, page);
        Convert(page, null, target, ext, dir);
    });

    /// <summary>Runs one soffice conversion with its own profile, then moves what it wrote beside target.</summary>
    static void Convert(string source, string infilter, string target, string export, string dir)
    {
        var outDir = Path.Combine(dir, "out");
        var args = new List<string> { "-env:UserInstallation=" + new Uri(Path.Combine(dir, "profile")).AbsoluteUri, "--headless" };
        if (infilter != null)
            args.Add("--infilter=" + infilter);
        args.AddRange(["--convert-to", export, "--outdir", outDir, source]);
        var printed = Run("soffice", [.. args]);
        var result = Path.Combine(outDir, Path.GetFileNameWithoutExtension(source) + "." + export.Split(':')[0]);
        if (!File.Exists(result))
            throw new InvalidOperationException("LibreOffice wrote no " + Path.GetFileName(target) + ": " + printed);
        var targetDir = Path.GetDirectoryName(Path.GetFullPath(target));
        foreach (var file in Directory.GetFiles(outDir).Where(file => file != result))
            File.Move(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
        File.Move(result, target, true);
    }

    /// <summary>Packs an HTML file and the pictures beside it into a MIME multipart/related web archive.</summary>
    static void PackWebArchive(string html, string target)
    {
        var root = new TextPart("html");
        root.SetText("utf-8", File.ReadAllText(html));
        var related = new MultipartRelated { Root = root };
        foreach (var picture in Directory.GetFiles(Path.GetDirectoryName(html)).Where(file => file != html))
            related.Add(new MimePart(MimeTypes.GetMimeType(picture))
            {
                Content = new MimeContent(new MemoryStream(File.ReadAllBytes(picture))),
                ContentLocation = new Uri(Path.GetFileName(picture), UriKind.Relative),
                ContentTransferEncoding = ContentEncoding.Base64,
            });
        new MimeMessage { Body = related }.WriteTo(target);
    }

    /// <summary>Writes a web archive's HTML and pictures into dir and returns the HTML file's path.</summary>
    static string UnpackWebArchive(string archive, string dir)
    {
        string html = null;
        foreach (var part in MimeMessage.Load(archive).BodyParts.OfType<MimePart>())
        {
            if (html == null && part is TextPart { IsHtml: true } text)
                File.WriteAllText(html = Path.Combine(dir, Path.GetFileNameWithoutExtension(archive) + ".html"), text.Text);
            else if (part.ContentLocation != null)
            {
                using var file = File.Create(Path.Combine(dir, Path.GetFileName(part.ContentLocation.OriginalString)));
                part.Content.DecodeTo(file);
            }
        }
        return html ?? throw new InvalidDataException(archive + " holds no HTML part.");
    }

    static void InTempDir(Action<string> work)
    {
        var dir = Directory.CreateTempSubdirectory("stand-in").FullName;
        try { work(dir); }
        finally { Directory.Delete(dir, true); }
    }

    public static string Run(string program, params string[] args)
    {
        var info = new ProcessStartInfo(program) { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var arg in args)
            info.ArgumentList.Add(arg);
        using var process = Process.Start(info);
        var error = process.StandardError.ReadToEndAsync();
        var printed = process.StandardOutput.ReadToEnd() + error.Result;
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new InvalidOperationException(program + " failed: " + printed);
        return printed;
    }
}
