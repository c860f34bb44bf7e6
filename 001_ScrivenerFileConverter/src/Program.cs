/*
 * Converts one document file into another format from the command line. Main reads a source path,
 * a destination path without extension and an output extension, then optional key=value switches
 * from the fourth argument on. It checks that the source exists and that the extension is on a
 * fixed list, sets the Aspose.Words license, detects the input format from the file content and
 * stops on encrypted or unknown input. It then loads the document and saves it with options chosen
 * by extension. Main returns 0 after the save calls complete and 1 on any early stop.
 */
using System;
using System.IO;
using Aspose.Words;
using Aspose.Words.Saving;


namespace ScrivenerFileConverter
{
  /// <summary>
  /// Holds the entry point and the usage text; all state lives in Main's locals.
  /// </summary>
  class Program
  {
    /// <summary>
    /// Exit codes returned by Main; failure is returned only from validation checks, since
    /// exceptions from loading or saving are not caught here.
    /// </summary>
    const int ExitCodeSuccess = 0;
    const int ExitCodeFailure = 1;

    /// <summary>
    /// args[0] is the input file, args[1] the output path without extension, args[2] the output
    /// extension; later arguments tune PDF output and are ignored by other formats.
    /// </summary>
    static int Main(string[] args)
    {
        // With fewer than three arguments the usage text is printed and nothing else is checked.
        if ( args.Length < 3 ) {
            Console.WriteLine("Please enter all required arguments.");
            Console.WriteLine (help());
            return (ExitCodeFailure);   //Exit - all required arguments not supplied
        }
 
        
        string sourceFile = args[0];
        string destinationPath = args[1];
        string destinationExt = args[2];
        // Defaults used when a switch is missing or invalid: zero outline, PPI and PDF standard
        // values mean "leave the library default", and JPEG quality starts at 100.
        bool exportStructure = false;
        int outlineLevels = 0;
        int levelsToExpand = 0;
        int jpgQuality = 100;
        int docPPI = 0;
        int pdfStd = 0;

        
        // Always true after the check above, so the loop runs whenever switches follow the three
        // required arguments.
        if ( args.Length >= 3) {
            for (int i = 3; i < args.Length; i++) {
                // Trimming and lowercasing make keys and values case-insensitive; a later argument
                // with the same key overrides an earlier valid one, while an invalid value keeps
                // the previous setting.
                var lowerArg = args[i].Trim().ToLower();
                int result;

                // The substring offset equals the key's length (17 for "export_structure="), so
                // the value is read as if the key starts the argument.
                if ( lowerArg.Contains("export_structure=") && 
                     int.TryParse (lowerArg.Substring(17), out result) && result > 0) {
                    exportStructure = true;
                }

                // Accepted only from 1 to 9, for example outline_levels=3 gives three heading
                // levels in the PDF outline.
                if ( lowerArg.Contains("outline_levels=") && 
                     int.TryParse (lowerArg.Substring(15), out result) && result > 0 && result <= 9) {
                    outlineLevels = result;
                }

                // Also 1 to 9; it has effect only when outline_levels is set as well, because it
                // is applied inside that branch.
                if ( lowerArg.Contains("expand_level=") && 
                     int.TryParse (lowerArg.Substring(13), out result) && result > 0 && result <= 9) {
                    levelsToExpand = result;
                }

                // Accepted from 1 to 99; jpg_quality=100 is rejected but matches the default
                // anyway.
                if ( lowerArg.Contains("jpg_quality=") && 
                     int.TryParse (lowerArg.Substring(12), out result) && result > 0 && result < 100) {
                    jpgQuality = result;
                }

                // Accepted from 11 to 2400 pixels per inch, for example img_ppi=150.
                if ( lowerArg.Contains("img_ppi=") && 
                     int.TryParse (lowerArg.Substring(8), out result) && result > 10 && result < 2401) {
                    docPPI = result;
                }

                // Only "pdfa1a" and "pdfa1b" are recognised; any other value leaves the PDF
                // standard unchanged.
                if ( lowerArg.Contains("pdf_std=")) {
                    string pdfValue = lowerArg.Substring(8);
                    if (pdfValue.ToLower() == "pdfa1a")
                        pdfStd = 1;   // 1=PdfA1a, 2=PdfA1b
                    else if (pdfValue.ToLower() == "pdfa1b")
                        pdfStd = 2;   // 1=PdfA1a, 2=PdfA1b
                }
             }
        }

        // Existence is checked before format detection, which would otherwise fail on a missing
        // path.
        if (File.Exists(sourceFile)) {
            Console.WriteLine(sourceFile + " - IMPORT file exists. Continue processing...");
        } else {
            Console.WriteLine(sourceFile + " - INPUT file does NOT exists. Processing Stopped!");
            return (ExitCodeFailure);   //Exit - sourceFile does not exists
        }

        // The lowercased extension drives the dispatch below, but the epub and fallback saves
        // append destinationExt in its original case.
        string exportExt = destinationExt.ToLower();
        // Unsupported extensions exit before the license is set or the document is loaded.
        switch ( exportExt ) {
            case "rtf":
            case "docx":
            case "doc":
            case "odt":
            case "ott":
            case "html":
            case "xhtml":
            case "pdf":
            case "xps":
            case "mhtml":
            case "epub":
            case "txt":
            case "ps":
            case "wordml":
            case "dot":
            case "dotx":
            case "docm":
            case "dotm":
            case "xml":
            case "xaml":
            case "jpg":
            case "tiff":
            case "svg":
            case "swf":
            case "emf":
            case "bmp":
            case "png":
                Console.WriteLine  ("Export extension is supported. Processing...");  //to console
                break;
            default:
                Console.WriteLine  (exportExt + " - is not a supported export extension! Processing Stopped!");   
                return (ExitCodeFailure);   //Exit - is not a supported export extension
        }

        // Set the License
        License license = new License();
        // A license failure is only printed; conversion still goes on.
        try {            
            license.SetLicense("Aspose.Words.lic");
            Console.WriteLine("License set successfully.");
        }
        catch( Exception ex ) { 
            Console.WriteLine( "\nThere was an error setting the license: " + ex.Message );
        }

        string sourceFileName = Path.GetFileName(sourceFile);
        string sourceFileBaseName = Path.GetFileNameWithoutExtension(sourceFile);
        // Detect format from file content.
        FileFormatInfo ffInfo = FileFormatUtil.DetectFileFormat(sourceFile);
        // This switch only reports the detected format; the decision to stop is made after it.
        switch (ffInfo.LoadFormat)
        {
            case LoadFormat.Doc:
                Console.WriteLine("\tMicrosoft Word 97-2003 document."); break;
            case LoadFormat.Dot:
                Console.WriteLine("\tMicrosoft Word 97-2003 template."); break;
            case LoadFormat.Docx:
                 Console.WriteLine("\tOffice Open XML WordprocessingML Macro-Free Document."); break;
            case LoadFormat.Docm:
                Console.WriteLine("\tOffice Open XML WordprocessingML Macro-Enabled Document."); break;
            case LoadFormat.Dotx:
                Console.WriteLine("\tOffice Open XML WordprocessingML Macro-Free Template."); break;
            case LoadFormat.Dotm:
                Console.WriteLine("\tOffice Open XML WordprocessingML Macro-Enabled Template."); break;
            case LoadFormat.FlatOpc:
                Console.WriteLine("\tFlat OPC document."); break;
            case LoadFormat.Rtf:
                Console.WriteLine("\tRTF format."); break;
            case LoadFormat.WordML:
                Console.WriteLine("\tMicrosoft Word 2003 WordprocessingML format."); break;
            case LoadFormat.Html:
                Console.WriteLine("\tHTML format."); break;
            case LoadFormat.Mhtml:
                Console.WriteLine("\tMHTML (Web archive) format."); break;
            case LoadFormat.Odt:
                Console.WriteLine("\tOpenDocument Text."); break;
            case LoadFormat.Ott:
                Console.WriteLine("\tOpenDocument Text Template."); break;
            case LoadFormat.Mobi:
                Console.WriteLine("\tMobi eBook Format."); break;
            case LoadFormat.DocPreWord60:
                Console.WriteLine("\tMicrosoft Pre-Word-60 document."); break;
            // Unlisted formats print the same text as Unknown, yet only LoadFormat.Unknown stops
            // processing below.
            case LoadFormat.Unknown:
            default:
                Console.WriteLine("\tUnknown format."); break;
        }

        //The format is encrypted.
        if (ffInfo.IsEncrypted) {
            // Encryption is tested first, so an encrypted file is reported as encrypted even if
            // its format is also unknown.
            Console.WriteLine("\tCan't convert encrypted INPUT document: " + sourceFile + "! Processing Stopped!");  //to console
            return (ExitCodeFailure);   //Exit - format is encrypted
        } else if (ffInfo.LoadFormat == LoadFormat.Unknown) {
            Console.WriteLine("\tCan't convert Unknown format for INPUT document (check it is a valid import type): " + sourceFile + "! Processing Stopped!");  //to console
            return (ExitCodeFailure);   //Exit - format is unknown
        }

        //Load document
        Document doc = new Document (sourceFile);

        // EPUB uses HTML save options with the save format switched to Epub, splitting content at
        // heading paragraphs inside the book.
        if (exportExt == "epub") {
            // Could also use pagecount split criteria and multi-file destinationPath
            HtmlSaveOptions saveOptions = new HtmlSaveOptions();
            saveOptions.Encoding = System.Text.Encoding.UTF8;
            saveOptions.DocumentSplitCriteria = DocumentSplitCriteria.HeadingParagraph;
            saveOptions.ExportDocumentProperties = true;
            saveOptions.SaveFormat = SaveFormat.Epub;

            doc.Save(destinationPath + "." + destinationExt, saveOptions);
        } else if (exportExt == "pdf") {
            // General PDF options are set first; the PDF/A branches further down then override
            // some of them.
            Console.WriteLine( "Pdf JpegQuality: " + jpgQuality.ToString());

            // Create and setup an instance of PdfSaveOptions to customize output document(s).
            PdfSaveOptions saveOptions = new PdfSaveOptions();
            saveOptions.ImageCompression = PdfImageCompression.Jpeg;
            saveOptions.JpegQuality = jpgQuality;

            saveOptions.ExportDocumentStructure = exportStructure;
            Console.WriteLine("Pdf ExportDocumentStructure: " + exportStructure.ToString());

            // With ResolutionThreshold set one above Resolution, only images above docPPI+1 ppi
            // are resampled down to docPPI. For example, img_ppi=150 gives a threshold of 151.
            // Zero (no img_ppi) keeps the default downsampling.
            if (docPPI > 0) {
              saveOptions.DownsampleOptions.Resolution = docPPI;
              saveOptions.DownsampleOptions.ResolutionThreshold = docPPI + 1;

              Console.WriteLine("Pdf Resolution: " + docPPI.ToString());
              Console.WriteLine("Pdf ResolutionThreshold: " + (docPPI+1).ToString());
            }

            // Specify how many heading levels should appear in the document outline.
            if (outlineLevels > 0) {

              // The outline depth and its expanded depth are set only when outline_levels was
              // given; levelsToExpand stays 0 when expand_level is absent.
              saveOptions.OutlineOptions.HeadingsOutlineLevels = outlineLevels;
              Console.WriteLine("Pdf HeadingsOutlineLevels: " + outlineLevels.ToString());

              // This option will make the built-in document outline (also known as bookmarks panel) display all nested heading levels in their entirety.
              // by creating missing outline levels (i.e. guess which "missing" heading levels should appear in the outline based on the context).
              saveOptions.OutlineOptions.CreateMissingOutlineLevels = true;

              // Specify whether to expand all levels or not when opening the output PDF file.
              saveOptions.OutlineOptions.ExpandedOutlineLevels = levelsToExpand;
              Console.WriteLine("Pdf ExpandedOutlineLevels: " + levelsToExpand.ToString());

            }

            // Set PDF/A Export options
            if (pdfStd == 1) {
                //Export as PDF/A-1a if specified.
                saveOptions.Compliance = PdfCompliance.PdfA1a;
                // PDF/A-1a forces structure export on even without export_structure, and turning
                // downsampling off cancels any img_ppi setting.
                saveOptions.ExportDocumentStructure = true;
                saveOptions.ImageCompression = PdfImageCompression.Jpeg;
                saveOptions.DownsampleOptions.DownsampleImages = false;
                Console.WriteLine("Pdf Compliance PdfA1a: ExportDocumentStructure + don't downsample images");
            } else if (pdfStd == 2) {
                //Export as PDF/A-1b if specified.
                saveOptions.Compliance = PdfCompliance.PdfA1b;
                saveOptions.ImageCompression = PdfImageCompression.Jpeg;
                saveOptions.DownsampleOptions.DownsampleImages = false;
                // PDF/A-1b replaces any jpg_quality value with 100.
                saveOptions.JpegQuality = 100;
                saveOptions.ImageColorSpaceExportMode = PdfImageColorSpaceExportMode.SimpleCmyk;
                Console.WriteLine("Pdf Compliance PdfA1b: Don't downsample images + jpeg quality 100% + ImageColorSpaceExportMode=SimpleCmyk");
            }
            // The PDF name always gets a lowercase ".pdf" extension.
            doc.Save(destinationPath + ".pdf", saveOptions);
        } else if (exportExt == "html") {
            HtmlSaveOptions saveOptions = new HtmlSaveOptions();
            saveOptions.Encoding = System.Text.Encoding.UTF8;
            saveOptions.HtmlVersion = HtmlVersion.Html5;
            doc.Save(destinationPath + ".html", saveOptions);
        } else if (exportExt == "xhtml") {
            HtmlSaveOptions saveOptions = new HtmlSaveOptions();
            saveOptions.Encoding = System.Text.Encoding.UTF8;
            saveOptions.HtmlVersion = HtmlVersion.Xhtml;
            // XHTML output is written with an ".html" extension, the same as HTML output.
            doc.Save(destinationPath + ".html", saveOptions);        
        } else if (exportExt == "jpg") {
            // Each pass renders one page: PageCount 1 with PageIndex i selects page i; the index
            // is padded to five digits with no separator, so "out" gives out00000.jpg,
            // out00001.jpg and so on.
            ImageSaveOptions saveOptions = new ImageSaveOptions (SaveFormat.Jpeg);
            saveOptions.PageCount = 1;

            for (int i = 0; i < doc.PageCount; i++) {
                saveOptions.PageIndex = i;
                doc.Save (destinationPath + i.ToString("D5") + ".jpg", saveOptions);
            }    
        } else if (exportExt == "png") {

            // PNG follows the same one-file-per-page naming as JPEG.
            ImageSaveOptions saveOptions = new ImageSaveOptions (SaveFormat.Png);
            saveOptions.PageCount = 1;

            for (int i = 0; i < doc.PageCount; i++) {
                saveOptions.PageIndex = i;
                doc.Save (destinationPath + i.ToString("D5") + ".png", saveOptions);
            }    
        } else if (exportExt == "bmp") {
            // BMP follows the same one-file-per-page naming as JPEG.
            ImageSaveOptions saveOptions = new ImageSaveOptions (SaveFormat.Bmp);
            saveOptions.PageCount = 1;

            for (int i = 0; i < doc.PageCount; i++) {
                saveOptions.PageIndex = i;
                doc.Save (destinationPath + i.ToString("D5") + ".bmp", saveOptions);
            }    
        } else if (exportExt == "emf") {

            // EMF follows the same one-file-per-page naming as JPEG.
            ImageSaveOptions saveOptions = new ImageSaveOptions (SaveFormat.Emf);
            saveOptions.PageCount = 1;

            for (int i = 0; i < doc.PageCount; i++) {
                saveOptions.PageIndex = i;
                doc.Save (destinationPath + i.ToString("D5") + ".emf", saveOptions);
            }    
        } else {
            // All remaining listed extensions, such as docx, rtf or tiff, are saved in a format
            // the library picks from the file name's extension.
            doc.Save(destinationPath + "." + destinationExt);
        }
        // Reached only when every save call returned without throwing.
        Console.WriteLine("\tSuccessfully converted: " + sourceFile + " to: " + destinationExt);  //to console        
        return (ExitCodeSuccess);   //Finish processing file - success
    }

    /// <summary>
    /// Returns the usage text printed when too few arguments are given; its import list is
    /// informational, since input is accepted by detected content.
    /// </summary>
    static string help()
    {
      return("Scrivener Swiss-Army-Knife File Converter:\n\n\n" +
             "USAGE: Aspose [in_path\\input_filename.ext] [out_path\\output_filename] [ext]\n\n" +
             "IMPORTABLE EXTENSIONS:\n" +
             "rtf, docx, doc, odt, ott, html, mhtml, txt, mobi, docm, dot,\n" +
             "dotx, DocPreWord6, xml, flatopc\n\n" +
             "EXPORTABLE EXTENSIONS:\n" +
             "rtf, docx, doc, odt, ott, html, pdf, xps, mhtml, epub, txt,\n" +
             "ps, wordml, dot, dotx, docm, dotm, xml, xaml, jpg, tiff, svg, swf,\n" +
             "emf, bmp, png \n\n" +
             "Copyright Example Corp 2020");
    }
  }
}
