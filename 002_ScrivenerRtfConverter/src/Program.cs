/*
 * Converts one document into another format by driving Microsoft Word through COM interop. Main
 * checks, in order, the argument count, that the input file exists, the export extension and then
 * the input file's extension. Any failed check prints a message and returns 1 before Word is
 * started. Once every check passes, it starts Word, opens the input and saves it with the
 * WdSaveFormat matching the export extension. It then closes the document, quits Word and returns
 * 0, while help supplies the usage text printed on a wrong argument count.
 */
using System.IO;
using Microsoft.Office.Interop.Word;

namespace ScrivenerRtfConverter
{
    class Program
    {
        static int Main(string[] args)
        {
            // Exactly three arguments are required: input path, output path without extension, and
            // output extension. Passing two or four prints the usage text and returns 1.
            if (args.Length != 3)
            {
                System.Console.WriteLine("Please enter three arguments.");
                System.Console.WriteLine(help());
                return 1;
            }

            //input/output paths
            var importPath = args[0];
            var exportPath = args[1];
            // The export extension is expected without a leading dot, for example "pdf". It is
            // compared case-insensitively through ToLower in both switches below.
            var exportExt = args[2];

            //Check whether import file exists
            if (File.Exists(importPath))
            {
                System.Console.WriteLine(importPath + " - IMPORT file exists. Continue processing...");
            }
            else
            {
                System.Console.WriteLine(importPath + " - INPUT file does NOT exists. Processing Stopped!");
                return 1;
            }

            //Check supported export formats
            switch (exportExt.ToLower())
            {
                    // This list of accepted export extensions must stay in step with the save
                    // switch further down. A value accepted here but missing there would open Word
                    // and save nothing, yet still return 0.
                    case "docx":
                        {System.Console.WriteLine("Export extension is supported. Processing...");}
                        break;
                    case "doc":
                        {System.Console.WriteLine("Export extension is supported. Processing...");}
                        break;
                    case "html":
                        {System.Console.WriteLine("Export extension is supported. Processing...");}
                        break;
                    case "pdf":
                        {System.Console.WriteLine("Export extension is supported. Processing...");}
                        break;
                    case "odt":
                        {System.Console.WriteLine("Export extension is supported. Processing...");}
                        break;
                    case "xps":
                        {System.Console.WriteLine("Export extension is supported. Processing...");}
                        break;
                    case "rtf":
                        {System.Console.WriteLine("Export extension is supported. Processing...");}
                        break;
                    case "mht":
                        {System.Console.WriteLine("Export extension is supported. Processing...");}
                        break;
                    case "mhtml":
                        {System.Console.WriteLine("Export extension is supported. Processing...");}
                        break;
                    // An unknown export extension stops the run here, before any Word instance is
                    // created.
                    default:
                        {
                            System.Console.WriteLine(exportExt.ToLower() + " - is not a supported export extension! Processing Stopped!");
                            return 1;
                        }
                }

            //Check supported import formats
            switch (Path.GetExtension(importPath).ToLower())
            {
                // Path.GetExtension keeps the leading dot, so "Notes.RTF" becomes ".RTF" and then
                // ".rtf". A file with no extension yields an empty string and falls to default.
                // Unlike the export list, "xps" is not accepted as input.
                case ".docx":
                    {System.Console.WriteLine("Import extension is supported. Processing...");}
                    break;
                case ".doc":
                    { System.Console.WriteLine("Import extension is supported. Processing..."); }
                    break;
                case ".html":
                    { System.Console.WriteLine("Import extension is supported. Processing..."); }
                    break;
                case ".pdf":
                    { System.Console.WriteLine("Import extension is supported. Processing..."); }
                    break;
                case ".odt":
                    { System.Console.WriteLine("Import extension is supported. Processing..."); }
                    break;
                case ".rtf":
                    { System.Console.WriteLine("Import extension is supported. Processing..."); }
                    break;
                case ".mht":
                    { System.Console.WriteLine("Import extension is supported. Processing..."); }
                    break;
                case ".mhtml":
                    { System.Console.WriteLine("Import extension is supported. Processing..."); }
                    break;
                default:
                    {
                        System.Console.WriteLine(Path.GetExtension(importPath).ToLower() + " - is not a supported import extension! Processing Stopped!");
                        return 1;
                    }
            }

            // Create new word application object
            WdSaveFormat format;
            // Word is only started after all validation passes, so a rejected run never launches a
            // Word process.
            Application wordApp = new Microsoft.Office.Interop.Word.Application();
            Document doc = wordApp.Documents.Open(importPath);
            // Visibility is set only after the document has already been opened.
            wordApp.Visible = false;

            // Output Format is...
            object outputFileName = exportPath + "." + exportExt;

            switch (exportExt.ToLower())
            {
                case "docx":
                    {
                        // wdFormatDocumentDefault is Word's default save format, which is used for
                        // docx output.
                        format = WdSaveFormat.wdFormatDocumentDefault;
                        doc.SaveAs2(outputFileName, format);
                        System.Console.WriteLine("\tSuccessfully converted: " + importPath + " to: " + exportExt);
                    }
                    break;
                case "doc":
                    {
                        format = WdSaveFormat.wdFormatDocument;
                        doc.SaveAs2(outputFileName, format);
                        System.Console.WriteLine("\tSuccessfully converted: " + importPath + " to: " + exportExt);
                    }
                    break;
                case "html":
                    {
                        format = WdSaveFormat.wdFormatHTML;
                        doc.SaveAs2(outputFileName, format);
                        System.Console.WriteLine("\tSuccessfully converted: " + importPath + " to: " + exportExt);
                    }
                    break;
                case "pdf":
                    {
                        format = WdSaveFormat.wdFormatPDF;
                        doc.SaveAs2(outputFileName, format);
                        System.Console.WriteLine("\tSuccessfully converted: " + importPath + " to: " + exportExt);
                    }
                    break;
                case "odt":
                    {
                        format = WdSaveFormat.wdFormatOpenDocumentText;
                        doc.SaveAs2(outputFileName, format);
                        System.Console.WriteLine("\tSuccessfully converted: " + importPath + " to: " + exportExt);
                    }
                    break;
                case "xps":
                    {
                        format = WdSaveFormat.wdFormatXPS;
                        doc.SaveAs2(outputFileName, format);
                        System.Console.WriteLine("\tSuccessfully converted: " + importPath + " to: " + exportExt);
                    }
                    break;
                case "rtf":
                    {
                        format = WdSaveFormat.wdFormatRTF;
                        doc.SaveAs2(outputFileName, format);
                        System.Console.WriteLine("\tSuccessfully converted: " + importPath + " to: " + exportExt);
                    }
                    break;
                // Both "mht" and "mhtml" save as a web archive. The written file name still
                // carries whichever of the two extensions was typed.
                case "mht":
                case "mhtml":
                    {
                        format = WdSaveFormat.wdFormatWebArchive;
                        doc.SaveAs2(outputFileName, format);
                        System.Console.WriteLine("\tSuccessfully converted: " + importPath + " to: " + exportExt);
                    }
                    break;
                // This branch is not reached in practice, because the export check above has
                // already returned 1 for any extension without a case here.
                default:
                    break;
            }

            // Cleanup
            doc.Close();
            // The document is closed before Word is quit, since the document belongs to this Word
            // instance.
            wordApp.Quit();

            // Exit code 0 is returned only after the save, close and quit calls have all returned.
            return 0;
        }

        /// <summary>
        /// Builds the usage text, including the two extension lists. Xps appears only among the
        /// exportable extensions, matching the two validation switches in Main.
        /// </summary>
        static string help()
        {
            return "RTF File conversion tool for Scrivener for Windows (uses MS Word)\n\nScrivenerRtfConverter.exe in_path\\in_filename.rtf out_path\\out_filename ext\n\nIMPORTABLE EXTENSIONS:\ndocx, doc, html, pdf, odt, rtf, mht, mhtml\n\nEXPORTABLE EXTENSIONS:\ndocx, doc, html, pdf, xps, odt, rtf, mht, mhtml \n\n";
        }
    }
}
