// Stand-in for the Aspose.Words library (not served here: paid licence), with only the members that
// 001_ScrivenerFileConverter calls. It hands the work to LibreOffice and poppler (../LibreOffice.cs).
// The licence check always refuses. Not applied, as LibreOffice has no option for them:
// PdfSaveOptions.ImageColorSpaceExportMode (CMYK images), OutlineOptions.HeadingsOutlineLevels as a
// depth (any level above 0 exports the outline of all headings) and CreateMissingOutlineLevels.
// PdfCompliance.PdfA1b: LibreOffice tags every PDF/A-1 file and marks it conformance A, which meets
// B as well. HtmlSaveOptions.Encoding and ExportDocumentProperties stay as LibreOffice writes them:
// UTF-8, with the properties. ImageSaveOptions.PageCount: a page is always drawn alone.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Aspose.Words.Saving;

namespace Aspose.Words
{
    public class License
    {
        /// <summary>Refuses every licence: no key is read here.</summary>
        public void SetLicense(string licenseName) =>
            throw new InvalidOperationException("The licence " + licenseName + " is refused: this stand-in sets no licence.");
    }

    public enum LoadFormat { Unknown, Doc, Dot, Docx, Docm, Dotx, Dotm, FlatOpc, Rtf, WordML, Html, Mhtml, Odt, Ott, Mobi, DocPreWord60 }

    public enum SaveFormat { Html, Epub, Jpeg, Png, Bmp, Emf }

    public class FileFormatInfo
    {
        public LoadFormat LoadFormat { get; init; }
        public bool IsEncrypted { get; init; }
    }

    public static class FileFormatUtil
    {
        static readonly byte[] Ole2 = [0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1];

        /// <summary>Tells the format from the file's first bytes, not from its extension.</summary>
        public static FileFormatInfo DetectFileFormat(string fileName)
        {
            var data = File.ReadAllBytes(fileName);
            var text = Encoding.Latin1.GetString(data);
            if (text.StartsWith(@"{\rtf"))
                return new FileFormatInfo { LoadFormat = LoadFormat.Rtf };
            if (data.AsSpan().StartsWith(Ole2))
                return new FileFormatInfo { LoadFormat = LoadFormat.Doc, IsEncrypted = text.Contains(Encoding.Latin1.GetString(Encoding.Unicode.GetBytes("EncryptedPackage"))) };
            if (text.StartsWith("PK\x03\x04"))
                return new FileFormatInfo { LoadFormat = ZipFormat(fileName) };
            if (text.Length >= 68 && text.Substring(60, 8) == "BOOKMOBI")
                return new FileFormatInfo { LoadFormat = LoadFormat.Mobi };
            if (text.StartsWith("\x31\xBE\0\0") || text.StartsWith("\xDB\xA5"))
                return new FileFormatInfo { LoadFormat = LoadFormat.DocPreWord60 };
            var format = text.Contains("<pkg:package") ? LoadFormat.FlatOpc
                : text.Contains("w:wordDocument") ? LoadFormat.WordML
                : text.Contains("MIME-Version:") ? LoadFormat.Mhtml
                : text.Contains("<html", StringComparison.OrdinalIgnoreCase) ? LoadFormat.Html
                : LoadFormat.Unknown;
            return new FileFormatInfo { LoadFormat = format };
        }

        /// <summary>OpenDocument by its mimetype entry, Office Open XML by its main part's content type.</summary>
        static LoadFormat ZipFormat(string fileName)
        {
            using var zip = ZipFile.OpenRead(fileName);
            string Read(string name)
            {
                var entry = zip.GetEntry(name);
                if (entry == null)
                    return "";
                using var reader = new StreamReader(entry.Open());
                return reader.ReadToEnd();
            }
            var mimetype = Read("mimetype").Trim();
            if (mimetype == "application/vnd.oasis.opendocument.text")
                return LoadFormat.Odt;
            if (mimetype == "application/vnd.oasis.opendocument.text-template")
                return LoadFormat.Ott;
            var types = Read("[Content_Types].xml");
            return types.Contains("wordprocessingml.document.main+xml") ? LoadFormat.Docx
                : types.Contains("ms-word.document.macroEnabled.main+xml") ? LoadFormat.Docm
                : types.Contains("wordprocessingml.template.main+xml") ? LoadFormat.Dotx
                : types.Contains("ms-word.template.macroEnabledTemplate.main+xml") ? LoadFormat.Dotm
                : LoadFormat.Unknown;
        }
    }

