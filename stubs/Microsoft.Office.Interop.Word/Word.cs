// Stand-in for Microsoft Word's automation interface (Microsoft.Office.Interop.Word): there is no Word
// and no COM here. Only the members that 002_ScrivenerRtfConverter calls; the conversion is handed to
// LibreOffice (../LibreOffice.cs).
using System;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatDocument = 0, wdFormatRTF = 6, wdFormatHTML = 8, wdFormatWebArchive = 9,
        wdFormatDocumentDefault = 16, wdFormatPDF = 17, wdFormatXPS = 18, wdFormatOpenDocumentText = 23,
    }

    public class Application
    {
        public Documents Documents { get; } = new Documents();
        public bool Visible { get; set; }
        public void Quit() { }
    }

    public class Documents
    {
        /// <summary>Opens FileName, relative to the current folder, by its extension.</summary>
        public Document Open(object FileName)
        {
            var path = (string)FileName;
            var ext = Path.GetExtension(path).ToLowerInvariant();
            return new Document(new LibreOffice(path,
                ext == ".html" ? LibreOffice.HtmlFilter : ext == ".pdf" ? "writer_pdf_import" : null,
                ext is ".mht" or ".mhtml"));
        }
    }

    public class Document
    {
        readonly LibreOffice source;

        internal Document(LibreOffice source) => this.source = source;

        /// <summary>Writes FileName in the format that FileFormat names, whatever its extension.</summary>
        public void SaveAs2(object FileName, object FileFormat)
        {
            var ext = (WdSaveFormat)FileFormat switch
            {
                WdSaveFormat.wdFormatDocument => "doc",
                WdSaveFormat.wdFormatRTF => "rtf",
                WdSaveFormat.wdFormatHTML => "html",
                WdSaveFormat.wdFormatWebArchive => "mhtml",
                WdSaveFormat.wdFormatDocumentDefault => "docx",
                WdSaveFormat.wdFormatPDF => "pdf",
                WdSaveFormat.wdFormatOpenDocumentText => "odt",
                var format => throw new NotSupportedException(format + ": no served package writes this format here."),
            };
            source.Save((string)FileName, ext);
        }

        public void Close() { }
    }
}
