// Stand-in for the save options of the Aspose.Words library (not served here: paid licence), with only
// the members that 001_ScrivenerFileConverter sets; Document.Save in Words.cs hands them to LibreOffice.
using System.Text;

namespace Aspose.Words.Saving
{
    public enum DocumentSplitCriteria { None, HeadingParagraph }

    public enum HtmlVersion { Xhtml, Html5 }

    public enum PdfImageCompression { Auto, Jpeg }

    public enum PdfCompliance { Pdf17, PdfA1a, PdfA1b }

    public enum PdfImageColorSpaceExportMode { Auto, SimpleCmyk }

    public class HtmlSaveOptions
    {
        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public DocumentSplitCriteria DocumentSplitCriteria { get; set; }
        public bool ExportDocumentProperties { get; set; }
        public SaveFormat SaveFormat { get; set; } = SaveFormat.Html;
        public HtmlVersion HtmlVersion { get; set; }
    }

    public class DownsampleOptions
    {
        /// <summary>
        /// Resolution starts at 0 in this stub, unlike Aspose.Words, where it starts at 220 ppi;
        /// Document.Save in Words.cs downsamples only when it is above 0.
        /// </summary>
        public int Resolution { get; set; }
        public int ResolutionThreshold { get; set; }
        public bool DownsampleImages { get; set; } = true;
    }

    public class OutlineOptions
    {
        public int HeadingsOutlineLevels { get; set; }
        public bool CreateMissingOutlineLevels { get; set; }
        public int ExpandedOutlineLevels { get; set; }
    }

    public class PdfSaveOptions
    {
        public PdfImageCompression ImageCompression { get; set; }
        public int JpegQuality { get; set; } = 100;
        public bool ExportDocumentStructure { get; set; }
        public DownsampleOptions DownsampleOptions { get; } = new DownsampleOptions();
        public OutlineOptions OutlineOptions { get; } = new OutlineOptions();
        public PdfCompliance Compliance { get; set; }
        public PdfImageColorSpaceExportMode ImageColorSpaceExportMode { get; set; }
    }

    public class ImageSaveOptions(SaveFormat saveFormat)
    {
        public SaveFormat SaveFormat { get; } = saveFormat;
        public int PageIndex { get; set; }
        public int PageCount { get; set; }
    }
}