    public class Document
    {
        readonly LibreOffice source;
        string pdf;
        int? pageCount;

        public Document(string fileName)
        {
            var format = FileFormatUtil.DetectFileFormat(fileName).LoadFormat;
            source = new LibreOffice(fileName, format is LoadFormat.Html or LoadFormat.Mhtml ? LibreOffice.HtmlFilter : null, format == LoadFormat.Mhtml);
        }

        /// <summary>Pages of the document rendered to PDF, counted once.</summary>
        public int PageCount => pageCount ??= LibreOffice.PageCount(Pdf());

        /// <summary>Saves in the format of the file name's extension.</summary>
        public void Save(string fileName)
        {
            var ext = Path.GetExtension(fileName).TrimStart('.').ToLowerInvariant();
            if (ext == "ps")
                LibreOffice.Run("pdftops", Pdf(), fileName);
            else if (ext is "tiff" or "svg")
                LibreOffice.SavePage(Pdf(), 0, fileName, ext);
            else
                source.Save(fileName, ext);
        }

        public void Save(string fileName, HtmlSaveOptions options)
        {
            if (options.SaveFormat == SaveFormat.Epub)
                source.Save(fileName, "epub", "EPUB:{" + Long("EPUBSplitMethod", options.DocumentSplitCriteria == DocumentSplitCriteria.HeadingParagraph ? 0 : 1) + "}");
            else
                source.Save(fileName, "html", options.HtmlVersion == HtmlVersion.Xhtml ? "XHTML Writer File" : LibreOffice.HtmlFilter);
        }

        public void Save(string fileName, PdfSaveOptions options)
        {
            var settings = new List<string>
            {
                Long("Quality", options.JpegQuality),
                Bool("UseTaggedPDF", options.ExportDocumentStructure),
                Bool("ExportBookmarks", options.OutlineOptions.HeadingsOutlineLevels > 0),
                Long("OpenBookmarkLevels", options.OutlineOptions.ExpandedOutlineLevels),
            };
            if (options.DownsampleOptions.DownsampleImages && options.DownsampleOptions.Resolution > 0)
                settings.AddRange([Bool("ReduceImageResolution", true), Long("MaxImageResolution", options.DownsampleOptions.Resolution)]);
            if (options.Compliance is PdfCompliance.PdfA1a or PdfCompliance.PdfA1b)
                settings.Add(Long("SelectPdfVersion", 1));
            source.Save(fileName, "pdf", "writer_pdf_Export:{" + string.Join(",", settings) + "}");
        }

        public void Save(string fileName, ImageSaveOptions options) =>
            LibreOffice.SavePage(Pdf(), options.PageIndex, fileName, options.SaveFormat == SaveFormat.Jpeg ? "jpg" : options.SaveFormat.ToString().ToLowerInvariant());

        /// <summary>The document rendered to PDF, once, in a folder removed when the program ends.</summary>
        string Pdf()
        {
            if (pdf == null)
            {
                var dir = Directory.CreateTempSubdirectory("stand-in").FullName;
                AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(dir, true);
                var file = Path.Combine(dir, "document.pdf");
                source.Save(file, "pdf");
                pdf = file;
            }
            return pdf;
        }

        static string Long(string name, int value) => "\"" + name + "\":{\"type\":\"long\",\"value\":\"" + value + "\"}";

        static string Bool(string name, bool value) => "\"" + name + "\":{\"type\":\"boolean\",\"value\":\"" + (value ? "true" : "false") + "\"}";
    }
}
